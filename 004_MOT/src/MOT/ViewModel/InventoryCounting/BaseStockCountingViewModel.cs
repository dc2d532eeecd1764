/*
 * Backs a stock counting list for one inventory task: it holds all count items, sorts them by the
 * chosen ordering and exposes only the first five through Inventories, unless ShowAllInventories
 * was called just before. SetInventories and SaveEditInventoryItem change the raw list and then
 * call SortInventories, which always ends by recomputing the visible list. Selecting an item
 * subscribes to its property changes, so edits to the sorted field resort the list. Selection then
 * returns to the screen marked by Stackmark and opens the edit screen.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.Sql.sync;
using MOT.ViewModel.Report;
using MOT.ViewModel.Vanstock.New;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MOT.ViewModel.InventoryCounting
{
  public class BaseStockCountingViewModel : XViewModel
  {
    /// <summary>
    /// These keys match the Ordering keys built in the constructor and the cases in
    /// SortInventories; SelectedOrdering holds one of them or null, and null sorts nothing.
    /// </summary>
    protected const string OrderingUpdateDt = "UpdateDt";
    protected const string OrderingMaterialKey = "MaterialKey";
    protected const string OrderingDescription = "Description";
    protected const string OrderingFixedPlaceLayout = "FixedPlaceLayout";
    protected const string OrderingQuantity = "Quantity";
    /// <summary>
    /// Navigation marker that the list screen returns to before opening edit or info screens.
    /// </summary>
    protected string Stackmark = "BaseStockCountingView";
    private bool _showAllInventories;
    protected ObservableRangeCollection<InventoryCountItem> _rawInventories = new ObservableRangeCollection<InventoryCountItem>();
    protected ObservableRangeCollection<InventoryCountItem> _filteredInventories = new ObservableRangeCollection<InventoryCountItem>();
    private InventoryCountItem _selectedItem;
    private string _selectedOrdering;

    public IInventoryTask InventoryTask {get;set;}

    public List<Ordering> OrderingsList { get; private set; }

    public BaseStockCountingViewModel(IInventoryTask task)
    {
      this.InventoryTask = task;
      this.OrderingsList = new List<Ordering>()
      {
        new Ordering()
        {
          Key = "UpdateDt",
          OrderExp = "UpdateDt",
          Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("UpdateDt", "Update time")
        },
        new Ordering()
        {
          Key = "MaterialKey",
          OrderExp = "MaterialKey * 1, MaterialKey",
          Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("MaterialMaster.MaterialKey", "MaterialKey")
        },
        new Ordering()
        {
          Key = "Description",
          OrderExp = "Description",
          Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("MaterialMaster.Description", "Description")
        },
        new Ordering()
        {
          Key = "Quantity",
          OrderExp = "Quantity",
          Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("ListViewModel_Quantity", "Quantity")
        }
      };
      // The fixed place ordering is offered only when the task has at least one fixed place layout
      // entry.
      if (task.FixedPlaceLayoutDictionary != null && task.FixedPlaceLayoutDictionary.Any<KeyValuePair<int, string>>())
      {
        this.OrderingsList.Add(new Ordering()
        {
          Key = "FixedPlaceLayout",
          OrderExp = "FixedPlaceLayout",
          Description = MApplication.Translate("ListViewModel_Ordering", "Order by") + " " + MApplication.Translate("FixedPlaceLayout", "FixedPlaceLayout")
        });
      }
      // Starts with a placeholder item that has an empty material rather than null; no
      // property-change handler is attached to it here.
      this.SelectedItem = new InventoryCountItem()
      {
        MaterialMaster = new MaterialMaster()
      };
    }

    public void ShowAllInventories(object ignore)
    {
      this._showAllInventories = true;
      this.CalculateInventories();
    }

    public virtual ObservableRangeCollection<InventoryCountItem> Inventories
    {
      get
      {
        return this._filteredInventories;
      }
    }

    public void CalculateInventories()
    {
      // The show-all flag works only once: it is cleared here, so the next recompute, for example
      // after any sort, falls back to five items. With 12 items: 5 are shown, 12 after
      // ShowAllInventories, and 5 again after the next sort.
      if (this._showAllInventories)
      {
        this._showAllInventories = false;
        this._filteredInventories.Set(_rawInventories);
      }
      else
      {
        this._filteredInventories.Set(this._rawInventories.Take<InventoryCountItem>(5));
      }
    }

    public virtual void SetInventories(IEnumerable<InventoryCountItem> value)
    {
      this._rawInventories.Set(value);
      this.SortInventories();
    }

    public InventoryCountItem SelectedItem
    {
      get
      {
        return this._selectedItem;
      }
      set
      {
        this.SetProperty<InventoryCountItem>(ref this._selectedItem, value, "SelectedItem");
      }
    }

    public void SaveEditInventoryItem(object o)
    {
      // The edited copy is matched by Id. The found item is taken out, given the new quantity and
      // stock type, and appended, so its place is set by the following sort, or stays at the end
      // when no ordering is selected.
      InventoryCountItem i = this._rawInventories.FirstOrDefault<InventoryCountItem>(x => x.Id == this.SelectedItem.Id);
      this._rawInventories.Remove(i);
      i.Quantity = this.SelectedItem.Quantity;
      i.StockType = this.SelectedItem.StockType;
      this._rawInventories.Add(i);
      this.SortInventories();
    }

    public void SetSelectedInventoryItem(int id)
    {
      this.SetSelectedInventoryItem(id, false);
    }

    public void SetSelectedInventoryItem(int id, bool useCurrent)
    {
      // Detaches from the previous selection before it may be replaced.
      if (this.SelectedItem != null)
        this.SelectedItem.PropertyChanged -= new EventHandler<PropertyChangedEventArgs>(this.OnSelectedItemPropertyChange);
      // The lookup yields null when no item has this id; the method then stops without navigating,
      // leaving the selection empty.
      if (!useCurrent)
        this.SelectedItem = this._rawInventories.FirstOrDefault<InventoryCountItem>(x => x.Id == id);
      if (this.SelectedItem == null)
        return;
      // Removing before adding keeps exactly one handler when useCurrent keeps the same item.
      this.SelectedItem.PropertyChanged -= new EventHandler<PropertyChangedEventArgs>(this.OnSelectedItemPropertyChange);
      this.SelectedItem.PropertyChanged += new EventHandler<PropertyChangedEventArgs>(this.OnSelectedItemPropertyChange);
      // Navigation is posted to the UI thread: it returns to this list's marker, then pushes the
      // edit screen for the selected item.
      MApplication.Instance.PostponeExecuteInUI(() =>
      {
          XApplication.Instance.BackToPreviousMarker(this.Stackmark, true, null, true);
          StockCountingEditViewModel itemViewModel = MLApplication.MLInstance.MLViewModelFactory.CreateStockCountingEditViewModel(this.InventoryTask, this.SelectedItem);
          XScreen toScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/EditInventory.html", itemViewModel);
          XApplication.Instance.NavigateTo(toScreen, NavigationType.Back);
      }, null);
    }

    protected void OnSelectedItemPropertyChange(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
      // Only a change to the field currently sorted on triggers a resort; the Description,
      // MaterialKey and fixed place orderings ignore item edits.
      if (propertyChangedEventArgs.PropertyName == "UpdateDt" && this._selectedOrdering == "UpdateDt" || propertyChangedEventArgs.PropertyName == "Quantity" && this._selectedOrdering == "Quantity")
        this.SortInventories();
    }

    public string SelectedOrdering
    {
      get
      {
        return this._selectedOrdering;
      }
      set
      {
        this.SetProperty<string>(ref this._selectedOrdering, value, "SelectedOrdering");
        // Changing the ordering returns to the list screen and, via id -1, clears the selection,
        // unless an item has that id, in which case that item's edit screen is opened.
        XApplication.Instance.BackToPreviousMarker(this.Stackmark, true, null, true);
        if (this.SelectedItem != null)
          this.SetSelectedInventoryItem(-1);
        this.SortInventories();
      }
    }

    protected virtual void SortInventories()
    {
      try
      {
        switch (this._selectedOrdering)
        {
          case "UpdateDt":
            // The arguments are swapped, so the newest update comes first.
            this._rawInventories.Sort((i1, i2) => DateTime.Compare(i2.UpdateDt, i1.UpdateDt));
            break;
          case "MaterialKey":
            this._rawInventories.Sort((i1, i2) =>
            {
                // Keys that Convert.ToInt32 cannot parse keep -1 and sort before numeric keys of
                // zero or more. Equal numbers, such as two unparsable keys, fall back to string
                // comparison. Example: "10", "9", "A" sorts as "A", "9", "10".
                int keyNumber1 = -1;
                int keyNumber2 = -1;
                string materialKey1 = i1.MaterialMaster.MaterialKey;
                string materialKey2 = i2.MaterialMaster.MaterialKey;
                try
                {
                    keyNumber1 = Convert.ToInt32(materialKey1);
                }
                catch (Exception)
                {
                }
                try
                {
                    keyNumber2 = Convert.ToInt32(materialKey2);
                }
                catch (Exception)
                {
                }
                int comparison = keyNumber1.CompareTo(keyNumber2);
                if (comparison == 0)
                    comparison = string.Compare(materialKey1, materialKey2);
                return comparison;
            });
            break;
          case "Description":
            this._rawInventories.Sort((i1, i2) => string.Compare(i1.MaterialMaster.Description, i2.MaterialMaster.Description));
            break;
          case "FixedPlaceLayout":
            this._rawInventories.Sort((i1, i2) => string.Compare(i1.FixedPlaceLayout, i2.FixedPlaceLayout));
            break;
          case "Quantity":
            this._rawInventories.Sort((i1, i2) =>
            {
                // Sorts by the absolute gap between expected and counted quantity, largest first;
                // if either value is null the gap counts as 0. Example: expected 10 and counted 7
                // gives 3, which precedes expected 5 and counted 5.
                int difference1 = Math.Abs((i1.ExpectedQuantity - i1.Quantity).GetValueOrDefault());
                int difference2 = Math.Abs((i2.ExpectedQuantity - i2.Quantity).GetValueOrDefault());
                return -difference1.CompareTo(difference2);
            });
            break;
        }
      }
      finally
      {
        // Runs even if a comparer throws, so the visible list is always rebuilt from the raw list.
        this.CalculateInventories();
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (this.SelectedItem == null)
        return;
      // Detaches the handler so the selected item no longer calls back into this view model.
      this.SelectedItem.PropertyChanged -= new EventHandler<PropertyChangedEventArgs>(this.OnSelectedItemPropertyChange);
    }

    public void OpenAdditionalMaterialInfos(int id)
    {
      MaterialMaster materialMaster = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(id);
      // The material is looked up by id and its Value is handed to the info view model; navigation
      // returns to this list's marker before showing the info screen.
      AdditionalMaterialInfosViewModel dataContext = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(materialMaster.Value);
      XScreen toScreen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/logistics/new/AdditionalMaterialInfo.html", dataContext);
      XApplication.Instance.BackToPreviousMarker(this.Stackmark, true, null, true);
      XApplication.Instance.NavigateTo(toScreen, NavigationType.Back);
    }

    /// <summary>
    /// This view model contributes no menu commands.
    /// </summary>
    public override void AssignMenuCommands(XScreen xcs)
    {
    }
  }
}
