/*
 * Edits one expense, either one passed in or a new one that starts today, and saves a clone of it
 * through ExpenseManager, creating it when Id is 0 and updating it otherwise. Choosing a type
 * writes its code, name and, where the list entry has additional info, a fixed amount straight
 * into Expense. Photos, files and loaded attachment bodies are added to Expense.Attachments. Save
 * checks the required fields first, then saves in the background, and leaves the page only when
 * the save returned an expense.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Lov;
using MOT.Helpers;

namespace MOT.ViewModel.Expenses
{
    /// <summary>
    /// Page of one expense (EditExpenseView, /resource/ExpenseEdit.html). A new expense (null) or a
    /// copy of a stored one is edited and saved through ExpenseManager (CreateExpense or
    /// UpdateExpense); photos and files are added as attachments. An expense type whose list entry
    /// holds additional info has that fixed amount.
    /// </summary>
    public class EditExpenseViewModel : XViewModel
    {
        private string _selectedExpenseType;

        public MExpense Expense { get; }
        public List<MLOVEntry> ExpenseTypeList { get; }

        /// <summary>
        /// Called after a successful save, before the page is left.
        /// </summary>
        public Action OnExpenseSaved { get; set; }

        public MMenuCommand SaveCommand { get; }

        public EditExpenseViewModel(MExpense expense, List<MLOVEntry> expenseTypeList)
        {
            ExpenseTypeList = expenseTypeList ?? new List<MLOVEntry>();
            // The passed expense is edited in place; only when none is given is a new, editable
            // one with an empty attachment list created.
            Expense = expense ?? new MExpense
            {
                Begin = DateTime.Today,
                Editable = true,
                Attachments = new List<MAttachment>()
            };
            // The attachment code below reads Attachments without null checks, so it is made
            // non-null here.
            if (Expense.Attachments == null)
                Expense.Attachments = new List<MAttachment>();
            // The selection starts from the stored type, which sets nothing else until the user
            // changes it.
            _selectedExpenseType = Expense.ExpType;

            SaveCommand = new MMenuCommand(MApplication.GuiTranslate("Save", "Save"), OnSavePre, OnSaveBackground, OnSavePost);
            // Saving is offered only for an editable expense, and only when the user holds the
            // expense grant.
            SaveCommand.IsVisible = Expense.Editable && MLApplication.MLInstance.UserGrants.CanEXPENSES(true);
        }

        public string SelectedExpenseType
        {
            get => _selectedExpenseType;
            set
            {
                SetProperty(ref _selectedExpenseType, value);
                MLOVEntry entry = SelectedExpenseTypeEntry;
                // Type and name are copied into the expense at once; if the code is not in the
                // list, the name becomes null.
                Expense.ExpType = value;
                Expense.ExpName = entry?.Text;
                // The amount is overwritten only when the type has a fixed amount, so switching to
                // a type without one keeps the amount already entered.
                if (!string.IsNullOrEmpty(entry?.Additionalinfo))
                    Expense.Amount = entry.Additionalinfo;
                OnPropertyChanged(nameof(AdditionalinfoIsPresent));
            }
        }

        private MLOVEntry SelectedExpenseTypeEntry => ExpenseTypeList.FirstOrDefault(x => x.Code == _selectedExpenseType);

        /// <summary>
        /// The chosen type fixes the amount (EditExpenseView locks the amount field).
        /// </summary>
        public bool AdditionalinfoIsPresent => !string.IsNullOrEmpty(SelectedExpenseTypeEntry?.Additionalinfo);

        public void TakePhoto()
        {
            // The names of existing attachments that start with "photo" are passed to
            // CheckFileName, and its result names the new photo.
            var names = Expense.Attachments.Where(a => a.Name != null && a.Name.StartsWith("photo")).Select(a => a.Name).ToList();
            AttachmentHelper.Instance.TakePhoto(AddAttachmentToExpense, name: AttachmentHelper.Instance.CheckFileName(names));
        }

        public void AddAttachment()
        {
            AttachmentHelper.Instance.FromFiles(list => list?.ForEach(AddAttachmentToExpense));
        }

        private void AddAttachmentToExpense(MAttachment attachment)
        {
            if (attachment == null)
                return;
            // A new list holding the old attachments plus the new one replaces Attachments, and
            // AttachmentPresent is set.
            Expense.Attachments = new List<MAttachment>(Expense.Attachments) { attachment };
            Expense.AttachmentPresent = true;
        }

        public void ShowAttachment(int id)
        {
            MAttachment attachment = Expense.Attachments.FirstOrDefault(x => x.Id == id);
            if (attachment != null)
                AttachmentHelper.Instance.ShowAttachment(attachment, null);
        }

        /// <summary>
        /// Loads the body of an attachment (local file or server) so that its picture is shown.
        /// </summary>
        public void GetAttachment(int id)
        {
            MAttachment attachment = Expense.Attachments.FirstOrDefault(x => x.Id == id);
            if (attachment == null)
                return;
            // The expense id is read before the background step runs.
            int expenseId = Expense.Id;
            // The background step blocks on the async fetch through Result, and the post step
            // stores the body only if bytes came back.
            MLApplication.MLInstance.Platform.ExecuteEvent(new MEventHandler(
                (ev, pre) => EventResult.OK(MLApplication.MLInstance.ExpenseManager.getAttachmentAsync(expenseId, id, CancellationToken.None).Result),
                (ev, result) =>
                {
                    if (result?.ResultValue is byte[] body)
                    {
                        attachment.Body = body;
                        // Attachments is replaced by a new list with the same items after the body
                        // is set.
                        Expense.Attachments = new List<MAttachment>(Expense.Attachments);
                    }
                }));
        }

        protected virtual EventResult OnSavePre(MEvent ev)
        {
            // Saving needs a type, a date, an amount that ParseAmount accepts (a non-null result)
            // and a comment that is not blank.
            if (string.IsNullOrEmpty(SelectedExpenseType) || Expense.Begin == null
                || ExpenseViewModel.ParseAmount(Expense.Amount) == null || string.IsNullOrWhiteSpace(Expense.Comment))
            {
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"),
                    MApplication.Translate("ExpenseEdit_Invalid", "Check the type, the amount, the date and the comment of the expense."));
                return EventResult.Canceled();
            }
            return EventResult.OK(null);
        }

        protected virtual EventResult OnSaveBackground(MEvent ev, EventResult pre)
        {
            try
            {
                // A clone is saved, and the clone is also what the post step receives.
                MExpense e = Expense.Clone();
                // An Id of 0 marks an expense that has not been stored yet.
                if (e.Id == 0)
                    MLApplication.MLInstance.ExpenseManager.CreateExpense(e, false);
                else
                    MLApplication.MLInstance.ExpenseManager.UpdateExpense(e, false);
                return EventResult.OK(e);
            }
            catch (Exception ex)
            {
                // A failed save is logged and shown, and the Canceled result keeps the page open.
                Logger.error(ex);
                MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), ex.Message, MessageType.Error);
                return EventResult.Canceled();
            }
        }

        protected virtual void OnSavePost(MEvent ev, EventResult result)
        {
            // Only a result that carries the saved expense lets the page call OnExpenseSaved and
            // navigate back.
            if (result?.ResultValue == null)
                return;
            OnExpenseSaved?.Invoke();
            XApplication.Instance.BackToPreviousScreen();
        }

        public override void AssignMenuCommands(XScreen xcs)
        {
            xcs.AddMenuElement(SaveCommand);
        }
    }
}
