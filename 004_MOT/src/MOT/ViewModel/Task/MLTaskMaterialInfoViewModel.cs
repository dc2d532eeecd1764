/*
 * Edits the used, returned and missing entries of one material on one task. The constructor copies
 * the incoming quantities into InitialQuantities, subscribes to each existing entry's
 * PropertyChanged, and enables commands by task status. Any change to a subscribed entry calls
 * PersistChanges, which writes the whole material info to TaskMaterialsStorage at once, so Ok only
 * runs the overridable validation and OnOkLogic hooks before going back. Cancel copies the
 * snapshot quantities back into the live object, then unsubscribes and leaves the screen. The add
 * commands create an entry with quantity 1, subscribe to it and raise Quantity so that it is saved
 * immediately.
 */
using System;
using System.ComponentModel;
using System.Linq;
using MOT.Communication.Datatypes.Task;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using static EvviRel.AppBase.MEventHandler;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Task.Materials;
using MOT.ViewModel.Vanstock.New;

namespace MOT.ViewModel.Task
{
    public class MLTaskMaterialInfoViewModel : MLAbstractTaskMaterialInfoViewModel
    {
        /// <summary>
        /// Snapshot filled by CopyQuantities into a fresh object so Cancel can restore it; for used
        /// entries it holds clones, for returned and missing entries only new entries carrying the
        /// quantities.
        /// </summary>
        protected TaskMaterialInfo InitialQuantities;

        public MTask Task { get; private set; }

        protected TaskMaterialInfo taskMaterialInfo;

        public TaskMaterialInfo TaskMaterialInfo
        {
            get => taskMaterialInfo;
            set => SetProperty(ref taskMaterialInfo, value);
        }

        /// <summary>
        /// When true, hides all four add and return commands; it is read only in
        /// OnTaskMaterialInfoPropertyChanged, so a change takes effect at the next call of that
        /// method.
        /// </summary>
        public bool HideBtns;

        public MMenuCommand ReturnOtherCommand { get; private set; }
        public MMenuCommand AddUsedCommand { get; private set; }
        public MMenuCommand AddReturnedCommand { get; private set; }
        public MMenuCommand AddMissingCommand { get; private set; }

        public ObservableRangeCollection<StorageLocation> StorageLocations { get; private set; }
        public ObservableRangeCollection<StorageLocation> DeliveryLocations { get; protected set; }

        protected MMenuCommand _okCommand;
        protected MMenuCommand _cancelCommand;

