using MOT;
using MOT.ViewModel.Attachment;
using MOT.ViewModel.Overview;
using MOT.ViewModel.Profile;
using MOT.ViewModel.Task;
using MOT.ViewModel.Task.TaskPicture;
using MOT.ViewModel.Vanstock.Old;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Customer;
using MOT.Communication.Datatypes.Service;
using MOT.Communication.Datatypes.Task;
using MOT.Storage.OM;
using MOT.Storage.OM.Warehousing;
using MOT.ViewModel.Preferences;
using MOT.ViewModel.Task.ServiceDocument;
using MOT.ViewModel.Settings;
using MOT.ViewModel.TaskList;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using AppbaseX = EvviRel.AppBase.X;
using XApplication = EvviRel.AppBase.X.XApplication;
using MOT.ViewFluent.Task;
using TaskPMO = MOT.Communication.Datatypes.Task.Pmo.MPmoTask;
using MOT.ViewModel.Task.Pmo;
using Task = MOT.Communication.Datatypes.Task.MTask;
using MOT.ViewModel.Utility;
using MOT.Communication.Datatypes.Overview;
using MOT.ViewModel.Tour;

namespace EvveTra
{
    public abstract class EvveTraViewFactory : MlViewFactory
    {
        /// <summary>
        /// The material search is a web view page bound to the given view model.
        /// </summary>
        public AppbaseX.XScreen CreateMaterialSearchViewScreen(EvveTraMaterialSearchViewModel vm)
        {
            return base.CreateWebViewScreen("/logistics/MaterialsSearch.html", vm);
        }
    }
}
