/*
 * Drives a warehouse picker dialog that lists warehouses by label, with up to five recently chosen
 * ones moved to the top. The recent list is kept in TempEntityStorage under one key. Selecting an
 * entry calls the callback, moves that entry to the front of the recent list, and closes the
 * dialog.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Storage;
using System.Linq;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.ViewModel.AvailabilityCheck;

namespace MOT.ViewModel
{
    public class SearchWarehouseDialogViewModel : XViewModel, IXDialogMenuCommandProvider
    {
        /// <summary>
        /// May receive null when the selected id is not in the list.
        /// </summary>
        public Action<WarehouseSummary> OnCallBackEntrySelected { get; set; }
        public string Filter { get; set; }
        public ObservableRangeCollection<WarehouseSummary> List { get; set; }
        public string Html { get { return "/logistics/SearchWarehouseDialogView.html"; } }

        private MMenuCommand MiCancel = new MMenuCommand(MApplication.GuiTranslate("Cancel", "Cancel"));

        /// <summary>
        /// A missing id passes null to the callback and leaves the recent list unchanged.
        /// </summary>
        public void SelectedEntry(int id)
        {
            WarehouseSummary entry = List.FirstOrDefault(x => x.Id == id);

            if (OnCallBackEntrySelected != null)
            {
                OnCallBackEntrySelected(entry);
            }

            if (entry != null)
            {
                UpdateListWithLastSelectedOnTop(entry, id);
            }
            XApplication.Instance.CloseDialog(this, false);
        }

        private const string TBSTORAGEENTRYNAME1 = "LastDialogsWarehouses";

        /// <summary>
        /// The most recent selection is the first stored entry; null when nothing has been stored
        /// yet.
        /// </summary>
        public static WarehouseSummary GetLastSelected()
        {
            var lastWhStorage = new TempEntityStorage();

            var whLastLocationsSelected = (List<WarehouseSummary>)lastWhStorage.Get(TBSTORAGEENTRYNAME1);

            if (whLastLocationsSelected == null) return null;

            return whLastLocationsSelected.FirstOrDefault();
        }

        /// <summary>
        /// The list is sorted by label, then the recent entries are walked from oldest to newest,
        /// each moved to the front, so the newest ends up first. Example: recent [A, B] over sorted
        /// [B, C, A] gives [B, C, A], then [A, B, C]. The stored instance replaces the list's own
        /// instance and is flagged as recently used; recent entries missing from the input are
        /// skipped.
        /// </summary>
        private void GetListWithLastSelectedOnTop(List<WarehouseSummary> list)
        {
            var newList = list.OrderBy(it => it.Label).ToList();

            var whLastLocationsSelected = (List<WarehouseSummary>)new TempEntityStorage().Get(TBSTORAGEENTRYNAME1);

            if (whLastLocationsSelected != null && whLastLocationsSelected.Any())
            {
                for (var i = whLastLocationsSelected.Count - 1; i >= 0; i--)
                {
                    var entry = newList.FirstOrDefault(x => x.Id == whLastLocationsSelected[i].Id);
                    if (entry != null)
                    {
                        newList.Remove(entry);
                        whLastLocationsSelected[i].RecenltyUsed = true;
                        newList.Insert(0, whLastLocationsSelected[i]);
                    }
                }
            }
            List.Set(newList);
        }

        /// <summary>
        /// Any entry with the same id is removed, then the new one is inserted at the front and the
        /// list is trimmed to five. A sixth distinct selection drops the oldest.
        /// </summary>
        private void UpdateListWithLastSelectedOnTop(WarehouseSummary value, int code)
        {
            var lastWhStorage = new TempEntityStorage();

            var whLastLocationsSelected = (List<WarehouseSummary>)lastWhStorage.Get(TBSTORAGEENTRYNAME1);
            if (whLastLocationsSelected == null)
            {
                whLastLocationsSelected = new List<WarehouseSummary>(6);
            }
            whLastLocationsSelected.RemoveAll(x => x.Id == code);
            whLastLocationsSelected.Insert(0, value);
            if (whLastLocationsSelected.Count > 5)
            {
                whLastLocationsSelected = whLastLocationsSelected.GetRange(0, 5);
            }
            lastWhStorage.Store(TBSTORAGEENTRYNAME1, whLastLocationsSelected);
        }

        /// <summary>
        /// The incoming list must be non-null; it is sorted and merged into a new collection, not
        /// kept.
        /// </summary>
        public SearchWarehouseDialogViewModel(List<WarehouseSummary> list)
        {
            MiCancel.OnEvent.OnEventPre = OnCancelPre;
            List = new ObservableRangeCollection<WarehouseSummary>();
            GetListWithLastSelectedOnTop(list);
        }

        private EventResult OnCancelPre(MEvent ev)
        {
            XApplication.Instance.CloseDialog(this, false);
            return null;
        }

        public void AssignMenuCommands(XDialog xcs)
        {
            xcs.AddMenuElement(MiCancel);
        }
    }
}