        /// <summary>
        /// Stores the whole material info under the task id, then notifies listeners; a storage
        /// failure is shown as a message and the in-memory change stays as it is.
        /// </summary>
        protected virtual void PersistChanges()
        {
            try
            {
                TaskMaterialsStorage.Instance.SetTaskMaterials(Task.Id, taskMaterialInfo);
                NotifyMaterialChanged();
            }
            catch (Exception ex)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message);
            }
        }

        protected virtual TaskMaterialInfo CreateTaskMaterialInfo()
        {
            return new TaskMaterialInfo();
        }

        public MLTaskMaterialInfoViewModel(MTask task, TaskMaterialInfo taskMaterialInfo)
        {
            // Built through the overridable factory so a derived class can snapshot into its own
            // subtype; because it starts empty, every source entry is appended during the copy.
            InitialQuantities = CreateTaskMaterialInfo();
            CopyQuantities(taskMaterialInfo,InitialQuantities);

            ReturnOtherCommand = new MMenuCommand(MApplication.GuiTranslate("MLTaskMaterials_ReturnOther", "Return other"), OnReturnOther, null, null);
            AddUsedCommand = new MMenuCommand(MApplication.GuiTranslate("MLTaskMaterials_AddUsed", "Add used"), OnAddUsed, null, null);
            AddReturnedCommand = new MMenuCommand(MApplication.GuiTranslate("MLTaskMaterials_AddReturned", "Add returned"), OnAddReturned, null, null);
            AddMissingCommand = new MMenuCommand(MApplication.GuiTranslate("MLTaskMaterials_AddMissing", "Add missing"), OnAddMissing, null, null);

            // The first delegate gates the command on OkCommandValidation; after that OnOkLogic
            // runs and the app returns to the previous screen, since edits were already persisted
            // as they happened.
            _okCommand = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"),
                (ev) => OkCommandValidation() ? EventResult.OK(null) : EventResult.Canceled(),
                (ev, result) =>
                {
                    OnOkLogic();
                    return EventResult.OK(null);
                },
                (ev, result) =>
                   {
                       XApplication.Instance.BackToPreviousScreen();
                   });
            _cancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"),
                (ev) =>
                {
                    // Quantities are restored before the handlers are detached, so if the entries
                    // raise change notifications the restored values are persisted through the
                    // still-attached handlers.
                    CopyQuantities(InitialQuantities,taskMaterialInfo);
                    UnregisterPropertyChangeEvents();
                    XApplication.Instance.BackToPreviousScreen();
                    return EventResult.Canceled();
                }, null, null);

            // The field must be set before RegisterPropertyChangeEvents, which reads it through
            // the TaskMaterialInfo property.
            this.taskMaterialInfo = taskMaterialInfo;
            RegisterPropertyChangeEvents();
            
            Task = task;

            // Used material can be added for tasks that are in work, trip started or completed;
            // missing material only for tasks in work or completed.
            AddUsedCommand.IsEnabled = Task.Status == TaskStatus.InWork.ToInt() ||
                                                     Task.Status == TaskStatus.TripStarted.ToInt() || Task.Status == TaskStatus.Completed.ToInt();

            AddMissingCommand.IsEnabled = Task.Status == TaskStatus.InWork.ToInt() || Task.Status == TaskStatus.Completed.ToInt();

            this.taskMaterialInfo.PropertyChanged += OnTaskMaterialInfoPropertyChanged;
            // Called once directly to set the initial command visibility; it needs the commands
            // and the field assigned above.
            OnTaskMaterialInfoPropertyChanged(null,null);

            InitDeliveryLocations();

            StorageLocations = MLApplication.MLInstance.LogisticsManager.GetStorageLocations();
        }

        protected virtual bool OkCommandValidation()
        {
            return true;
        }

        protected virtual void OnOkLogic()
        {

        }

        /// <summary>
        /// Detaches the material handlers before base disposal so entries that outlive this view
        /// model stop calling PersistChanges.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            UnregisterPropertyChangeEvents();
            base.Dispose(disposing);
        }

        protected void RegisterPropertyChangeEvents()
        {
            // TaskMaterialInfo must already be set when this runs.
            foreach (var usedMaterial in TaskMaterialInfo.UsedList)
            {
                usedMaterial.PropertyChanged += OnMaterialPropertyChanged;
            }

            foreach (var returnedMaterial in TaskMaterialInfo.ReturnedList)
            {
                returnedMaterial.PropertyChanged += OnMaterialPropertyChanged;
            }

            foreach (var missing in TaskMaterialInfo.MissingList)
            {
                missing.PropertyChanged += OnMaterialPropertyChanged;
            }
        }

        protected void UnregisterPropertyChangeEvents()
        {
            if (TaskMaterialInfo == null) { return; }

            foreach (var usedMaterial in TaskMaterialInfo.UsedList)
            {
                usedMaterial.PropertyChanged -= OnMaterialPropertyChanged;
            }

            foreach (var returnedMaterial in TaskMaterialInfo.ReturnedList)
            {
                returnedMaterial.PropertyChanged -= OnMaterialPropertyChanged;
            }

            foreach (var missing in TaskMaterialInfo.MissingList)
            {
                missing.PropertyChanged -= OnMaterialPropertyChanged;
            }
        }

        protected virtual void OnMaterialPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            PersistChanges();
        }

        /// <summary>
        /// Copies index by index and appends to the destination when it is shorter; used entries
        /// take Quantity, Remark and Position, returned and missing entries only Quantity.
        /// Destination entries past the source count stay unchanged, and a null or empty source
        /// list is skipped. Example: with 3 used entries in the source and 1 in the destination,
        /// index 0 updates the existing entry, while indexes 1 and 2 find Count &lt;= i, append
        /// clones of the source entries and then copy the fields.
        /// </summary>
        protected void CopyQuantities(TaskMaterialInfo srcTmi, TaskMaterialInfo destTmi)
        {

            if (srcTmi.UsedList != null && srcTmi.UsedList.Any())
            {
                for (int i = 0; i < srcTmi.UsedList.Count; i++)
                {
                    if (destTmi.UsedList.Count <= i)
                    {
                        destTmi.AddUsed(srcTmi.UsedList.ElementAt(i).Clone(),false);
                    }
                    destTmi.UsedList.ElementAt(i).Quantity = srcTmi.UsedList.ElementAt(i).Quantity;
                    destTmi.UsedList.ElementAt(i).Remark = srcTmi.UsedList.ElementAt(i).Remark;
                    destTmi.UsedList.ElementAt(i).Position = srcTmi.UsedList.ElementAt(i).Position;
                }
            }
            if (srcTmi.ReturnedList != null && srcTmi.ReturnedList.Any())
            {
                for (int i = 0; i < srcTmi.ReturnedList.Count; i++)
                {
                    // Same condition as for used entries, but the appended entry is a blank
                    // ReturnedMaterial and only Quantity is copied into it.
                    if (destTmi.ReturnedList.Count - 1 < i)
                    {
                        destTmi.AddReturned(new ReturnedMaterial());
                    }
                    destTmi.ReturnedList.ElementAt(i).Quantity = srcTmi.ReturnedList.ElementAt(i).Quantity;
                }
            }
            if (srcTmi.MissingList != null && srcTmi.MissingList.Any())
            {
                for (int i = 0; i < srcTmi.MissingList.Count; i++)
                {
                    if (destTmi.MissingList.Count - 1 < i)
                    {
                        destTmi.AddMissing(new TaskMissingMaterial());
                    }
                    destTmi.MissingList.ElementAt(i).Quantity = srcTmi.MissingList.ElementAt(i).Quantity;
                }
            }
        }

        protected virtual void InitDeliveryLocations()
        {
            DeliveryLocations = MLApplication.MLInstance.LogisticsManager.GetStorageLocations();
        }

        public void OpenAdditionalMaterialInfos(object o)
        {
            var materialMaster = TaskMaterialInfo.MaterialMaster.Value;
            AdditionalMaterialInfosViewModel addMatInfosVM = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(materialMaster);
            var addMatInfos = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/AdditionalMaterialInfo.html", addMatInfosVM);

            // Unwinds the navigation stack to this screen's StackMark before pushing the
            // additional-info web screen.
            XApplication.Instance.BackToPreviousMarker(StackMark,true,null,true);
            XApplication.Instance.NavigateTo(addMatInfos, NavigationType.Back);
        }

        public virtual void OnTaskMaterialInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Visible only when not hidden, when the user holds the grant, and when the material
            // is serial-number managed or has no used entry yet; for example, a non-serial
            // material with one used entry hides this command.
            AddUsedCommand.IsVisible = !HideBtns && MLApplication.MLInstance.UserGrants.CanUSE_TASK_MATERIALS(false) && (taskMaterialInfo.MaterialMaster.SerialNumberManaged || taskMaterialInfo.UsedList.Count == 0);

            AddReturnedCommand.IsVisible = !HideBtns && MLApplication.MLInstance.UserGrants.CanRETURN_TASK_MATERIALS(false) && (taskMaterialInfo.MaterialMaster.SerialNumberManaged || taskMaterialInfo.ReturnedList.Count == 0);

            ReturnOtherCommand.IsVisible = !HideBtns && MLApplication.MLInstance.UserGrants.CanRETURN_TASK_MATERIALS(false);

            // Missing material can be added only while MissingCount is zero.
            AddMissingCommand.IsVisible = !HideBtns && MLApplication.MLInstance.UserGrants.CanMISSING_TASK_MATERIALS(false) && taskMaterialInfo.MissingCount == 0;
        }

        private EventResult OnReturnOther(MEvent ev)
        {
            var returnOtherVM = MLApplication.MLInstance.MLViewModelFactory.CreateTaskMaterialsAddReturnedViewModel(Task);
            // Hands this material info to the return-other view model as OtherTaskMaterialInfo.
            returnOtherVM.OtherTaskMaterialInfo = taskMaterialInfo;

            XApplication.Instance.BackToPreviousMarker(StackMark, true, null, true);

            var returnOtherView = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialsAddReturnedScreen(returnOtherVM);

            XApplication.Instance.NavigateTo(returnOtherView, NavigationType.Back);

            return EventResult.Canceled();
        }


        protected virtual EventResult OnAddUsed(MEvent ev)
        {
            // Without a selected vanstock it shows an error and returns null instead of an
            // EventResult.
            if (VanstockStorage.Instance.Vanstock == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLTaskMaterials_VanstockNotSelected", "Operation not allowed because missing stock"));
                return null;
            }
            // Built through the overridable UsedMaterialBuilder so subclasses can supply a
            // subtype; it starts at quantity 1, drawn from the vanstock and, if the stock has bin
            // locations, from its first bin.
            UsedMaterial usedMaterial = UsedMaterialBuilder();
            usedMaterial.MaterialMaster = taskMaterialInfo.MaterialMaster;
            usedMaterial.MaterialMasterId = taskMaterialInfo.MaterialMaster.Id;
            usedMaterial.TaskId = Task.Id;
            usedMaterial.Quantity = 1;
            usedMaterial.StorageLocationId = VanstockStorage.Instance.Vanstock.Id;
            if (VanstockStorage.Instance.Vanstock.BinLocations != null && VanstockStorage.Instance.Vanstock.BinLocations.Any())
            {
                usedMaterial.BinLocationId = VanstockStorage.Instance.Vanstock.BinLocations[0].Id;
            }

            try
            {
                // The entry returned by storage replaces the local one; on failure nothing is
                // added to the list.
                usedMaterial = TaskMaterialsStorage.Instance.UseMaterialInTask(usedMaterial, false);
            }
            catch (Exception ex)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message);
                return EventResult.Canceled();
            }

            taskMaterialInfo.AddUsed(usedMaterial, false);
            // Subscribing after adding and then raising Quantity makes OnMaterialPropertyChanged
            // run, so the new entry is persisted immediately.
            usedMaterial.PropertyChanged += OnMaterialPropertyChanged;

            usedMaterial.OnPropertyChanged("Quantity");
            return EventResult.Canceled();
        }

        protected virtual UsedMaterial UsedMaterialBuilder()
        {
            return new UsedMaterial();
        }

        private EventResult OnAddReturned(MEvent ev)
        {
            // Unlike adding used or missing material, no vanstock or storage check runs here; the
            // new entry is saved only through PersistChanges.
            ReturnedMaterial returned = new ReturnedMaterial();
            returned.MaterialMaster = taskMaterialInfo.MaterialMaster;
            returned.MaterialMasterId = taskMaterialInfo.MaterialMaster.Id;
            returned.TaskId = Task.Id;
            returned.Quantity = 1;
            
            taskMaterialInfo.AddReturned(returned);
            returned.PropertyChanged += OnMaterialPropertyChanged;

            returned.OnPropertyChanged("Quantity");
            return EventResult.Canceled();
        }

        private EventResult OnAddMissing(MEvent ev)
        {
            // The entry is built before the vanstock check; when that check or
            // CheckMissingMaterialOnVan fails, the entry is discarded and not added.
            TaskMissingMaterial missingMaterial = new TaskMissingMaterial();
            missingMaterial.MaterialMaster = taskMaterialInfo.MaterialMaster;
            missingMaterial.MaterialMasterId = taskMaterialInfo.MaterialMaster.Id;
            missingMaterial.TaskId = Task.Id;
            missingMaterial.Quantity = 1;

            if (VanstockStorage.Instance.Vanstock == null)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLTaskMaterials_VanstockNotSelected", "Operation not allowed because missing vanstock"));
                return null;
            }

            try
            {
                VanstockStorage.Instance.CheckMissingMaterialOnVan(missingMaterial);
            }
            catch (Exception ex)
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message);
                return EventResult.Canceled();
            }

            taskMaterialInfo.AddMissing(missingMaterial);
            missingMaterial.PropertyChanged += OnMaterialPropertyChanged;

            missingMaterial.OnPropertyChanged("Quantity");
            return EventResult.Canceled();
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            // The menu receives the commands in this order, with Ok and Cancel last.
            xcs.AddMenuElement(ReturnOtherCommand);
            xcs.AddMenuElement(AddUsedCommand);
            xcs.AddMenuElement(AddReturnedCommand);
            xcs.AddMenuElement(AddMissingCommand);
            xcs.AddMenuElement(_okCommand);
            xcs.AddMenuElement(_cancelCommand);
        }
    }
}
