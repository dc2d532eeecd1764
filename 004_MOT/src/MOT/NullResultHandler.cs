/*
 * Logs any exception from an asynchronous call and, unless disabled, shows its message as an
 * error; successful results are ignored.
 */
using EvviRel.AppBase;
using MOT.Communication;
using MOT.Communication.Datatypes;
using System;

namespace MOT
{
    public class NullResultHandler : IAsyncResultHandler<Object>
    {

        public bool ShowMessageError { get; set; } = true;

        public virtual void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
        {
            if (exception != null)
            {
                EvviRel.AppBase.Log.Logger.error(exception);

                // Setting ShowMessageError to false keeps the logging but suppresses the
                // user-facing message.
                if (ShowMessageError)
                    MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
            }
        }
    }
}
