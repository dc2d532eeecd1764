/*
 * Backs the task materials screen. It holds the task's required materials and a list of type T
 * that rebuilds its entries from the task through Update. It offers three commands, to add used,
 * missing and returned materials, and each one is mirrored by a menu command. Barcode scans are
 * handled on the UI thread and book one unit of a material whose key matches uniquely. Storage
 * notifications refresh the list. Each add command unwinds to StackMark, opens a child screen and
 * subscribes to that screen's added event; when the event fires, the list is refreshed and
 * navigation moves back. Selecting an entry opens its info screen.
 */
using System;
using System.Linq;
using EvviRel.AppBase;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Storage.OM;
using MOT.ViewModel.InventoryCounting;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Model;
using MOT.Communication;
using MOT.Sql.warehousing;
using MOT.ViewModel.Vanstock.New;
using MOT.ViewModel.Report;


namespace MOT.ViewModel.Task.Materials.Revisited
{
    /// <summary>
    /// T needs a parameterless constructor because the list is created with new T(); subclasses
    /// choose the concrete list type.
    /// </summary>
    public class MLTaskMaterialsViewModel<T> : MLAbstractTaskMaterialsViewModel where T : TaskMaterialsList, new()
    {
        protected readonly MTask Task;

        private T _taskMaterialsList;
        public RelayCommand AddUsedMaterial { get; private set; }
        public RelayCommand AddMissingMaterial { get; private set; }
        public RelayCommand AddReturnedMaterial { get; private set; }
        public BarcodeService BarcodeService { get; private set; }

        public string ErrorMsg { get; private set; }

        /// <summary>
        /// Each menu entry starts hidden unless UIX style is enabled. The constructor wires it to
        /// the matching relay command and copies that command's state onto it.
        /// </summary>
        public MMenuCommand _addUsedMaterialMC = new MMenuCommand(MApplication.GuiTranslate("TaskMaterialsView.AddUsed", "Add Used"))
        {
            DefaultHided = !MApplication.Instance.UIXStyleEnabled
        };

        public MMenuCommand _addMissingMaterialMC = new MMenuCommand(MApplication.GuiTranslate("TaskMaterialsView.AddMissing", "Add Missing"))
        {
            DefaultHided = !MApplication.Instance.UIXStyleEnabled
        };

        public MMenuCommand _addReturnedMaterialMC = new MMenuCommand(MApplication.GuiTranslate("TaskMaterialsView.AddReturned", "Add Returned"))
        {
            DefaultHided = !MApplication.Instance.UIXStyleEnabled
        };


        public T TaskMaterialsList
        {
            get { return _taskMaterialsList; }
            set { SetProperty(ref _taskMaterialsList, value); }
        }
        private ObservableRangeCollection<UsedMaterialPrevioudVisit> _taskMaterialPrevVisitList;

        public ObservableRangeCollection<UsedMaterialPrevioudVisit> TaskMaterialPrevVisitList
        {
            get { return _taskMaterialPrevVisitList; }
            set { SetProperty(ref _taskMaterialPrevVisitList, value); }
        }

        private ObservableRangeCollection<MTaskRequiredMaterial> _requiredMaterials;
        public ObservableRangeCollection<MTaskRequiredMaterial> RequiredMaterials
        {
            get { return _requiredMaterials; }
            set { SetProperty(ref _requiredMaterials, value); }
        }

        public MLTaskMaterialsViewModel(MTask task)
        {
            this.Task = task;
            this.RequiredMaterials = new ObservableRangeCollection<MTaskRequiredMaterial>();
            // Filled once from the task here. RefreshList updates only the materials list, not
            // these required materials.
            this.RequiredMaterials.Set(Task.RequiredMaterials);
            // Must be set before RefreshList, because RefreshList calls Update on this field.
            _taskMaterialsList = new T();
            RefreshList();

            BarcodeService = MLApplication.MLInstance.CreateBarcodeService();
            // Uses the stored scanner suffix, or "#" when no value is stored.
            BarcodeService.ScanSuffix = MLApplication.MLInstance.Preferences.GetStoredValue("BARCODESCANNER_SUFFIX", "#");
            BarcodeService.CountingNotification += BarcodeProcessed;

            this.AddUsedMaterial = new RelayCommand(OnAddUsedMaterial)
            {
                IsVisible = MLApplication.MLInstance.UserGrants.CanUSE_TASK_MATERIALS(false),
                IsEnabled = task.Status == MOT.ViewModel.TaskStatus.TripStarted.ToInt() || task.Status == MOT.ViewModel.TaskStatus.InWork.ToInt() || task.Status == MOT.ViewModel.TaskStatus.Completed.ToInt()
            };

            AddMissingMaterial = new RelayCommand(OnAddMissingMaterial)
            {
                IsVisible = MLApplication.MLInstance.UserGrants.CanMISSING_TASK_MATERIALS(false)
            };

            AddReturnedMaterial = new RelayCommand(OnAddReturnedMaterial)
            {
                IsVisible = MLApplication.MLInstance.UserGrants.CanRETURN_TASK_MATERIALS(false)
            };


            // Every storage notification rebuilds the list from the task, whatever the event
            // carries.
            TaskMaterialsStorage.Instance.StorageEventNotification += (sender, args) => RefreshList();

            // The menu entry runs the relay command, so the menu and the bound command go through
            // the same handler.
            _addUsedMaterialMC.OnEvent.OnEventPre = (e) =>
            {
                AddUsedMaterial.Execute(null);
                return null;
            };

            // State is copied only once, here. Later changes to the relay command's IsEnabled or
            // IsVisible are not carried over to the menu entry.
            _addUsedMaterialMC.IsEnabled = AddUsedMaterial.IsEnabled;
            _addUsedMaterialMC.IsVisible  = AddUsedMaterial.IsVisible && MApplication.Instance.UIXStyleEnabled;

            _addMissingMaterialMC.OnEvent.OnEventPre = (e) =>
            {
                AddMissingMaterial.Execute(null);
                return null;
            };

            _addMissingMaterialMC.IsEnabled = AddMissingMaterial.IsEnabled;
            _addMissingMaterialMC.IsVisible = AddMissingMaterial.IsVisible && MApplication.Instance.UIXStyleEnabled;

            _addReturnedMaterialMC.OnEvent.OnEventPre = (e) =>
            {
                AddReturnedMaterial.Execute(null);
                return null;
            };

            _addReturnedMaterialMC.IsEnabled = AddReturnedMaterial.IsEnabled;
            _addReturnedMaterialMC.IsVisible = AddReturnedMaterial.IsVisible && MApplication.Instance.UIXStyleEnabled;
        }

