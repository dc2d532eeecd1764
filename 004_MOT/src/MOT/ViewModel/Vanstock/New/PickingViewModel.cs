/*
 * Lists the material demands for one managed storage location and sends the user either to a
 * picking list or to a new-picking screen. The constructor loads the storage locations, drops the
 * unmanaged ones, and picks the default location id or the first remaining one. Assigning
 * SelectedLocationId clears Filter and posts UpdateDemands to run later. UpdateDemands gets
 * demands through LoadDemands, sorts them by Type and attaches each line's material master before
 * publishing them in Demands. Choosing a demand, directly or by id, opens the picking list screen,
 * and the NewPicking menu command opens the new-picking screen for the selected location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using EvviRel.AppBase;
using MOT.Communication;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Communication.Exceptions;
using MOT.ViewModel;
using static EvviRel.AppBase.MEventHandler;
using MOT.ViewModel.Logistic;
using MOT.Storage.OM;


namespace MOT.ViewModel.Vanstock.New
{
    public class PickingViewModel : XViewModel
    {
        /// <summary>
        /// Marker passed to BackToPreviousMarker in the SelectedDemand setter before the picking
        /// list screen is opened.
        /// </summary>
        public static readonly string STACK_MARK = "PickingViewModel";

        protected int type = -1;
        public int Type { get { return type; } }

        private ObservableRangeCollection<StorageLocation> _storageLocations;
        private int _selectedLocationId;
        private string _filter;
        private ObservableRangeCollection<IMaterialDemand> _demands;
        private IMaterialDemand _selectedDemand;


        public MMenuCommand NewPicking = new MMenuCommand(MApplication.GuiTranslate("Picking_NewPicking", "Material sammeln"), null);

        public PickingViewModel()
            : base()
        {
            // Wired in the constructor, before AssignMenuCommands adds the command to a screen's
            // menu.
            NewPicking.OnEvent.OnEventPre = OnNewPicking;


            StorageLocations = MLApplication.MLInstance.LogisticsManager.GetStorageLocations(null, false, null);
            // Only managed locations stay in the list, which also narrows the fallback in
            // UpdateSelectedLocationId and the location lookup in OnNewPicking.
            StorageLocations.RemoveAll(x => x.Managed == false);
            // Demands must exist before UpdateSelectedLocationId runs, because the id setter
            // schedules UpdateDemands, which starts with Demands.Clear.
            Demands = new ObservableRangeCollection<IMaterialDemand>();
            this.UpdateSelectedLocationId();
        }

        public ObservableRangeCollection<StorageLocation> StorageLocations
        {
            get { return _storageLocations; }
            set { SetProperty(ref _storageLocations, value); }
        }

        public int SelectedLocationId
        {
            get { return _selectedLocationId; }
            set
            {
                // Assigning the same id is a no-op. Update reassigns the current id and
                // schedules the reload itself.
                if (_selectedLocationId == value) return;

                SetProperty(ref _selectedLocationId, value);
                Filter = "";
                // The reload is posted instead of run inline, so Demands still holds the previous
                // location's entries until the posted call executes.
                MLApplication.MLInstance.PostponeExecuteBack(() => { UpdateDemands(); }, true);
            }
        }

        protected void UpdateSelectedLocationId()
        {
            // A default id is used even if that location was removed as unmanaged. With no default
            // and no managed location, the setter is never called, the id stays 0 and no reload is
            // scheduled.
            int? defaultId = MLApplication.MLInstance.LogisticsManager.GetDefaultStorageLocationId();
            if(defaultId != null)
            {
                this.SelectedLocationId = (int)defaultId;
            }
            else if(this.StorageLocations.Any())
            {
                this.SelectedLocationId = this.StorageLocations[0].Id;
            }
        }

        public virtual void UpdateDemands()
        {
            // Cleared before loading, so a failed or empty load leaves the list empty instead of
            // showing the previous location's demands.
            Demands.Clear();
            try
            {
                // LoadDemands reports its own communication errors and returns null, which skips
                // the branch below and leaves Demands empty.
                List<IMaterialDemand> result = LoadDemands();
                if (result != null && result.Any())
                {
                    // Sorts ascending by Type. List.Sort is not stable, so demands with equal Type
                    // may not keep their loaded order.
                    result.Sort((d1, d2) => { return d1.Type.CompareTo(d2.Type); });
                    foreach(IMaterialDemand d in result)
                    {
                        if(d.DemandLines != null)
                        {
                            foreach(IMaterialDemandLine l in d.DemandLines)
                            {
                                // Each line's MaterialMasterId is looked up in the material master
                                // manager. When there is no match, the line stays in the demand
                                // with its current MaterialMaster and only a warning is logged.
                                var item = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(l.MaterialMasterId);
                                if (item != null)
                                {
                                    l.MaterialMaster = item.Value;
                                }
                                else
                                {
                                    Logger.warn("Materialmaster not found for ID: " + l.MaterialMasterId);
                                }
                            }
                        }
                    }
                    // Added in one AddRange after every line is enriched, so bound views get the
                    // demands only once their material masters are set.
                    Demands.AddRange(result);
                }
            }
            catch (CommunicationException cex)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), cex.Message, MessageType.Error);
            }
        }

        public virtual XViewModel CreatePickingListViewModel(IMaterialDemand value)
        {
            return MLApplication.MLInstance.MLViewModelFactory.CreatePickingListViewModel(value, this);
        }

        /// <summary>
        /// Reassigns the current id. Because of the equality guard in the setter, the reload is
        /// scheduled here explicitly.
        /// </summary>
        public void Update()
        {
            SelectedLocationId = _selectedLocationId;
            MLApplication.MLInstance.PostponeExecuteBack(() => { UpdateDemands(); }, true);
        }

        /**
         * Properties:
         * 
         */
        public ObservableRangeCollection<IMaterialDemand> Demands
        {
            get { return _demands; }
            set { SetProperty(ref _demands, value); }
        }
        public string Filter
        {
            get { return _filter; }
            set { SetProperty(ref _filter, value); }
        }
        public IMaterialDemand SelectedDemand
        {
            get { return _selectedDemand; }
            set
            {
                // The setter has no equality guard: every assignment, including null, builds a new
                // picking list view model and navigates.
                SetProperty(ref _selectedDemand, value);
                XViewModel vm = CreatePickingListViewModel(value);
                XScreen pickingScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/PickingList.html", vm);
                // The navigation stack first returns to the STACK_MARK marker, then the picking
                // list screen is pushed.
                XApplication.Instance.BackToPreviousMarker(STACK_MARK);
                XApplication.Instance.NavigateTo(pickingScreen, NavigationType.Back);
            }
        }

        /**
         * Methods:
         * 
         */

        protected virtual List<IMaterialDemand> LoadDemands()
        {
            List<IMaterialDemand> result = null;
            try
            {
                // Demands are queried for the currently selected location id, which is 0 when no
                // location could be chosen.
                result = MLApplication.MLInstance.LogisticsManager.LoadMaterialDemands(null, SelectedLocationId, 0);
            }
            catch (CommunicationException cex)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), cex.Message, MessageType.Error);
                Logger.error(cex);
            }

            return result;
        }

        public void SelectedDemandId(int id)
        {
            // An id with no match gives null, and null still goes through the SelectedDemand
            // setter and its navigation.
            SelectedDemand = Demands.FirstOrDefault(s => s.Id == id);
        }

        public virtual EventResult OnNewPicking(MEvent ev)
        {
            // No location matches when SelectedLocationId is 0 or not among the managed locations,
            // so the new view model then receives null.
            MlNewPickingViewModel mvm = new MlNewPickingViewModel(StorageLocations.FirstOrDefault(x => x.Id == SelectedLocationId));
            XScreen accessoryScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/NewPicking.html", mvm);
            // This returns to the picking list page marker, not to STACK_MARK, before the
            // new-picking screen is shown.
            XApplication.Instance.BackToPreviousMarker("/logistics/new/PickingList.html");
            XApplication.Instance.NavigateTo(accessoryScreen, NavigationType.Back);
            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            // Base menu commands are added first, then NewPicking is appended.
            base.AssignMenuCommands(xcs);
            xcs.AddMenuElement(NewPicking);
        }

    }
}
