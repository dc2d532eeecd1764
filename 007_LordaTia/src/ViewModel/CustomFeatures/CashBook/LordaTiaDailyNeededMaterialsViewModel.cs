/*
 * Builds the list of materials needed today and offers a menu command that opens the van's SNA
 * material list. On construction it collects the required materials of tasks planned for today and
 * of the active task, plus the suggested materials of MWCTaskSe tasks. Entries are deduplicated by
 * material master id. When logistics is enabled, each entry also gets the names and quantities of
 * the bins holding that material. The SNA command is added to the screen's menu through
 * AssignMenuCommands. It fetches the list on a background thread, then either navigates to a
 * separate view or shows a message when the list is empty or the call fails.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT;
using MOT.Communication.Datatypes.Task;
using MOT.Managers;
using MOT.Sql.warehousing;
using MOT.Storage.OM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvveTra;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes;
using EvveTra.Communication.Datatypes.Task;
using LordaTia.ViewModel.CustomFeatures.DailyNeederMaterials;
using static EvveTra.Communication.MonoServiceEvveTra;
using static LordaTia.LordaTiaApplication;
using static MOT.MLApplication;

namespace LordaTia.ViewModel.CustomFeatures.CashBook
{
    public class LordaTiaDailyNeededMaterialsViewModel : XViewModel
    {
        public const string Stackmark = "LordaTiaDailyNeededMaterialsViewModel";

        #region FIELDS       

        /// <summary>
        /// Backing field for TodayRequiredMaterials; LoadData creates it on the first call and
        /// clears and refills it on later calls.
        /// </summary>
        private ObservableRangeCollection<InfoRequiredMaterial> _todatRequiredMaterials;
        #endregion FIELDS

        #region PROPERTIES

        public bool LogisticsEnabled
        {
            // Evaluated on every read, and LoadData reads it once per new material, so the user
            // grant is queried repeatedly.
            get => MLInstance.UserGrants.CanLOGISTICS_ENABLED(false);
        }

        public ObservableRangeCollection<InfoRequiredMaterial> TodayRequiredMaterials
        {
            get => _todatRequiredMaterials;
            set => SetProperty(ref _todatRequiredMaterials, value);
        }


        #endregion PROPERTIES

        #region COMMANDS

        /// <summary>
        /// Created without an action; the constructor attaches the pre-event handler that does the
        /// actual work.
        /// </summary>
        private MMenuCommand _showSNAMaterials = new MMenuCommand(MApplication.GuiTranslate("LordaTiaDailyNeededMaterialsViewModel_SNAMaterials", "SNA Materials"), null);
        #endregion COMMANDS

        #region Construction
        public LordaTiaDailyNeededMaterialsViewModel()
        {
            // Hooked before the screen calls AssignMenuCommands, so the command already has its
            // handler when it appears in the menu.
            _showSNAMaterials.OnEvent.OnEventPre = OnShowSNAMaterialsPre;
            // Runs synchronously, so the task, bin and material master lookups happen on whichever
            // thread constructs the view model.
            LoadData();
        }
        #endregion Construction

        #region Event-handling
        private EventResult OnShowSNAMaterialsPre(MEvent ev)
        {
            // LoadSNAMaterials is async void: the handler returns right after starting it, and any
            // error is handled inside that method.
            LoadSNAMaterials(VanstockManager.Instance.Vanstock.Id);
            return EventResult.Canceled();
        }

        private async void LoadSNAMaterials(int vanId)
        {
            // The returned token is passed to the server call; the finally block hides the screen
            // on success, empty result and failure alike.
            var ct = MApplication.Instance.Platform.ShowActivityScreen(true);
            List<MWCSNASpareEntry> lSNAList = null;
            try
            {
                // Runs the server retrieval on the thread pool so the UI thread is not blocked
                // while waiting.
                lSNAList = await System.Threading.Tasks.Task.Run(() => EvveTraInstance.RetrieveMaterialListRelatedToTaskInVanStock(ct, vanId));
                // A null result and an empty list both lead to the information message instead of
                // navigation.
                if (lSNAList != null && lSNAList.Count > 0)
                {
                    LordaTiaSNAMaterialsViewModel vm = new LordaTiaSNAMaterialsViewModel(lSNAList);
                    // The factory is cast to LordaTiaViewFactory; a failing cast is inside the try
                    // and ends in the error message.
                    var view = ((LordaTiaViewFactory)EvveTraApplication.EvveTraInstance.XViewFatory).CreateSNAMaterialsView(vm);
                    XApplication.Instance.NavigateTo(view, NavigationType.Back);
                }
                else
                {
                    MApplication.Instance.ShowMessage(MApplication.Translate("Information", "information"), MApplication.Translate("LordaTiaDailyNeededMaterialsViewModel_SNAList_Empty", "The list of SNA materials is empty"));
                }

            }
            catch (Exception ex)
            {
                // The exception is logged, then the user sees a generic communication error.
                EvviRel.AppBase.Log.Logger.error(ex);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), MApplication.Translate("LordaTiaDailyNeededMaterialsViewModel_ErrorRetrivingSNA", "Error in comminucation to server."));
            }
            finally
            {
                MApplication.Instance.Platform.HideActivityScreen();
            }
        }


        #endregion Event-handling

        /// <summary>
        /// Loads the materials of the tasks planned for today and of the active task
        /// </summary>
        private void LoadData()
        {
            // Reusing and clearing the existing collection keeps the same instance bound to the
            // view on reloads.
            if (TodayRequiredMaterials == null)
            {
                TodayRequiredMaterials = new ObservableRangeCollection<InfoRequiredMaterial>();
            }
            else
            {
                TodayRequiredMaterials.Clear();
            }

            var scheduledTasks = MLInstance.MOTModel.TaskModel.ScheduledTasks.ToList();
            // Both sides are rounded to the start of the day. A task planned for 14:30 today is
            // included even if it is now 09:00, and tasks without PlanDt are skipped.
            var tasks = scheduledTasks.ToList().Where(t => t.PlanDt.HasValue && t.PlanDt.Value.RoundToBeginOfDay() == DateTime.Now.RoundToBeginOfDay()).ToList();
            if (MLInstance.MOTModel.TaskModel.ActiveTask != null)
            {
                // Added even if it is also planned for today; its materials are then filtered out
                // by the id checks below.
                tasks.Add(MLInstance.MOTModel.TaskModel.ActiveTask);
            }
            foreach (var task in tasks)
            {
                foreach (var reqMat in task.RequiredMaterials)
                {
                    // Only RequiredMaterial ids are checked here, so a material already added as a
                    // suggested one can still get its own required entry.
                    if (TodayRequiredMaterials.Count(x => x.RequiredMaterial?.MaterialMasterId == reqMat.MaterialMasterId) <= 0)
                    {
                        if (!LogisticsEnabled)
                        {
                            TodayRequiredMaterials.Add(new InfoRequiredMaterial { RequiredMaterial = reqMat });
                        }
                        else
                        {
                            // Each pair is a bin location and the quantity of this material stored
                            // in it.
                            List<KeyValuePair<IBinLocation, int>> allBins = BinLocationManager.GetAllWithMaterialQuantity(reqMat.MaterialMasterId);
                            if (allBins.Count == 0)
                            {
                                // Without bins, the material master is looked up only to fill a
                                // missing MaterialMaster on the task's own object, which the view
                                // can then show.
                                var mMat = MLInstance.MaterialMasterManager.FindByMaterialId(reqMat.MaterialMasterId);
                                if (reqMat.MaterialMaster == null) { reqMat.MaterialMaster = mMat.Value; }
                                TodayRequiredMaterials.Add(new InfoRequiredMaterial { RequiredMaterial = reqMat });
                            }
                            else
                            {
                                foreach (var binWithQty in allBins)
                                {
                                    // For bins A with 3 and B with 5, the first pass adds an entry
                                    // with "A(3)", and the second finds it and appends "B(5)".
                                    var mat=TodayRequiredMaterials.SingleOrDefault(mat=>mat.RequiredMaterial?.MaterialMasterId==reqMat.MaterialMasterId);
                                    if(mat == null)
                                    {
                                        TodayRequiredMaterials.Add(new InfoRequiredMaterial { RequiredMaterial = reqMat, BinAndQty = new List<string> { binWithQty.Key.Name + "(" + Convert.ToString(binWithQty.Value)+ ")" }, ShowBinList = true }); 
                                    }
                                    else
                                    {
                                        mat.BinAndQty.Add(binWithQty.Key.Name + "(" + Convert.ToString(binWithQty.Value) + ")");
                                    }
                                }
                            }
                        }
                    }
                }
                // Only MWCTaskSe tasks carry suggested materials; other tasks contribute required
                // materials only.
                if (task is MWCTaskSe)
                {
                    foreach (var suggestMat in (task as MWCTaskSe).SuggestedMaterials)
                    {
                        // Checks both kinds of entry, so a suggested material is skipped when its
                        // id already appears as required or suggested.
                        if (TodayRequiredMaterials.Count(x => x.RequiredMaterial?.MaterialMasterId == suggestMat.MaterialMasterId || x.SuggestedMaterial?.MaterialMasterId == suggestMat.MaterialMasterId) <= 0)
                        {
                            if (!LogisticsEnabled)
                            {
                                TodayRequiredMaterials.Add(new InfoRequiredMaterial { SuggestedMaterial = suggestMat });
                            }
                            else
                            {
                                List<KeyValuePair<IBinLocation, int>> allBins = BinLocationManager.GetAllWithMaterialQuantity(suggestMat.MaterialMasterId);
                                if (allBins.Count == 0)
                                {
                                    var mMat = MLInstance.MaterialMasterManager.FindByMaterialId(suggestMat.MaterialMasterId);
                                    if (suggestMat.MaterialMaster == null) { suggestMat.MaterialMaster = mMat.Value; }
                                    TodayRequiredMaterials.Add(new InfoRequiredMaterial { SuggestedMaterial = suggestMat });
                                }
                                else
                                {
                                    foreach (var binWithQty in allBins)
                                    {
                                        // Matches only suggested entries, because the check above
                                        // ensures no required entry with this id exists.
                                        var mat=TodayRequiredMaterials.SingleOrDefault(mat=>mat.SuggestedMaterial?.MaterialMasterId==suggestMat.MaterialMasterId);
                                        if(mat == null)
                                        {
                                            // String interpolation gives the same "Name(quantity)"
                                            // text as the concatenation used elsewhere.
                                            TodayRequiredMaterials.Add(new InfoRequiredMaterial { SuggestedMaterial = suggestMat, BinAndQty = new List<string> { $"{binWithQty.Key.Name}({binWithQty.Value})" }, ShowBinList = true });
                                        }
                                        else
                                        {
                                            mat.BinAndQty.Add(binWithQty.Key.Name + "(" + Convert.ToString(binWithQty.Value) + ")");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The screen calls this to register the SNA materials command in its menu.
        /// </summary>
        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(_showSNAMaterials);
        }
    }
}