        protected void RefreshList()
        {
            _taskMaterialsList.Update(this.Task);
        }

        private void BarcodeProcessed(object source, BarcodeEvent barcodeEvent)
        {
            // Processing is deferred to the UI thread before it touches the list and ErrorMsg.
            MLApplication.MLInstance.PostponeExecuteInUI(() =>
            {
                ProcessBarcodeEvent(barcodeEvent);
            });
        }

        protected virtual void ProcessBarcodeEvent(BarcodeEvent barcodeEvent)
        {
            switch (barcodeEvent.EventType)
            {
                case BarcodeEventType.Error:
                    // Scanner errors are ignored and ErrorMsg keeps its previous value.
                    break;
                case BarcodeEventType.Scan:
                    // The scanned text is matched against material keys and external keys. One
                    // match books a unit, two or more matches give the "not unique" message, and
                    // none gives the "not found" message.
                    var materialMasters = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialKeyOrExternalKey(barcodeEvent.Message).ToArray();
                    if (materialMasters != null && materialMasters.Count() == 1)
                    {
                        // Tries to use a quantity of 1. A result of 0 means no stock: the message
                        // is set and the list is not updated.
                        if (TaskMaterialsStorage.Instance.TryUseMaterial(materialMasters.ElementAt(0).MaterialKey, Task, 1) == 0)
                        {
                            ErrorMsg = MApplication.Translate("NoStock", "No Stock found");
                            return;
                        }

                        _taskMaterialsList.Update(Task);
                        // A successful booking clears any earlier error.
                        ErrorMsg = "";
                    }
                    else if (materialMasters != null && materialMasters.Count() > 1)
                        ErrorMsg = MApplication.Translate("BarcodeNotUnique", "Barcode {0} is not unique", barcodeEvent.Message);
                    else
                        ErrorMsg = MApplication.Translate("MaterialNotFound", "No material found for barcode {0}", barcodeEvent.Message);
                    break;
            }
        }

        protected virtual void OnAddUsedMaterial(object userdata)
        {
            XScreen xcs = null;
            // Unwinds to this screen's marker before pushing the add screen.
            XApplication.Instance.BackToPreviousMarker(StackMark, true);

            // With NewLogistics on, a stocks list is shown and a selected stock is booked straight
            // away in OnUsedStockSelected. Otherwise the add-used screen is shown, and its
            // NewMaterialAdded event drives the refresh.
            if (MLApplication.MLInstance.MOTModel.NewLogistics)
            {
                var stocksList = MLApplication.MLInstance.MLViewModelFactory.CreateStocksListViewModel(OnUsedStockSelected);
                var webView = new WebViewHandler(stocksList);
                xcs = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/StocksList.html", stocksList, webView);
            }
            else
            {
                var addUsedViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateTaskMaterialsAddUserViewModel(Task);
                addUsedViewModel.NewMaterialAdded += OnNewMaterialAdded;
                xcs = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialsAddUsedScreen(addUsedViewModel);
            }
            XApplication.Instance.NavigateTo(xcs, NavigationType.Back);
        }

