/*
 * Accepts an asynchronous call's result and exception and ignores both, so nothing is logged or
 * shown.
 */
using System;
using EvviRel.AppBase;
using MOT.Communication;
using MOT.Communication.Datatypes;

namespace MOT
{
    public class LogoutHandler : IAsyncResultHandler<Object>
    {
        public void AsyncResultHandler(MRpcMessage msg, object result, Exception exception)
        {
        }
    }
}
