/*
 * Base for card payments. The public Pay stores the task, amount and receipt callback, then hands
 * off to the subclass's Pay, which reports back through HandleError, StoreReceipt and
 * StoreReceiptText. Receipts are sent to the server through MonoService, and
 * CcvPaymentResultHandler reports failures of that storage. A "PrintLastTicket" result and a
 * reprint both schedule a delayed retry through PostponeExecuteBack after a ten-second sleep.
 */
using System;
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using MOT.Communication;
using MOT.Managers;
using MOT.Model.Network;
using EvviRel.AppBase.Utils;

namespace MOT.Model.CardPayment
{
    public abstract class CcvPayment
    {
        /// <summary>
        /// Set by the public Pay; if it is null, StoreReceiptText discards the receipt text.
        /// </summary>
        private AsyncReceiptHandler _receiptHandler;

        private int _taskId;
        
        private decimal _amount;

        protected string receipt = null;

        /// <summary>
        /// to be implemented in subclasses
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="taskId"></param>
        protected abstract void Pay(decimal amount, int taskId);

        protected abstract void PrintLastTicket();

        /// <summary>
        /// Must run before the protected helpers, because they read the fields stored here.
        /// </summary>
        public void Pay(int taskId, decimal amount, AsyncReceiptHandler receiptHandler)
        {
            _receiptHandler = receiptHandler;
            _taskId = taskId;
            _amount = amount;
            Pay(amount, taskId);
        }

        protected void HandleError(string overallResult, string resultXml)
        {
            // This result is treated as a reprint request, not an error: after a 10000 ms sleep
            // the subclass's PrintLastTicket runs, and nothing is logged or shown.
            if ("PrintLastTicket".Equals(overallResult))
            {
                MApplication.Instance.PostponeExecuteBack(() =>
                {
                    System.Threading.Thread.Sleep(10000);
                    PrintLastTicket();
                }, true);
                return;
            }

            Logger.error("Credit Card Payment failed: " + overallResult);
            Logger.error(resultXml);

            MLApplication.MLInstance.ShowMessage(MApplication.Translate("CcvPayment.Error", "Error"),
                MApplication.Translate("CcvPayment.Problem", "There was a problem with the payment: ") + overallResult);
        }

        protected void StoreReceipt(bool reprint , string receipt)
        {
            // A reprint or a negative task ID sends null instead of the task ID; for example, task
            // 42 sends 42 on the first store and null on a reprint.
            MonoService.Instance.StoreCardPayment(
                new CcvPaymentResultHandler(),
                !reprint && _taskId >= 0 ? _taskId : null, receipt);

            if (reprint)
            {
                MApplication.Instance.PostponeExecuteBack(() =>
                {
                    System.Threading.Thread.Sleep(10000);
                    // Inside this branch reprint is always true, so after ten seconds the payment
                    // is repeated with the stored amount and task ID -1; the stored fields are not
                    // changed.
                    Pay(_amount, reprint ? -1 : _taskId);
                }, true);
            }
        }

        protected void StoreReceiptText(string receipt)
        {
            if (_receiptHandler != null)
            {
                _receiptHandler(receipt);
            }


        }
    }

    /// <summary>
    /// Reports only failures to store the receipt on the server; a successful result is ignored.
    /// </summary>
    public class CcvPaymentResultHandler : IAsyncResultHandler<Object>
    {
        public void AsyncResultHandler(Communication.Datatypes.MRpcMessage msg,
            object result, Exception exception)
        {
            if (exception != null)
            {
                Logger.error("Credit Card Payment storage on MLog server failed: " + exception);

                MLApplication.MLInstance.ShowMessage(MApplication.Translate("CcvPayment.Error", "Error"),
                    MApplication.Translate("CcvPayment.ProblemStoring", "There was a problem with storing the payment receipt: " + exception.Message));
            }
        }
    }
}