        private void OnUsedStockSelected(IStock stock, int storageLocationId )
        {
            UsedMaterial usedMaterial = new MOT.Storage.OM.UsedMaterial(stock, storageLocationId, Task.Id);
            try
            {
                // If booking fails, the exception message is shown, but the list is still
                // refreshed afterwards.
                TaskMaterialsStorage.Instance.UseMaterialInTask(usedMaterial);
            }
            catch (Exception ex)
            {
                MApplication.Instance.ShowMessage(MLApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
            }

            _taskMaterialsList.Update(Task);

            // In UIX style, navigation goes back to the materials screen after the update,
            // deferred to the UI thread.
            if (MApplication.Instance.UIXStyleEnabled) 
            {
                MLApplication.MLInstance.PostponeExecuteInUI(() => 
                {
                    XApplication.Instance.BackToPreviousMarker(StackMark, true);
                });
            }
        }
            

        protected virtual void OnAddMissingMaterial(object userdata)
        {
            var addMissingViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateTaskMaterialsAddMissingViewModel(Task.Id);
            // The handler is subscribed before navigating, so the refresh runs when the child
            // screen reports a new entry.
            addMissingViewModel.NewMaterialAdded += OnNewMissingMaterialAdded;
            XApplication.Instance.BackToPreviousMarker(StackMark, true);
            var xcs = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialsAddMissingScreen(addMissingViewModel);
            XApplication.Instance.NavigateTo(xcs, NavigationType.Back);
        }

        private void OnAddReturnedMaterial(object userdata)
        {
            var addReturnedViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateTaskMaterialsAddReturnedViewModel(Task);
            addReturnedViewModel.NewMaterialAdded += OnNewReturnedMaterialAdded;
            XApplication.Instance.BackToPreviousMarker(StackMark, true);
            var xcs = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialsAddReturnedScreen(addReturnedViewModel);
            XApplication.Instance.NavigateTo(xcs, NavigationType.Back);
        }


        public void OnSelectUsedMaterialByIndex(int index)
        {
            // When called off the UI thread, the lookup and navigation are re-posted through a
            // platform event whose pre step does the work and returns Canceled. The index is
            // captured by the closure and read only when the event runs.
            if (!MApplication.Instance.Platform.IsUIThread())
            {
                MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(new MEventHandler.EventDelegatePre(
                    (ev) =>
                    {
                        OnSelectUsedMaterial(this._taskMaterialsList.TaskMaterialInfoList[index]);
                        return EventResult.Canceled();
                    })));

                return;
            }

            OnSelectUsedMaterial(_taskMaterialsList.TaskMaterialInfoList[index]);
        }

        public virtual void OnSelectUsedMaterial(TaskMaterialInfo selectedTaskMaterial)
        {
            // A null selection is ignored.
            if(selectedTaskMaterial == null)
                return;

            var taskMaterialInfoModel = MLApplication.MLInstance.MLViewModelFactory.CreateMlTaskMaterialInfoViewModel(Task, selectedTaskMaterial);
            // OnMaterialChanged does nothing in this class; subclasses can override it to react to
            // edits made in the info screen.
            taskMaterialInfoModel.MaterialChanged += OnMaterialChanged;
            var xcs = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialInfoView(taskMaterialInfoModel);

            XApplication.Instance.BackToPreviousMarker(StackMark, true);
            XApplication.Instance.NavigateTo(xcs, NavigationType.Back);
        }

        public virtual void OpenAdditionalMaterialInfos(int index)
        {
            IMaterialMaster selectedMaterialMaster = _taskMaterialsList.TaskMaterialInfoList.ElementAt(index).MaterialMaster.Value;
            var addMaterialModel = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(selectedMaterialMaster);
            // Opens the additional info page for the material master of the entry at the given
            // position in the list.
            var xcs = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/AdditionalMaterialInfo.html", addMaterialModel);

            XApplication.Instance.BackToPreviousMarker(StackMark, true);
            XApplication.Instance.NavigateTo(xcs, NavigationType.Back);
        }

        protected virtual void OnNewMaterialAdded (object sender, MaterialAddArgs args)
        {
            // Refreshes the list, creates a new materials screen over this same view model,
            // unwinds to the first screen that uses this model, steps back one more screen, and
            // then pushes the new screen.
            _taskMaterialsList.Update(Task);

            var xcs = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialsScreen(this);
            XApplication.Instance.BackToFirstScreenModel(this, true);
            XApplication.Instance.BackToPreviousScreen();
            XApplication.Instance.NavigateTo(xcs, NavigationType.Back);
        }

        protected virtual void OnNewMissingMaterialAdded(object sender, MaterialAddMissingArgs args)
        {
            // Missing and returned additions only refresh the list and pop the child screen.
            _taskMaterialsList.Update(Task);
            XApplication.Instance.BackToPreviousScreen();
        }

        protected virtual void OnNewReturnedMaterialAdded(object sender, MaterialAddReturnedArgs args)
        {
            _taskMaterialsList.Update(Task);
            XApplication.Instance.BackToPreviousScreen();
        }

        /// <summary>
        /// An empty hook that subclasses can override.
        /// </summary>
        protected virtual void OnMaterialChanged (object sender, EventArgs args)
        {
        }


        public override void AssignMenuCommands(XScreen xcs)
        {
            // The menu entries are added in a fixed order: used, then missing, then returned.
            xcs.AddMenuElement(_addUsedMaterialMC);
            xcs.AddMenuElement(_addMissingMaterialMC);
            xcs.AddMenuElement(_addReturnedMaterialMC);
        }
    }
}
