/*
 * Loads the materials of the day and backs the day-list page. The constructor queues a platform
 * event. Its back handler runs the query and returns the rows inside an `EventResult`. Its post
 * handler copies them into `DayMatarialsList` and then calls `PostProcess`. The `OldLogistics`
 * subclass swaps in the older query and, when `mergeTask` is set, folds rows of the same material
 * into one. `printRow` formats each row's first line, and `OpenAdditionalMaterialInfos` navigates
 * to a material's detail page.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utils;

using MOT.Sql.logistics;

using System.Linq;

namespace MOT.ViewModel.MaterialsDayList
{
    using EvviRel.AppBase.X;

    using MOT.Sql;
    using MOT.ViewModel.Vanstock.New;

    public class MLMaterialsDayListViewModel : XViewModel
    {
        /// <summary>
        /// Used as the navigation marker returned to before a detail screen opens.
        /// </summary>
        public const string StackMark = "/logistics/MaterialsDayList.html";

        /// <summary>
        /// Only read by the `OldLogistics` subclass's `PostProcess`; the base class ignores it.
        /// </summary>
        protected bool mergeTask;

        public ObservableRangeCollection<BaseClass> DayMatarialsList { get;private set; }

        public MLMaterialsDayListViewModel(bool mergeTask = false)
        {
            // Set before the event is queued, so the handlers and `PostProcess`, including
            // overrides from a subclass, see the final value.
            this.mergeTask = mergeTask;
            this.DayMatarialsList = new ObservableRangeCollection<BaseClass>();
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(null, OnGetMaterialsBack, OnGetMaterialksPost));
        }

        protected virtual EventResult OnGetMaterialsBack(MEvent ev, EventResult param)
        {
            return EventResult.OK(QrMaterialOfTheDay.GetListSynchrounous<QrMaterialOfTheDay>());
        }

        protected virtual void OnGetMaterialksPost(MEvent ev, EventResult param)
        {
            // A result that is not a sequence of `BaseClass`, or is null, empties the list instead
            // of keeping stale rows.
            var list = param.ResultValue as System.Collections.Generic.IEnumerable<BaseClass>;
            if (list == null)   {
                this.DayMatarialsList.Clear();
            }
            else {
                this.DayMatarialsList.Set(list);
            }
            // Runs after the list is filled, so subclasses can reshape the loaded rows.
            PostProcess();
        }

        public void OpenAdditionalMaterialInfos(int matId)
        {
            // An id with no master record does nothing.
            var material = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(matId);
            if (material!=null) {
                var model = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(material.Value);
                var scr = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(AdditionalMaterialInfosViewModel.STACKMARK, model);
                // Goes back to this page's marker before pushing the detail screen, so opening
                // several materials in turn does not stack detail pages.
                XApplication.Instance.BackToPreviousMarker(MLMaterialsDayListViewModel.StackMark);
                XApplication.Instance.NavigateTo(scr, NavigationType.Back);                
            }
        }
        /// <summary>
        /// A row's first line (the page's printRow($data)): the material key and, for a serial
        /// material, its serial number; the rows are of either logistics' query.
        /// </summary>
        public virtual string printRow(BaseClass row)
        {
            // A row can be of either query type; `key` is null if it is neither.
            var key = (row as QrMaterialOfTheDay)?.MaterialKey ?? (row as QrMaterialOfTheDayOldLogistics)?.MaterialKey;
            var serial = (row as QrMaterialOfTheDay)?.SerialNumber ?? (row as QrMaterialOfTheDayOldLogistics)?.SerialNumber;
            // For example, key "M100" with serial "S7" gives "M100 - S7"; with no serial it gives
            // "M100", and with neither it gives an empty string.
            return string.IsNullOrEmpty(serial) ? key ?? "" : key + " - " + serial;
        }

        /// <summary>
        /// Does nothing by default, so the base list stays exactly as loaded.
        /// </summary>
        protected virtual void PostProcess()
        {
            
        }

        public override void AssignMenuCommands(EvviRel.AppBase.X.XScreen xcs)
        {
            // no menues needed here
        }
 
    }

    public class MLMaterialsDayListViewModelOldLogistics : MLMaterialsDayListViewModel
    {
        public MLMaterialsDayListViewModelOldLogistics(bool mergeTask = false) : base(mergeTask)
        {
        }
        protected override EventResult OnGetMaterialsBack(MEvent ev, EventResult param)
        {
            return EventResult.OK(QrMaterialOfTheDayOldLogistics.GetListSynchrounous<QrMaterialOfTheDayOldLogistics>());
        }
        protected override void PostProcess()
        {
            // Merging happens only when requested and when rows were loaded.
            if (mergeTask && !DayMatarialsList.IsNullOrEmpty())
            {
                var matlist = new System.Collections.Generic.Dictionary<int, QrMaterialOfTheDayOldLogistics>();
                foreach (var m in DayMatarialsList)
                {
                    // Every row is expected to be of the old-logistics type, since this subclass's
                    // query produced the list.
                    var mat = m as QrMaterialOfTheDayOldLogistics;

                    // The first row seen for a material becomes the accumulator and is changed in
                    // place. For example, rows (material 7, task 1, qty 2), (7, task 2, qty 3),
                    // (7, task 1, qty 4) merge into one row with quantity 5. The later task-1 row
                    // is dropped because its task matches the first row's.
                    if (matlist.ContainsKey(mat.MaterialId))
                    {
                        var matinl = matlist[mat.MaterialId];
                        if (matinl.TaskId != mat.TaskId)
                        {
                            // @27.08.21 don't add to subtask
                            matinl.UsedQTY += mat.UsedQTY;
                            matinl.Quantity += mat.Quantity;
                        }
                    }
                    else
                    {
                        matlist.Add(mat.MaterialId, mat);
                    }
                }
                var list = matlist.Values.ToList();
                // Replaces the list contents with one row per material.
                DayMatarialsList.Set(list);
            }
        }
    }
}
