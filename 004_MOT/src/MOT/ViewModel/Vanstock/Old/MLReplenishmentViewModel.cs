/*
 * Keeps a list of replenishment entries from the van stock manager, filtered by text and origin,
 * sorted by material key and capped at 50, and lets the user create or edit entries. The list is
 * rebuilt on construction and whenever van stock storage raises its change event; the subscription
 * is removed in Dispose. The Create menu command builds a material master search in the
 * background, and the chosen material opens either its existing entry or a new active one in the
 * edit screen. The edit view model's Confirmed event goes to OnCreateConfirmed or
 * OnModifyConfirmed. Each builds an entry from the edited values, sends it to the service in the
 * background, forces a van stock synchronization and returns to the StackMark marker.
 */
namespace MOT.ViewModel.Vanstock.Old
{
    using EvviRel.AppBase;
    using EvviRel.AppBase.Gui;
    using EvviRel.AppBase.Gui.Command;
    using EvviRel.AppBase.Log;
    using EvviRel.AppBase.Utils;
    using EvviRel.AppBase.X;
    using MOT.Communication.Datatypes.Warehousing;
    using MOT.Communication.Datatypes.Warehousing.Materials;
    using MOT.Managers;
    using MOT.Storage;
    using MOT.Synchronization;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class MLReplenishmentViewModel : XViewModel
    {
        /// <summary>
        /// Marker name passed to BackToPreviousMarker before each navigation to the search or edit
        /// screen and after each confirmed save, so these screens are opened from, and return to,
        /// the same stack position.
        /// </summary>
        public const string StackMark = "Replenishment";
        public ObservableRangeCollection<IReplenishmentEntry> ReplenishmentList { get; set; }
        private readonly MMenuCommand _createCmd;
        private string _filter;
        /// <summary>
        /// Origin filter codes used by UpdateList: "S" keeps only entries that are not MotCreated,
        /// and "E" keeps only MotCreated entries. Any other value, including the default "A",
        /// applies no origin filter.
        /// </summary>
        private string _filterList = "A";
        private bool _allowSeSelection;

        /// <summary>
        /// The setter only raises the change notification; the list is not refiltered until
        /// UpdateList is called.
        /// </summary>
        public virtual string Filter
        {
            get
            {
                return this._filter;
            }

            set
            {
                this.SetProperty<string>(ref this._filter, value, "Filter");
            }
        }

        public virtual string FilterList
        {
            get
            {
                return this._filterList;
            }

            set
            {
                this.SetProperty<string>(ref this._filterList, value, "FilterList");
            }
        }

        public virtual bool AllowSeSelection
        {
            get
            {
                return this._allowSeSelection;
            }

            set
            {
                this.SetProperty(ref this._allowSeSelection, value, "AllowSeSelection");
            }
        }

        public MLReplenishmentViewModel()
        {
            // AllowSeSelection is true only when the parameter is exactly "1"; a missing or empty
            // value gives false.
            var str = ParametersStorage.Instance.Get("MonoMOT", "ALLOW_SECREATE_SELECTION");
            this.AllowSeSelection = !str.IsNullOrEmpty() && str == "1";
            var handler = new MEventHandler()
            {
                OnEventBackground = (ev, result) =>
                {
                    // The search view model is built in the background step and handed to the post
                    // step as ResultValue.
                    return EventResult.OK(MLApplication.MLInstance.MLViewModelFactory.CreateMaterialMasterSearchViewModel());
                },
                OnEventPost = (ev, result) =>
                {
                    var vm = result.ResultValue as MaterialMasterSearchViewModel;
                    vm.OnMaterialMasterSelected += (list) =>
                      {
                          // Only the first material of the selection is used.
                          var MaterialId = list.FirstOrDefault().Id;
                          // The lookup runs against the displayed list, so it sees the current
                          // filters and the 50-entry cap.
                          var existing = ReplenishmentList.FirstOrDefault(x => x.MaterialMasterId == MaterialId);
                          if (existing != null)
                              this.OpenReplenishment(existing, this.OnModifyConfirmed);
                          else
                          {
                              // A new entry carries only the material id and Active = true; the
                              // edit screen supplies stock limits and bin location.
                              existing = new MReplenishmentEntry();
                              existing.MaterialMasterId = MaterialId;
                              existing.Active = true;
                              this.OpenReplenishment(existing, this.OnCreateConfirmed);
                          }
                      };
                    var screen = MLApplication.MLInstance.XViewFatory.CreateMaterialMasterSearch(vm);
                    XApplication.Instance.BackToPreviousMarker(StackMark, true, null, true);
                    XApplication.Instance.NavigateTo(screen, NavigationType.Back);
                    return;
                }
            };

            _createCmd = new MMenuCommand(MApplication.GuiTranslate("ReplenishmentListView_Create", "Create"), null);
            this._createCmd.OnEvent = handler;
            _createCmd.Visible = true;
            ReplenishmentList = new ObservableRangeCollection<IReplenishmentEntry>();
            // Unsubscribed in Dispose; each storage change rebuilds the list through UpdateList.
            MOT.Storage.VanstockStorage.Instance.StorageEventNotification += this.OnVanStockStorageChanged;
            this.UpdateList();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            MOT.Storage.VanstockStorage.Instance.StorageEventNotification -= this.OnVanStockStorageChanged;
        }

        private void OnVanStockStorageChanged(object sender, EventArgs e)
        {
            this.UpdateList();
        }

        public void UpdateList()
        {
            var list = VanstockManager.Instance.Vanstock.ReplenishmentList;

            // Case-insensitive substring match on material key or description, e.g. filter "ab"
            // keeps key "XAB-1" or description "Cable".
            if (Filter != null && Filter.Length > 0)
                list = list
                        .Where(x => x.MMaterialMaster.MaterialKey.ToLowerInvariant().Contains(Filter.ToLowerInvariant()) ||
                        x.MMaterialMaster.Description.ToLowerInvariant().Contains(Filter.ToLowerInvariant()))
                        .ToList();

            if (FilterList == "S")
                list = list
                        .Where(x => !x.MotCreated)
                        .ToList();

            if (FilterList == "E")
                list = list
                        .Where(x => x.MotCreated)
                        .ToList();

            // Culture-sensitive ordering by material key, applied after all filters and before the
            // cap.
            list.Sort((x, y) => String.Compare(x.MMaterialMaster.MaterialKey, y.MMaterialMaster.MaterialKey));

            // Keeps the first 50 after sorting, e.g. 120 matches leave the 50 lowest keys.
            if (list.Count > 50)
                list = list.GetRange(0, 50);

            // Replaces the whole observable collection contents in one call.
            ReplenishmentList.Set(list);
        }

        private void OnCreateConfirmed(object sender, EventArgs args)
        {
            var vm = sender as MLEditReplenishmentViewModel;

            // A create for a material already in the displayed list shows an error and sends
            // nothing to the service.
            if (ReplenishmentList.Any(x => x.MaterialMasterId == vm.MaterialId))
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error"),
                                                     MApplication.Translate("ReplenishmentListView_MaterialAlreadyInList", "Material already in List."),
                                                     MessageType.Error);
                return;
            }

