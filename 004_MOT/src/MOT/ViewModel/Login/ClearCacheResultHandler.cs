/*
 * Reacts to the end of an asynchronous RPC call by ignoring its result; only when an exception
 * arrives is it logged and shown to the user as a translated error message.
 */
using System;

using EvviRel.AppBase.Log;
using EvviRel.AppBase;

using MOT.Communication;
using MOT.Communication.Datatypes;

namespace MOT.ViewModel.Login
{
	public class ClearCacheResultHandler : IAsyncResultHandler<object>
	{
		public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception) 
		{
			if (exception != null)
			{
				Logger.error(exception);
				MApplication.Instance.ShowMessage(MApplication.Translate("Error", "Error"), exception.Message, MessageType.Error);
			}
		}
	} //end class ClearCacheResultHandler
} //end namespace MOT.ViewModel.Login
