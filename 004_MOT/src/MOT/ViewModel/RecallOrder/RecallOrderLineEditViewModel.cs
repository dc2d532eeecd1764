/*
 * Edits the positions of one recall order line on a working copy and writes them back to the
 * original only on confirm. The constructor numbers the original positions, clones the line and,
 * if the line has none, starts a pending new position with TmpId -1. Edited positions are later
 * paired with their originals by TmpId. Property changes on positions rerun the caller's line
 * validation callback and recompute which of the Add, Confirm and Abort menu commands show.
 * Confirm validates quantities and backflow barcodes, gives the pending position a real TmpId,
 * hands the edited list to the original line and saves the whole recall order through storage.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Warehousing.Recallorder;
using MOT.Managers;
using MOT.Storage;
using MOT.Storage.OM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.RecallOrder
{
    public class RecallOrderLineEditViewModel : XViewModel, IViewModelValidator
    {
        /// <summary>
        /// Working copy bound to the screen; all edits land here until confirm.
        /// </summary>
        public RecallOrderLine RecallOrderLine  { get; private set; }

        /// <summary>
        /// The line passed in by the caller; its Positions receive the edited list only in
        /// OnConfirmLinePositionPre.
        /// </summary>
        public RecallOrderLine OrigRecallOrderLine { get; private set; }

        private MOT.Storage.OM.RecallOrder ro;

        private Action<RecallOrderLine> lineValidationCallback;

        /// <summary>
        /// Position added but not yet confirmed, or null. Its TmpId stays -1 until confirm, and
        /// Abort, DeleteById and the deactivation warning all key off it.
        /// </summary>
        private MRecallOrderLineElementResult newposition;

        /// <summary>
        /// Makes Validate(trigger) run when the screen is being left.
        /// </summary>
        public ValidationTriggerType ValidationTrigger => ValidationTriggerType.Deactivating;

        public List<MLOVEntry> SplitValues
        {
            get            {
                // Split value choices from the INVENTORY / SPLIT_VALUE list of values, fetched
                // anew on every get.
                return MLApplication.MLInstance.LOVManager.GetLov("INVENTORY", "SPLIT_VALUE", new LovParameters(false, null, null, int.MaxValue, true, null, false, true, true, false, null));
            }
        }

        protected MMenuCommand MiAddPosition = new MMenuCommand(MApplication.GuiTranslate("RecallOrderLine.AddPosition", "Add"));

        protected MMenuCommand MiConfirmPosition = new MMenuCommand(MApplication.GuiTranslate("RecallOrderLine.ConfirmPosition", "Confirm"));

        protected MMenuCommand MiAbortPosition = new MMenuCommand(MApplication.GuiTranslate("RecallOrderLine.AbortPosition", "Abort"));

        public RecallOrderLineEditViewModel(MOT.Storage.OM.RecallOrder ro, RecallOrderLine roLine, Action<RecallOrderLine> lineValidationCallback)
        {
            this.ro = ro;
            this.OrigRecallOrderLine = roLine;
            this.lineValidationCallback = lineValidationCallback;

            MiAddPosition.Set(OnAddLinePositionPre);
            MiConfirmPosition.Set(OnConfirmLinePositionPre);
            // Confirm and Abort start hidden; CheckMenuVisibilities at the end of the constructor
            // sets their real state.
            MiConfirmPosition.Visible = false;
            MiAbortPosition.Set(OnAbortLinePositionPre);
            MiAbortPosition.Visible = false;

            // Numbering the originals 1..n before cloning lets Validate and CheckMenuVisibilities
            // pair each edited position with its original by TmpId; for example, three positions
            // get 1, 2 and 3.
            int lastSaved = 1;
            foreach (MRecallOrderLineElementResult pos in this.OrigRecallOrderLine.Positions)
                pos.TmpId = lastSaved++;

            this.RecallOrderLine = this.OrigRecallOrderLine.Clone();
            // Points each cloned position back at the line being edited instead of the original.
            foreach (MRecallOrderLineElementResult pos in this.RecallOrderLine.Positions)
                pos.RecallOrderLine = this.RecallOrderLine;

            // A line without positions opens straight into a new, pending position.
            if (this.OrigRecallOrderLine.Positions.Count == 0)
                this.AddLinePosition();

            foreach (MRecallOrderLineElementResult pos in this.RecallOrderLine.Positions)
            {
                // Removing before adding keeps the handler from being attached twice, for example
                // to the pending position already subscribed in AddLinePosition.
                pos.PropertyChanged -= this.OnNewPositionPropertyChanged;
                pos.PropertyChanged += this.OnNewPositionPropertyChanged;
            }
            this.CheckMenuVisibilities();

        }

        private EventResult OnAbortLinePositionPre(MEvent ev)
        {
            // The pending position stays only in the working copy, which is left behind; nothing
            // is written to the original line or to storage.
            this.newposition = null;
            XApplication.Instance.BackToPreviousScreen();
            return EventResult.Canceled();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (this.newposition != null)
                this.newposition.PropertyChanged -= this.OnNewPositionPropertyChanged;
        }

        protected void AddLinePosition()
        {
            // TmpId -1 marks the position as unconfirmed; Validate and CheckMenuVisibilities treat
            // any TmpId <= 0 as new.
            this.newposition = new MRecallOrderLineElementResult() {
                MaterialId = this.RecallOrderLine.MaterialMasterId,
                MaterialKey = this.RecallOrderLine.MaterialMaster.MaterialKey,
                TmpId = -1 
            };
            // With backflow tracing the position is prefilled with the next bobbin barcode. The
            // manager's IncrementBarcode is called later, on confirm, and only when the quantity
            // is above zero.
            if (RecallOrderLine.MaterialMaster.Value.BackflowTracing)
                this.newposition.BackFlowTrackingBarCode = UserBobbinBarcodeManager.Instance.GetNextBarCode();

            this.newposition.PropertyChanged -= this.OnNewPositionPropertyChanged;
            this.newposition.PropertyChanged += this.OnNewPositionPropertyChanged;
            this.RecallOrderLine.Positions.Add(this.newposition);
        }

        private void OnNewPositionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is MRecallOrderLineElementResult))
                return;
            // Changes to Valid are ignored, so only data edits rerun the line callback and the
            // menu check.
            if (e.PropertyName == "Valid")
                return;
            this.lineValidationCallback(this.RecallOrderLine);
            this.CheckMenuVisibilities();
        }

        private EventResult OnAddLinePositionPre(MEvent ev)
        {
            this.AddLinePosition();
            if (this.lineValidationCallback != null)
                this.lineValidationCallback(this.RecallOrderLine);
            this.CheckMenuVisibilities();
            return null;
        }

        private bool ValidateBarcode(string value)
        {
            return UserBobbinBarcodeManager.Instance.ValidateBarCodeAndShowMessage(value);
        }


        /// <summary>
        /// Stops at the first failing position. A new position (no original with the same TmpId, or
        /// TmpId &lt;= 0) needs a quantity and, under backflow tracing, a barcode that
        /// ValidateBarcode accepts. An existing position that differs from its original only
        /// rechecks a barcode that changed. Positions equal to their original pass without checks.
        /// </summary>
        protected virtual bool Validate()
        {
            foreach (MRecallOrderLineElementResult pos in this.RecallOrderLine.Positions)
            {
                MRecallOrderLineElementResult origpos = this.OrigRecallOrderLine.Positions.FirstOrDefault(x => x.TmpId == pos.TmpId);
                if (origpos == null || pos.TmpId <= 0)
                {
                    if (!pos.Quantity.HasValue)
                    {
                        return false;
                    }
                    if (RecallOrderLine.MaterialMaster.Value.BackflowTracing)
                    {
                        if (!ValidateBarcode(pos.BackFlowTrackingBarCode))
                        {
                            return false;
                        }
                    }

                }
                else
                {
                    if (!pos.Equals(origpos))
                    {
                        if (RecallOrderLine.MaterialMaster.Value.BackflowTracing)
                        {
                            if (pos.BackFlowTrackingBarCode != origpos.BackFlowTrackingBarCode)
                            {
                                if (!ValidateBarcode(pos.BackFlowTrackingBarCode))
                                {
                                    return false;
                                }
                            }
                        }

                    }
                }
            }
            return true;
        }

        private EventResult OnConfirmLinePositionPre(MEvent ev)
        {
            // On a failed check the screen stays open and the pending position is unchanged.
            if (!this.Validate())
            {
                return null;
            }
            if (this.newposition != null)
            {
                int? pCs = this.newposition.Quantity;
                // A null quantity compares false here, so only a positive count advances the
                // barcode.
                if (pCs > 0)
                {
                    UserBobbinBarcodeManager.Instance.IncrementBarcode();
                }
                // Gives the pending position the next TmpId, at least 1. For example, TmpIds 1, 2
                // and -1 give 3, while a lone pending position (-1) gives max(1, 0) = 1.
                this.newposition.TmpId = Math.Max(1, this.RecallOrderLine.Positions.Max(x => x.TmpId) + 1);
                this.newposition = null;
            }
            // Hands the edited position list to the original line, then saves the whole recall
            // order and raises TotalReturnedQuantity so bound totals refresh.
            this.OrigRecallOrderLine.Positions = this.RecallOrderLine.Positions;
            RecallOrdersStorage.Instance.Update(this.ro);
            this.OrigRecallOrderLine.OnPropertyChanged("TotalReturnedQuantity");
            this.lineValidationCallback(this.OrigRecallOrderLine);
            this.CheckMenuVisibilities();

            XApplication.Instance.BackToPreviousScreen();
            return null;
        }

        /// <summary>
        /// canAddPosition is true when a pending position (TmpId &lt;= 0) exists, and that hides
        /// Add. confirmPosition is true when any position is new, differs from its original, or an
        /// original is missing from the working copy. Confirm is enabled only when there is
        /// something to confirm and every position reports Valid. Abort shows only while a position
        /// is pending.
        /// </summary>
        protected void CheckMenuVisibilities()
        {
            bool canAddPosition = false;
            bool posValid = true;
            bool confirmPosition = false;

            foreach (MRecallOrderLineElementResult pos in this.RecallOrderLine.Positions)
            {
                MRecallOrderLineElementResult origpos = this.OrigRecallOrderLine.Positions.FirstOrDefault(x => x.TmpId == pos.TmpId);
                canAddPosition |= pos.TmpId <= 0;
                posValid &= pos.Valid;
                confirmPosition |= origpos == null || pos.TmpId <= 0 || !pos.Equals(origpos);
            }

            // Catches deletions made through DeleteById, which leave an original without a match.
            foreach (MRecallOrderLineElementResult origpos in this.OrigRecallOrderLine.Positions)
            {
                MRecallOrderLineElementResult pos = this.RecallOrderLine.Positions.FirstOrDefault(x => x.TmpId == origpos.TmpId);
                if (pos == null)
                    confirmPosition = true;
            }

            this.MiAddPosition.Visible = !canAddPosition;
            this.MiConfirmPosition.Visible = confirmPosition;
            this.MiConfirmPosition.IsEnabled = (canAddPosition || confirmPosition) && posValid;
            this.MiAbortPosition.IsVisible = this.newposition != null;
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            // Without ComplexEditNeeded no further positions can be added from the menu.
            if (this.OrigRecallOrderLine.ComplexEditNeeded)
                xcs.AddMenuElement(this.MiAddPosition);
            xcs.AddMenuElement(this.MiConfirmPosition);
            xcs.AddMenuElement(this.MiAbortPosition);
        }

        public void DeleteById(int id)
        {
            // Removes only from the working copy; the original line changes only on confirm.
            this.RecallOrderLine.Positions.RemoveAll(x => x.TmpId == id);
            // Deleting the pending position (TmpId -1) clears it, so Abort hides and leaving the
            // screen no longer shows the warning.
            if (this.newposition != null && this.newposition.TmpId == id)
                this.newposition = null;
            this.CheckMenuVisibilities();
        }

        public ValidationResult Validate(ValidationTriggerType trigger)
        {
            // Leaving while a position is pending shows a warning message instead of passing as
            // valid.
            if (this.newposition != null)
            {
                return new ValidationResult
                {
                    FeedbackType = MessageType.Warn,
                    ValidationAction = ValidationActionType.ShowMessage,
                    FeedbackTitle = MApplication.Translate("Error", "Error"),
                    FeedbackMessage = MApplication.Translate("RecallOrderLine.PositionNotSavedWarn", "Current position is not confirmed!")
                };
            }
            return new ValidationResult
            {
                ValidationAction = ValidationActionType.Valid,
            };
        }
    }
}