            // Built from the edit view model; the default bin location is stored by name.
            MReplenishmentEntry entry = new MReplenishmentEntry()
            {
                Active = vm.Active,
                MaterialMasterId = vm.MaterialId,
                MinStock = vm.MinStock,
                MaxStock = vm.MaxStock,
                DefaultBinLocName = vm.SelectedBinLocation.Name,
            };

            var handler = new MEventHandler()
            {
                OnEventBackground = (ev, result) =>
                {
                    try
                    {
                        MLApplication.MLInstance.MonoService.CreateReplenishmentEntry(entry);
                        // Forces synchronization of the current van stock right after the service
                        // call.
                        MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(VanstockManager.Instance.GetKey());
                        return EventResult.OK(null);
                    }
                    catch (Exception e)
                    {
                        // On failure the error is logged, shown with the exception text, and the
                        // event result is Canceled.
                        Logger.error(e);
                        MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error"),
                                         MApplication.Translate("ReplenishmentListView_ReplanishmentNotSaved", "The replenishment was not saved: " + e.Message),
                                         MessageType.Error);
                        return EventResult.Canceled();
                    }
                },
                OnEventPost = (ev, result) =>
                {
                    XApplication.Instance.BackToPreviousMarker(StackMark, true, null, true);
                    return;
                }
            };

            MLApplication.MLInstance.Platform.ExecuteEvent(handler);
        }

        /// <summary>
        /// The index refers to the displayed, filtered and capped list.
        /// </summary>
        public void OpenReplenishment(int index)
        {
            this.OpenReplenishment(this.ReplenishmentList[index], this.OnModifyConfirmed);
        }

        private void OpenReplenishment(IReplenishmentEntry entry, EventHandler handler)
        {
            // The edit view model is created on the thread pool, and the confirm handler is
            // attached before the screen exists.
            Task.Run(() =>
            {
                var vm = new MLEditReplenishmentViewModel(entry);
                vm.Confirmed += handler;
                return vm;
            }).ContinueWith(t =>
            {
                // Navigation runs on the UI thread after the background construction has finished.
                MLApplication.MLInstance.PostponeExecuteInUI(() =>
                {
                    XApplication.Instance.BackToPreviousMarker(StackMark, true, null, true);
                    var vm = t.Result;
                    var screen = MLApplication.MLInstance.XViewFatory.CreateEditReplenishmentView(vm);
                    XApplication.Instance.NavigateTo(screen, NavigationType.Back);
                });
            }, TaskScheduler.Default);
        }

        private void OnModifyConfirmed(object sender, EventArgs args)
        {
            var vm = sender as MLEditReplenishmentViewModel;

            MReplenishmentEntry entry = new MReplenishmentEntry()
            {
                Active = vm.Active,
                MaterialMasterId = vm.MaterialId,
                MinStock = vm.MinStock,
                MaxStock = vm.MaxStock,
                DefaultBinLocName = vm.SelectedBinLocation.Name,
            };

            var handler = new MEventHandler()
            {
                OnEventBackground = (ev, result) =>
                {
                    MLApplication.MLInstance.MonoService.ModifyReplenishmentEntry(entry);
                    // Passes the key wrapped by SynchSetParameter.FromKey, whereas the create path
                    // passes the key directly.
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(SynchSetParameter.FromKey(VanstockManager.Instance.GetKey()));
                    return EventResult.OK(null);
                },
                OnEventPost = (ev, result) =>
                {
                    XApplication.Instance.BackToPreviousMarker(StackMark, true, null, true);
                    return;
                }
            };

            MLApplication.MLInstance.Platform.ExecuteEvent(handler);
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            // Only the Create command is added to this screen's menu.
            xcs.AddMenuElement(this._createCmd);
        }

    }
}
