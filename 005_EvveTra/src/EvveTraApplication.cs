/*
 * Sets up the EvveTra version of the MLApplication base. The constructor publishes the newest
 * instance through the static EvveTraInstance and turns on HttpFileDownloader.ForceNoFixUrl.
 * CreateContext builds the base context first, then caps delivery results and registers the two
 * selectable server addresses. The overrides supply the EvveTra MonoService, the inventory count
 * storage and bin-location management, while the typed properties narrow the base service and
 * factories to their EvveTra types.
 */
using EvveTra.Model;
using EvveTra.ViewModel.Vanstock;
using Appbase = EvviRel.AppBase;
using MApplication = EvviRel.AppBase.MApplication;
using XApplication = EvviRel.AppBase.X.XApplication;
using EvveTra.Communication;
using MOT;
using System.Collections.Generic;
using MOT.Storage.OM;
using MOT.ViewModel.Vanstock;
using MOT.Storage;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Task;
using Task= MOT.Communication.Datatypes.Task.MTask;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Sql.warehousing;
using MOT.ViewModel.Task;
using static EvviRel.AppBase.MApplication;
using EvviRel.AppBase.Utils;
using LordaTia.Model;

namespace EvveTra
{
    public abstract class EvveTraApplication : MLApplication
    {
        /// <summary>
        /// This is a direct cast, so it throws InvalidCastException when base.MonoService is not a
        /// MonoServiceEvveTra, the type that CreateMonoService below returns.
        /// </summary>
        public new EvveTra.Communication.MonoServiceEvveTra MonoServiceEvveTra => (EvveTra.Communication.MonoServiceEvveTra)base.MonoService;
        
        public static EvveTraApplication EvveTraInstance { get; private set; }
        
        /// <summary>
        /// The as operator yields null instead of throwing when the base factory is of another
        /// type; EvveTraViewFactory below works the same way.
        /// </summary>
        public new EvveTraViewModelFactory EvveTraViewModelFactory => base.MLViewModelFactory as EvveTraViewModelFactory;

        public new EvveTraViewFactory EvveTraViewFactory => base.XViewFatory as EvveTraViewFactory;
        
        /// <summary>
        /// The latest constructed instance becomes EvveTraInstance, which other classes read through
        /// the static property.
        /// </summary>
        protected EvveTraApplication()
        {
            EvveTraInstance = this;
            HttpFileDownloader.ForceNoFixUrl = true;
        }
        
        public override bool isBinLocationManaged()
        {
            return true;
        }

        public override void CreateContext()
        {
            base.CreateContext();
            // The delivery search is limited to 200 results.
            MLInstance.DeliveryManager.SetMaxNumberResult(200);

            // Both entries are appended each time this method runs.
            List<ServerAddress> addresses = Preferences.ServerAddresses;
            ServerAddress prod = new ServerAddress { Name = "PROD", Address = "https://officialservice.service.example/" };
            addresses.Add(prod);
            addresses.Add(new ServerAddress { Name = "QA", Address = "https://officialservice-qa.service.example/" });
            // Only a null or empty selection falls back to the production address; a saved choice
            // is kept.
            if (string.IsNullOrEmpty(Preferences.SelectedServerAddress))
            {
                Preferences.SelectedServerAddress = prod.Address;
            }
            
        }
        
        protected override MonoService CreateMonoService(CommunicationManager cm)
        {
            return new MonoServiceEvveTra(cm);
        }

        public override InventoryCountStorage CreateInventoryCountStorage()
        {
            return new Storage.WcInventoryCountStorage();
        }
    }
}
