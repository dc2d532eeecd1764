using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
    /// <summary>
    /// Confirms to the server that the device with Guid has stored its new long session token.
    /// </summary>
    public class MConfirmLongSessionRequest : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MConfirmLongSessionRequest";
        }

        private int _Guid;

        public int Guid
        {
            get => _Guid;
            set => SetProperty(ref _Guid, value);
        }
    }
}
