/*
 * Lets the user edit one task material on a working copy, which the constructor builds from the
 * passed material. The constructor also subscribes to the copy's property changes so menu
 * visibility can be recomputed, looks up the matching replenishment entry, and fills the storage
 * and delivery locations. The add-used, add-returned and add-missing commands each append a
 * quantity-1 entry to the copy. Add-used first subtracts the already-used quantities per bin, so
 * it can pick a bin or ask the user to choose one. Ok runs PrePersistLogic, saves the copy through
 * TaskMaterialsStorage, runs OnOkLogic and navigates back. Cancel navigates back without saving
 * the copy. Subclasses hook in through the three virtual methods and PersistChanges.
 */
using System;
using System.ComponentModel;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Managers;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Vanstock.New;

namespace MOT.ViewModel.Task.Materials.Revisited
{
   public class MLTaskMaterialInfoViewModel<T> :
      MLAbstractTaskMaterialInfoViewModel
      where T : TaskMaterialInfo, new()
   {
      /// <summary>
      /// Working copy created in the constructor; every command edits this object, never the
      /// editMaterial argument, so Cancel drops edits simply by not persisting.
      /// </summary>
      private readonly T _taskMaterialInfo;
      public T TaskMaterialInfo { get { return _taskMaterialInfo; } }
      
      /// <summary>
      /// Replenishment entry whose material master id matches; null when there is no vanstock, no
      /// replenishment list or no match, and SingleOrDefault throws if two entries match.
      /// </summary>
      private IReplenishmentEntry _replenishment;
      public IReplenishmentEntry Replenishment { get { return _replenishment; } }
      
      public Communication.Datatypes.Task.MTask Task { get; private set; }

      public MMenuCommand ReturnOtherCommand { get; private set; }
      public MMenuCommand AddUsedCommand { get; private set; }
      public MMenuCommand AddReturnedCommand { get; private set; }
      public MMenuCommand AddMissingCommand { get; private set; }

      /// <summary>
      /// Assigned once in the constructor and added last by AssignMenuCommands, after the four
      /// material commands.
      /// </summary>
      protected MMenuCommand OkCommand;
      protected MMenuCommand CancelCommand;

      public ObservableRangeCollection<StorageLocation> StorageLocations { get; private set; }
      public ObservableRangeCollection<StorageLocation> DeliveryLocations { get; protected set; }

      /// <summary>
      /// Saves the copy under Task.Id and then notifies listeners; if saving throws, the
      /// notification is skipped, the message is shown as a warning, and false keeps the Ok handler
      /// from leaving the screen.
      /// </summary>
      protected virtual bool PersistChanges()
      {
         try
         {
            TaskMaterialsStorage.Instance.SetTaskMaterials(Task.Id, _taskMaterialInfo);
            NotifyMaterialChanged();
         }
         catch (Exception ex)
         {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Warn);
            return false;
         }
         return true;
      }

      public MLTaskMaterialInfoViewModel(Communication.Datatypes.Task.MTask task, T editMaterial)
      {
         Task = task;
         ReturnOtherCommand = new MMenuCommand(MApplication.GuiTranslate("MLTaskMaterials_ReturnOther", "Return other"), OnReturnOther, null, null);
         // Add used and add missing are enabled only while the task status is InWork or Completed;
         // their visibility is decided separately from grants and counts.
         AddUsedCommand = new MMenuCommand(MApplication.GuiTranslate("MLTaskMaterials_AddUsed", "Add used"), OnAddUsed, null, null) { IsEnabled = Task.Status == TaskStatus.InWork.ToInt() || Task.Status == TaskStatus.Completed.ToInt() };
         AddReturnedCommand = new MMenuCommand(MApplication.GuiTranslate("MLTaskMaterials_AddReturned", "Add returned"), OnAddReturned, null, null);
         AddMissingCommand = new MMenuCommand(MApplication.GuiTranslate("MLTaskMaterials_AddMissing", "Add missing"), OnAddMissing, null, null) { IsEnabled = Task.Status == TaskStatus.InWork.ToInt() || Task.Status == TaskStatus.Completed.ToInt() };
         // Generierung der Basis-Commands
         OkCommand = new MMenuCommand(MApplication.GuiTranslate("Ok", "Ok"), o =>
         {
            // Order matters: subclass preparation runs before saving, OnOkLogic runs only after a
            // successful save, and navigation back happens last.
            PrePersistLogic();

            if (!PersistChanges())
               return EventResult.Canceled();
            
            OnOkLogic();

            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
         }, null, null);
         CancelCommand = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"), o =>
         {
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
         }, null, null);

