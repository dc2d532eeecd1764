/*
 * Result handler for the asynchronous contact update; it ignores the message, the result and any
 * exception.
 */
using MOT.Communication.Datatypes;
using System;
using MOT.Communication;
using MOT.Communication.Datatypes.Task;
using MOT.ViewModel.Task;
using Task = MOT.Communication.Datatypes.Task.MTask;

namespace EvveTra.ViewModel.Task
{
    public class UpdateTaskContactAsyncHandler: IAsyncResultHandler<Object>
    {
        public void AsyncResultHandler(MRpcMessage msg, Object result, Exception exception)
        {

        }
    }
}
