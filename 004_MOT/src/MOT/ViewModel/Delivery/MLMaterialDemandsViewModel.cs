/*
 * Presents a task's material demands and lets the user cancel single demand lines or open details
 * about a line's material. The constructor fills in any missing material master on the given lines
 * before wrapping the demands in an observable list. A cancellation passes through a confirmation
 * dialog: its background step returns the line id, and the post step finds that line, sends the
 * cancel request to the service without waiting, and removes the line locally. If the service
 * later reports an error, the nested handler forces a synchronization of the task model and shows
 * the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Task;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Storage.OM;
using MOT.ViewModel.Vanstock.New;

namespace MOT.ViewModel.Delivery
{
    public class MLMaterialDemandsViewModel : XViewModel
    {
        public const string StackMark = "/task/logistics/MaterialDemands.html";

        /// <summary>
        /// Sums the line counts of all demands, skipping demands without a line list; for demands
        /// with 2, no list and 3 lines it returns 5, and a null task or demand list gives 0.
        /// </summary>
        public static int NumberOfDemandLines(MTask task)
        {
            int lineCount = 0;

            if (task == null || task.MaterialDemands == null)
            {
                return 0;
            }

            foreach (IMaterialDemand demand in task.MaterialDemands)
            {
                if (demand.DemandLines != null)
                {
                    lineCount += demand.DemandLines.Count;
                }
            }
            return lineCount;
        }

        public MLMaterialDemandsViewModel(IEnumerable<IMaterialDemand> materialDemands)
        {
            if (materialDemands == null)
            {
                // A null argument becomes an empty list, so the view always binds to a non-null
                // collection.
                materialDemands = new List<MDemand>();
            }

            foreach (IMaterialDemand demand in materialDemands)
            {
                if (demand.DemandLines == null)
                {
                    continue;
                }
                foreach (IMaterialDemandLine line in demand.DemandLines)
                {
                    // The passed-in line objects are changed in place: a missing master is looked
                    // up by material id.
                    if (line.MaterialMaster == null)
                    {
                        var mm = MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(line.MaterialMasterId);

                        if (mm == null)
                        {
                            Logger.error("MaterialMaster " + line.MaterialMasterId + " not found");
                            // An empty master is stored when the lookup fails, so later code never
                            // finds a null master on these lines.
                            line.MaterialMaster = new MMaterialMaster();
                            continue;
                        }
                        line.MaterialMaster = mm.Value;
                    }
                }
            }
            MaterialDemandsList = new ObservableRangeCollection<IMaterialDemand>(materialDemands);
        }

        private ObservableRangeCollection<IMaterialDemand> _materialDemandsList;
        public ObservableRangeCollection<IMaterialDemand> MaterialDemandsList
        {
            get
            {
                return _materialDemandsList;
            }
            set
            {
                SetProperty(ref _materialDemandsList, value);
            }
        }

        public void OnCancelMaterialDemandLine(int demandLineId)
        {
            MEventHandler handler = new MEventHandler()
            {
                OnEventBackground = (MEvent ev, EventResult o) =>
                {
                    // Carries the line id through EventResult.ResultValue to the post step.
                    return EventResult.OK(demandLineId);
                },
                OnEventPost = CancelMaterialDemandLineConfirmed
            };
            MLApplication.MLInstance.ShowConfirmMessage(MApplication.Translate("Warning", "Warning"), MApplication.Translate("DeleteDemandLine", "Do you want to delete this demand line?"), handler);
        }

        private void CancelMaterialDemandLineConfirmed(MEvent ev, EventResult eventResult)
        {
            String reservationId = null;
            foreach (IMaterialDemand demand in MaterialDemandsList)
            {
                // ResultValue is cast back to the int id produced by the background step; the
                // first demand containing that line is used.
                IMaterialDemandLine dl = demand.DemandLines?.FirstOrDefault((x) => x.Id == (int)eventResult.ResultValue);
                if (dl != null)
                {
                    // A line refused by CanBeDeleted leaves the list untouched and sends nothing
                    // to the service.
                    if (!CanBeDeleted(dl))
                        return;

                    // The line is removed locally right after the request is sent, without waiting
                    // for its result.
                    MLApplication.MLInstance.MonoService.CancelMaterialDemandLine(new AsyncReservationHandler(), dl.Id, reservationId);
                    demand.DemandLines.Remove(dl);
                    if(!demand.DemandLines.Any())
                    {
                        MaterialDemandsList.Remove(demand);
                    }
                    // Removing from a demand's own line list raises no event on this collection,
                    // so a change notice is raised explicitly.
                    MaterialDemandsList.NotifyCollectionChanged();
                    // Stops the loop right after the collection may have been modified.
                    break;
                }
            }
        }



        public class AsyncReservationHandler : IAsyncResultHandler<object>
        {
            /// <summary>
            /// Only failures are handled; a successful result is ignored.
            /// </summary>
            public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
            {
                if (exception != null)
                {
                    MLApplication.MLInstance.MOTModel.SynchronizationManager.ForceNow(MLApplication.MLInstance.MOTModel.TaskModel.GetKey());
                    MLApplication.MLInstance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message);
                }
            }
        }




        /// <summary>
        /// Returns true here; subclasses can override it to refuse a cancellation.
        /// </summary>
        protected virtual bool CanBeDeleted(IMaterialDemandLine dl)
        {
            return true;
        }

        public void OpenAdditionalMaterialInfos(int demandLineId)
        {
            IMaterialMaster materialMaster = null;
            // The loop does not stop at a match, so if the id appears in several demands the last
            // match is used.
            foreach (IMaterialDemand demand in MaterialDemandsList)
            {
                IMaterialDemandLine dl = demand.DemandLines?.FirstOrDefault((x) => x.Id == demandLineId);
                if(dl != null)
                {
                    materialMaster = dl.MaterialMaster;
                }
            }
            if (materialMaster != null)
            {
                AdditionalMaterialInfosViewModel materialInfos = MLApplication.MLInstance.MLViewModelFactory.CreateAdditionalMaterialInfosViewModel(materialMaster);
                XScreen screen = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(AdditionalMaterialInfosViewModel.STACKMARK, materialInfos);
                // Returns to this page's marker before opening the info screen.
                XApplication.Instance.BackToPreviousMarker(MLMaterialDemandsViewModel.StackMark, true, null, true);
                XApplication.Instance.NavigateTo(screen, NavigationType.Back);
            }
        }


    }
}