         // Material klonen, zum edit Material, im Falle dass kein change gemacht wird
         _taskMaterialInfo = new T();
         _taskMaterialInfo.Assign(editMaterial);
         // The commands already exist at this point, so the handler can set their visibility
         // whenever the copy changes.
         _taskMaterialInfo.PropertyChanged += OnTaskMaterialInfoPropertyChanged;
         
         _replenishment = VanstockManager.Instance.Vanstock?.ReplenishmentList?.SingleOrDefault(r => r.MMaterialMaster.Id == _taskMaterialInfo.MaterialMaster.Id);
         
         // Called once by hand with null arguments to set the initial visibility, because no
         // property change has fired yet.
         OnTaskMaterialInfoPropertyChanged(null, null);
         
         InitDeliveryLocations();

         StorageLocations = new ObservableRangeCollection<StorageLocation>
         {
            VanstockStorage.Instance.Vanstock,
         };
      }

      protected virtual void PrePersistLogic()
      {
      }

      protected virtual void OnOkLogic()
      {
      }

      protected virtual void InitDeliveryLocations()
      {
         // Default lookup passes null and false to the logistics manager; subclasses may replace
         // this list.
         DeliveryLocations = MLApplication.MLInstance.LogisticsManager.GetStorageLocations(null, false);
      }

      public void OpenAdditionalMaterialInfos(object o)
      {
         // Builds the additional-info view model from the material master's Value, then unwinds
         // the navigation stack to StackMark before pushing the web screen.
         AdditionalMaterialInfosViewModel viewModel =
            MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(TaskMaterialInfo.MaterialMaster.Value);
         
         XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/AdditionalMaterialInfo.html", viewModel);
         XApplication.Instance.BackToPreviousMarker(StackMark);
         XApplication.Instance.NavigateTo(screen, NavigationType.Back);
      }

      private void OnTaskMaterialInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Serial-managed materials can always be added when the grant allows it; otherwise only
         // while used quantities stay below RequiredCount, e.g. required 3 and used 1+1=2 shows
         // the command, a third unit hides it.
         AddUsedCommand.IsVisible = MLApplication.MLInstance.UserGrants.CanUSE_TASK_MATERIALS(false) &&
                                    (_taskMaterialInfo.MaterialMaster.SerialNumberManaged ||
                                     _taskMaterialInfo.UsedList.Sum(u => u.Quantity) < _taskMaterialInfo.RequiredCount);
         // A material without serial management can be returned only once, while ReturnedList is
         // still empty.
         AddReturnedCommand.IsVisible = MLApplication.MLInstance.UserGrants.CanRETURN_TASK_MATERIALS(false) &&
                                        (_taskMaterialInfo.MaterialMaster.SerialNumberManaged ||
                                         _taskMaterialInfo.ReturnedList.Count == 0);
         ReturnOtherCommand.IsVisible = MLApplication.MLInstance.UserGrants.CanRETURN_TASK_MATERIALS(false);
         // Offered only while nothing is recorded as missing yet.
         AddMissingCommand.IsVisible = MLApplication.MLInstance.UserGrants.CanMISSING_TASK_MATERIALS(false) &&
                                       _taskMaterialInfo.MissingCount == 0;
      }

      private EventResult OnReturnOther(MEvent ev)
      {
         // The chosen copy is handed over as OtherTaskMaterialInfo, and the stack is unwound to
         // the materials list marker rather than this screen's.
         MLTaskMaterialsAddReturnedViewModel viewModel = MLApplication.MLInstance.MLViewModelFactory.CreateTaskMaterialsAddReturnedViewModel(Task);
         viewModel.OtherTaskMaterialInfo = _taskMaterialInfo;
         
         XApplication.Instance.BackToPreviousMarker(MLAbstractTaskMaterialsViewModel.StackMark);
         var xcs = MLApplication.MLInstance.XViewFatory.CreateTaskMaterialsAddReturnedScreen(viewModel);
         XApplication.Instance.NavigateTo(xcs, NavigationType.Back);
         return EventResult.Canceled();
      }

      private EventResult OnAddUsed(MEvent ev)
      {
         // Without a vanstock, no storage location can be set on the used entry, so the action
         // stops with a warning and a null result.
         if (VanstockStorage.Instance.Vanstock == null)
         {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLTaskMaterials_VanstockNotSelected", "Operation not allowed because missing stock"), MessageType.Warn);
            return null;
         }

         string binLocName = null;
         int? binLocId = null;
         Inventory[] invs = InventoryStorage.Instance.FindByMaterialKey(_taskMaterialInfo.MaterialMaster.MaterialKey).ToArray();

         // Lowers each bin's inventory quantity by what is already used from it, e.g. bin A 5 with
         // 2 used leaves 3, bin B 1 with 1 used leaves 0 and is dropped below; SingleOrDefault
         // throws if two used entries share a bin.
         foreach (Inventory inventory in invs)
         {
            UsedMaterial usedMaterials = _taskMaterialInfo.UsedList.SingleOrDefault(u => u.BinLocationId == inventory.BinLocationId);
            if (usedMaterials != null)
               inventory.Quantity -= usedMaterials.Quantity;
         }

         Inventory[] invs2 = invs.Where(i => i.Quantity > 0).ToArray();
         
         // One bin with stock is taken directly, several bins open a chooser whose callback adds
         // the entry, and no bins fall through with a null bin id and name.
         if (invs2.Length == 1)
         {
            Inventory inventory = invs2.ElementAt(0);
            binLocName = inventory.BinLocationName;
            binLocId = inventory.BinLocationId;
         }
         else if(invs2.Length > 1)
         {
            MLChooseInventoryItemViewModel viewModel = new MLChooseInventoryItemViewModel(invs2, id =>
            {
               // The chooser reports an inventory id, which is mapped back to its bin; the entry
               // is added and the stack returns to this screen.
               Inventory i = invs2.SingleOrDefault(inv => inv.Id == id);
               
               AddUsedMaterialToTask(i.BinLocationId, i.BinLocationName);
               XApplication.Instance.BackToPreviousMarker(StackMark);
            });
            
            XScreen xs = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/task/logistics/ChooseInventoryItem.html", viewModel);
            XApplication.Instance.BackToPreviousMarker(StackMark);
            XApplication.Instance.NavigateTo(xs, NavigationType.Back);
            return EventResult.Canceled();
         }
         
         // Reached with exactly one bin or with none.
         AddUsedMaterialToTask(binLocId, binLocName);
         return EventResult.Canceled();
      }

      /// <summary>
      /// Builds a one-unit used entry against the current vanstock, which OnAddUsed has checked is
      /// set; if the consistency check throws, a warning is shown and nothing is added.
      /// </summary>
      private void AddUsedMaterialToTask(int? binLocId, string binLocName)
      {
         MaterialMaster materialMaster = _taskMaterialInfo.MaterialMaster;
         UsedMaterial usedMaterial = new UsedMaterial
         {
            MaterialMaster = materialMaster,
            MaterialMasterId = materialMaster.Id,
            TaskId = Task.Id,
            Quantity = 1,
            StorageLocationId = VanstockStorage.Instance.Vanstock.Id,
            BinLocationId = binLocId,
            BinLocationKey = binLocName,
         };

         try
         {
            VanstockStorage.Instance.CheckUsedMaterialconsistency(usedMaterial);
         }
         catch (Exception ex)
         {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Warn);
            return;
         }

         _taskMaterialInfo.AddUsed(usedMaterial);
      }

      private EventResult OnAddReturned(MEvent ev)
      {
         // Returned entries carry no storage or bin location, only material, task and one unit.
         ReturnedMaterial returnedMaterial = new ReturnedMaterial
         {
            MaterialMaster = _taskMaterialInfo.MaterialMaster,
            MaterialMasterId = _taskMaterialInfo.MaterialMaster.Id,
            TaskId = Task.Id,
            Quantity = 1
         };
         
         _taskMaterialInfo.AddReturned(returnedMaterial);
         return EventResult.Canceled();
      }

      private EventResult OnAddMissing(MEvent ev)
      {
         TaskMissingMaterial missingMaterial = new TaskMissingMaterial
         {
            MaterialMaster = _taskMaterialInfo.MaterialMaster,
            MaterialMasterId = _taskMaterialInfo.MaterialMaster.Id,
            TaskId = Task.Id,
            Quantity = 1
         };
         
         // The vanstock check comes after the entry is built; without a vanstock the method
         // returns null instead of a canceled result.
         if (VanstockStorage.Instance.Vanstock == null)
         {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("MLTaskMaterials_VanstockNotSelected", "Operation not allowed because missing vanstock"), MessageType.Warn);
            return null;
         }
         
         try
         {
            VanstockStorage.Instance.CheckMissingMaterialOnVan(missingMaterial);
         }
         catch (Exception ex)
         {
            MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Warn);
            return EventResult.Canceled();
         }

         _taskMaterialInfo.AddMissing(missingMaterial);
         return EventResult.Canceled();
      }

      /// <summary>
      /// Menu order: the four material actions first, then Ok and Cancel.
      /// </summary>
      public override void AssignMenuCommands(XScreen xcs)
      {
         xcs.AddMenuElement(ReturnOtherCommand);
         xcs.AddMenuElement(AddUsedCommand);
         xcs.AddMenuElement(AddReturnedCommand);
         xcs.AddMenuElement(AddMissingCommand);
         xcs.AddMenuElement(OkCommand);
         xcs.AddMenuElement(CancelCommand);
      }
   }
}
