/*
 * Edits one task material on the LordaTia material info screen and adds two checkboxes, one for
 * reordering and one for printing on return. The constructor sets the reorder box from the used
 * entries. PrePersistLogic copies both boxes back onto the entries of the current material master.
 * PersistChanges checks dummy materials and normalizes their price before the base save runs.
 * OnOkLogic warns when the task is already completed, resets fulfilled SOR reports whose template
 * transition is affected by consumption changes, and then requests return documents for returned
 * materials.
 */
using System;
using System.Globalization;
using System.Linq;
using EvviRel.AppBase;
using MOT;
using MOT.Communication;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel;
using MOT.ViewModel.Task;
using MOT.ViewModel.Task.Materials;
using MOT.ViewModel.Task.Materials.Revisited;
using EvveTra.Communication;
using EvveTra.Communication.Datatypes.Warehousing;
using EvveTra.Helpers;
using LordaTia.Model;
using LordaTia.ViewModel.Task.Materials;

namespace LordaTia.ViewModel.Task
{
    public class LordaTiaTaskMaterialInfoViewModel : MLTaskMaterialInfoViewModel<LordaTiaTaskMaterialInfo>
    {
        /// <summary>
        /// Backing field for CkReordermaterial; it is true at construction when any used entry is
        /// already marked for replenishment.
        /// </summary>
        private bool _ckReorderMaterial;
        /// <summary>
        /// Backing field for CkPrintWhenReturned; the constructor never sets it, so it starts false
        /// and only the view can turn it on.
        /// </summary>
        private bool _ckPrintWhenReturned;

        public bool CkReordermaterial
        {
            get { return _ckReorderMaterial; }
            set
            {
                this.SetProperty(ref _ckReorderMaterial, value);
            }
        }

        public bool CkPrintWhenReturned
        {
            get { return _ckPrintWhenReturned; }
            set
            {
                this.SetProperty(ref _ckPrintWhenReturned, value);
            }
        }


        public LordaTiaTaskMaterialInfoViewModel(MTask task, LordaTiaTaskMaterialInfo editMaterial) : base(task, editMaterial)
        {
            // Any returns false on an empty UsedList, so a material with no used entries starts
            // unchecked; a single entry with Replenishment set is enough to tick the box.
            this.CkReordermaterial = editMaterial.UsedList.Any(u => u.Replenishment);
        }

        /* Occorre fare un override per poter inserire il campo UsedMaterialInfo */

        protected override void PrePersistLogic()
        {
            // Only entries whose MaterialMasterId matches the edited material master get the
            // checkbox values; entries for other materials keep their own Replenishment and
            // PrintWhenReturn flags.
            foreach (var um in TaskMaterialInfo.UsedList)
            {
                if (um.MaterialMasterId == TaskMaterialInfo.MaterialMaster.Id)
                {
                    um.Replenishment = this.CkReordermaterial;
                    um.UsedMaterialInfo.PrintWhenReturn = this.CkPrintWhenReturned;
                }
            }
        }


        /// <summary>
        /// Returns false before base.PersistChanges runs, at the first dummy material with a
        /// positive quantity whose description (Cat1) is blank or whose price (Cat2) is not a
        /// non-negative invariant-culture number. Non-dummy entries, and dummy entries with a
        /// quantity of zero or less, skip both checks.
        /// </summary>
        protected override bool PersistChanges()
        {
            foreach(var um in TaskMaterialInfo.UsedList)
            {
                if (EvveTraMaterialHelper.IsDummyMaterial(um.MaterialKey) && um.Quantity > 0)
                {
                    if (string.IsNullOrWhiteSpace(um.Cat1))
                    {
                        EvviRel.AppBase.Log.Logger.warn("LordaTiaTaskMaterialInfoViewModel.PersistChanges: Cannot save a dummy material without a valid description");

                        /*The following messagebox is fixed for possible MOT externalization*/
                        MLApplication.MLInstance.ShowMessage(MLApplication.Translate("Error", "Error"), MLApplication.Translate("TaskMaterialsAdd_CannotAddDummyWithoutDescription", "Cannot save a dummy material without a valid description"), MessageType.Error);

                        return false;

                    }

                    decimal priceForDummyMaterial;
                    // NumberStyles.Number with the invariant culture accepts a dot as decimal
                    // separator, commas as thousands separators, a sign and surrounding spaces. A
                    // negative value such as "-3" parses but then fails the range check.
                    if (string.IsNullOrWhiteSpace(um.Cat2) ||
                        !decimal.TryParse(um.Cat2, NumberStyles.Number, CultureInfo.InvariantCulture, out priceForDummyMaterial) ||
                        priceForDummyMaterial < 0 ||
                        priceForDummyMaterial > decimal.MaxValue)
                    {
                        EvviRel.AppBase.Log.Logger.warn("LordaTiaTaskMaterialInfoViewModel.PersistChanges: Cannot save a dummy material without a valid price");

                        /*The following messagebox is fixed for possible MOT externalization*/
                        MLApplication.MLInstance.ShowMessage(MLApplication.Translate("Error", "Error"), MLApplication.Translate("TaskMaterialsAdd_CannotAddDummyWithoutValidPrice", "Cannot save a dummy material without a valid price"), MessageType.Error);
                        return false;
                    }
                    else if (decimal.TryParse(um.Cat2, NumberStyles.Number, CultureInfo.InvariantCulture, out priceForDummyMaterial)) {
                        // Rewrites the stored price with two decimals in invariant form, so
                        // "1,234.5" becomes "1234.50" and "3.456" becomes "3.46". This happens
                        // before base.PersistChanges, so the saved entry holds the rewritten text.
                        um.Cat2 = priceForDummyMaterial.ToString("0.00", CultureInfo.InvariantCulture);
                    }
                }
            }
            return base.PersistChanges();
        }

