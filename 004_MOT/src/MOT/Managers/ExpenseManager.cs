/*
 * Connects expense screens with the local ExpenseStorage and the remote MonoService, and takes
 * part in synchronization under the EXPENSES key. Create and update first send the expense to the
 * server, then write the expense the server returns into storage. Attachments with a negative Id
 * have not yet reached the server. Deleted attachments lose their local file and are removed
 * remotely only when they have a positive Id. Attachment bodies are read from the file system when
 * present, and otherwise fetched remotely and saved there. Sync results are applied to storage
 * through a platform event, not directly in Accept.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;
using MOT.Helpers;
using MOT.Storage;
using MOT.Synchronization;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Log = EvviRel.AppBase.Log;

namespace MOT.Managers
{
    public class ExpenseManager : ISynchronizationHandler
    {
        public ExpenseStorage ExpenseStorage { get; private set; }

        public ExpenseManager()
        {
            ExpenseStorage = new ExpenseStorage();
        }

        public void Initialize()
        {
            ExpenseStorage.Initialize();
        }

        public string GetDisplayLabel()
        {
            return MApplication.Translate("Synchronization.Info.Expenses", "Expenses");
        }

        public string GetKey()
        {
            return "EXPENSES";
        }

        public int Frequency()
        {
            return 3;
        }

        /// <summary>
        /// Throws when storage has no attachment with these ids. The file read and the remote fetch
        /// run on a pool thread through Task.Run. A null or empty local body triggers the remote
        /// call with the token, a save to disk, and a return of a.Body as left by those calls.
        /// </summary>
        public async Task<byte[]> getAttachmentAsync(int expenseId, int attachmentId, CancellationToken cancToken)
        {
            MAttachment a = await ExpenseStorage.getAttachmentAsync(expenseId, attachmentId);
            if (a == null)
                throw new Exception("Attachment not found " + attachmentId);

            return await Task.Run(() =>
            {
                byte[] body = AttachmentHelper.Instance.LoadAttachmentBodyFromFileSystem(a);
                if (body != null && body.Length > 0)
                    return body;

                AttachmentHelper.Instance.RemoteAttachmentCall(a, cancToken);
                AttachmentHelper.Instance.SaveAttachmentOnFileSystem(a);
                return a.Body;
            });
        }

        public virtual IEnumerable<MExpenseObject> GetExpenses(DateTime? start, DateTime? end, bool discarded)
        {
            return ExpenseStorage.GetExpenses(start, end, discarded);
        }

        public void ResetSyncFlag(MExpenseObject e)
        {
            ExpenseStorage.ResetSyncFlag(e);
        }

        public int GetModifiedExpensesCount()
        {
            return ExpenseStorage.GetModifiedExpensesCount();
        }

        public void DeleteExpense(int id)
        {
            ExpenseStorage.DeleteExpense(id);
        }

        /// <summary>
        /// Attachments may be null here. Each one with a negative Id is handed to
        /// ExecStoreTempAttachAsync with its body. Every attachment then has Body and ThumbBody
        /// cleared before the expense is sent. The server's returned expense replaces e, is stored
        /// with the given modified flag, and is returned.
        /// </summary>
        public MExpense CreateExpense(MExpense e, bool modified)
        {
            if (e.Attachments != null)
            {
                foreach (MAttachment a in e.Attachments)
                {
                    if (a.Id < 0)
                    {
                        AttachmentHelper.Instance.ExecStoreTempAttachAsync(a, a.Body);
                    }
                    a.Body = null;
                    a.ThumbBody = null;
                }
            }

            e = MonoService.Instance.CreateExpense(e);
            ExpenseStorage.CreateExpense(e, modified, 0);
            return e;
        }

        /// <summary>
        /// Unlike CreateExpense, Attachments must not be null here or the loop throws.
        /// </summary>
        public MExpense UpdateExpense(MExpense e, bool modified)
        {

            foreach (MAttachment a in e.Attachments)
            {
                if (a.Deleted)
                {
                    AttachmentHelper.Instance.RemoveAttachmentFileFromFileSystem(a);
                    if (a.Id > 0)
                        MonoService.Instance.RemoveExpenseAttachment(new ErrorHandler(), e.Id, a.Id, a.CLIENTQUERYSTREAMHID);
                }
                else
                {
                    if (a.Id < 0)
                    {
                        AttachmentHelper.Instance.SaveTmpAttachmentOnServer(new TmpAttachmentUploadHendler(), a);
                    }
                }
            }
            // Deleted attachments are dropped from the list before the expense is sent, so the
            // server receives only the remaining ones.
            e.Attachments.RemoveAll(x => x.Deleted);

            // A clone is sent. The object the server returns is what gets stored and returned.
            e = MonoService.Instance.UpdateExpense(e.Clone());
            ExpenseStorage.UpdateExpense(e, modified, 0);

            return e;
        }

        public MSyncRequest CreateSyncRequest()
        {
            var req = new MExpenseSyncRequest()
            {
                Key = GetKey(),
            };

            // The window runs from six months before the start of the current month to one month
            // after now. On the 15th of March it runs from 1 September of the previous year to 15
            // April.
            var startMonthDate = DateTimeUtils.ToBeginOfMonth(DateTime.Now);
            var interval = new MTimeInterval()
            {
                StartTime = startMonthDate.AddMonths(-6),
                EndTime = DateTime.Now.AddMonths(1)
            };

            req.Begin = interval.StartTime;
            req.End = interval.EndTime;

            req.SyncList = GetSyncRequestObjects();

            return req;
        }

        public MSyncRequest Accept(MSyncResult value)
        {
            // The result is passed to the platform's event mechanism, which calls
            // OnSynchronizeExpenses with it as ev.Additional. Accept always returns null.
            MApplication.Instance.Platform.ExecuteEvent(new MEventHandler(OnSynchronizeExpenses), value);
            return null;
        }

        private EventResult OnSynchronizeExpenses(MEvent ev)
        {
            ExpenseStorage.Synchronize(ev.Additional as MSyncResult);
            return EventResult.Canceled();
        }

        private List<MSyncRequestObject> GetSyncRequestObjects()
        {
            return ExpenseStorage.GetSyncExpenses();
        }

        /// <summary>
        /// Ignores the result. When an exception is reported, it logs the message and shows it to
        /// the user as an error.
        /// </summary>
        public class ErrorHandler : IAsyncResultHandler<object>
        {
            public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
            {
                if (exception != null)
                {
                    Log.Logger.error(exception.Message);
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
                }
            }
        }
    }
}
