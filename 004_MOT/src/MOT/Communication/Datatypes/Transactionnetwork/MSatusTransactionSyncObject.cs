/*
 * Reduced record of just a StnId and a 64-bit Crc, the same pair found on
 * MSatusTransactionNetworkInfo. MActiveTaskSyncInfo holds a list of these, and both setters go
 * through SetProperty by name.
 */
using EvviRel.AppBase.Model;
using System;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Transactionnetwork
{
    public class MSatusTransactionSyncObject : BindableBase , IBean 
    {
        private Int64 _Crc;
        private Int32 _StnId;


        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.transactionnetwork.MSatusTransactionSyncObject";
        }
    
        public Int64 Crc
        {
            get { return _Crc; }
            set { SetProperty(ref _Crc, value, nameof(Crc)); }
        }

    
        public Int32 StnId
        {
            get { return _StnId; }
            set { SetProperty(ref _StnId, value, nameof(StnId)); }
        }

    }
}