        /// <summary>
        /// Override che permette di gestire la logica di creazione del report durante lo stato di completato. Invalida le segnature.
        /// </summary>
        protected override void OnOkLogic()
        {
            // The report reset and the return-material step run only after base.OnOkLogic returns
            // without throwing.
            base.OnOkLogic();
            // Groups the task's templates by EntityTemplReportTemplId so each stored report can
            // find its own template. SingleOrDefault in the loop then gives null when no template
            // matches and throws when two share an id.
            var templates = Task.Reports.ToLookup(template => template.EntityTemplReportTemplId);
            foreach (var mReport in MLApplication.MLInstance.ReportManager.FindAll(taskId: Task.Id, taskAllocId: Task.TaskAllocId))
            {
                var template = templates[mReport.EntityTemplReportTemplId].SingleOrDefault();

                // The warning is queued inside the loop, so a completed task with three reports
                // queues three identical messages, and one with no reports queues none.
                if (Task.Status == TaskStatus.Completed.ToInt())
                {
                    MLApplication.MLInstance.PostponeExecuteInUI(() =>
                    {
                        string strTitle = MLApplication.Translate("Warning", "Warning");
                        string strMsg = MLApplication.Translate("TaskMaterialsAdd_MaterialsChangeInCompleted", "Beware! You have to reconfirm the SOR before close the task.");
                        MLApplication.MLInstance.ShowMessage(strTitle, strMsg, MessageType.Error);
                    });
                }
                // A report is reset only when all three conditions hold: it is Fullfilled, its
                // template is one of the SAR report types, and the template transition is one of
                // the three accepted pairs. The new status is set on the object first and then
                // stored with the template's source and destination statuses.
                if (mReport.Status == (int)MReport.ReportStatus.Fullfilled && isEvveTraSOR(mReport, template) && isToBeInvalidatedOnConsumptionChanges(mReport, template))
                {
                    mReport.Status = (int)MReport.ReportStatus.NotFullfiled;
                    MLApplication.MLInstance.ReportManager.Store(mReport, (int)MReport.ReportStatus.NotFullfiled, template.SourceStatus, template.DestinationStatus);
                }
            }
            // Runs after the report loop on every OK, whatever the task status.
            LogicToManageReturnMaterial();
        }

        /// <summary>
        /// Does nothing unless the edited material passes IsWcReturnedMaterial. Otherwise it shows
        /// the warning directly, not through PostponeExecuteInUI, and sends one return-document
        /// request for each used entry whose PrintWhenReturn flag is set, carrying the task id and
        /// that entry's material master id.
        /// </summary>
        private void LogicToManageReturnMaterial()
        {
            if (TaskMaterialInfo == null)
                return;
            if (!TaskMaterialInfo.IsWcReturnedMaterial)
                return;

            MLApplication.MLInstance.ShowMessage(MLApplication.Translate("Warning", "Warning"), MLApplication.Translate("WC_AlertReturningMaterial", "Be advised! You are adding 1 or more materials that need to be returned. Please at the end, check the specific feature."), MessageType.Error);

            foreach (var returnMaterialRequest in TaskMaterialInfo.UsedList.Where(um => um.UsedMaterialInfo.PrintWhenReturn).Select(um => new MWCReturnMaterialRequest() { Action = 20, ReturningId = -1, TaskId = Task.Id, MaterialId = um.MaterialMasterId }))
            {
                MonoServiceEvveTra.EvveTraInstance.GetReturnedMaterialDocument<LordaTiaGetReturnedMaterialDocumentAsyncHandler>(new LordaTiaGetReturnedMaterialDocumentAsyncHandler(null), returnMaterialRequest);
            }
        }

        /// <summary>
        /// True for exactly three template transitions: InWork to InWork, InWork to Completed and
        /// Completed to Closed. Any other pair leaves a fulfilled report as it is.
        /// </summary>
        private bool isToBeInvalidatedOnConsumptionChanges(MTaskReport mReport, MReportTemplate template)
        {
            return (template.SourceStatus == TaskStatus.InWork.ToInt() && template.DestinationStatus == TaskStatus.InWork.ToInt() ||
                template.SourceStatus == TaskStatus.InWork.ToInt() && template.DestinationStatus == TaskStatus.Completed.ToInt() ||
                template.SourceStatus == TaskStatus.Completed.ToInt() && template.DestinationStatus == TaskStatus.Closed.ToInt());
        }

        /// <summary>
        /// True when the template's ReportType is SARDE, SARCH, SARNL, SARBE or SARFR; these are
        /// the reports OnOkLogic treats as SORs.
        /// </summary>
        private bool isEvveTraSOR(MTaskReport mReport, MReportTemplate template)
        {
            return (template.ReportType == (int)ReportType.SARDE ||
                    template.ReportType == (int)ReportType.SARCH ||
                    template.ReportType == (int)ReportType.SARNL ||
                    template.ReportType == (int)ReportType.SARBE ||
                    template.ReportType == (int)ReportType.SARFR);
        }
    }
}
