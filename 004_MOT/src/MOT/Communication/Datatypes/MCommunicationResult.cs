using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// The server's answer to an RPC message: Status 0 is success, -1 failure (ServerCode then tells
    /// why and Value holds the message), -3 cancelled; on success Value holds the command's result.
    /// </summary>
    public class MCommunicationResult : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MCommunicationResult";
        }

        private int _Status;

        public int Status
        {
            get => _Status;
            set => SetProperty(ref _Status, value);
        }

        private int _ServerCode;

        public int ServerCode
        {
            get => _ServerCode;
            set => SetProperty(ref _ServerCode, value);
        }

        private object _Value;

        public object Value
        {
            get => _Value;
            set => SetProperty(ref _Value, value);
        }
    }
}
