/*
 * The result callback for the push-endpoint update that SendEndpointToServer sends. It ignores the
 * result and, when the call fails, shows the exception's message in an error dialog.
 */
using System;
using MOT.Communication;
using MOT.Communication.Datatypes;

namespace MOT
{
	public abstract partial class MLApplication
	{
		public class UpdateEndpointResultHandler : IAsyncResultHandler<object>
		{
            public UpdateEndpointResultHandler()
            {
            }

            public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
			{
				if (exception != null)
				{
                    EvviRel.AppBase.MApplication.Instance.ShowMessage("Error", exception.Message, EvviRel.AppBase.MessageType.Error);
                }
			}
		}
	}
}
