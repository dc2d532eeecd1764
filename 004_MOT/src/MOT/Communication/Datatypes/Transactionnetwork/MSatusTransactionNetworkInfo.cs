/*
 * Holds a StnId and a TaskId with a source and a destination status, a sequence number, a 64-bit
 * Crc and AutoStart and Mandatory flags. MActiveTaskInfo uses instances of this type as dictionary
 * keys, and every setter forwards to SetProperty with its own name.
 */
using EvviRel.AppBase.Model;
using System;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Transactionnetwork
{
    public class MSatusTransactionNetworkInfo : BindableBase , IBean 
    {
        private Boolean _AutoStart;
        /// <summary>
        /// Crc is Int64 here and also on MSatusTransactionSyncObject, so both types carry a value
        /// of the same width alongside the same StnId.
        /// </summary>
        private Int64 _Crc;
        /// <summary>
        /// Source and destination status are plain Int32 values; nothing here checks that they
        /// differ or lie in any range.
        /// </summary>
        private Int32 _DestinationStatus;
        private Boolean _Mandatory;
        /// <summary>
        /// Sequence is stored as given; this type applies no ordering among entries.
        /// </summary>
        private Int32 _Sequence;
        private Int32 _SourceStatus;
        private Int32 _StnId;
        private Int32 _TaskId;


        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.transactionnetwork.MSatusTransactionNetworkInfo";
        }
    
        public Boolean AutoStart
        {
            get { return _AutoStart; }
            set { SetProperty(ref _AutoStart, value, nameof(AutoStart)); }
        }

    
        public Int64 Crc
        {
            get { return _Crc; }
            set { SetProperty(ref _Crc, value, nameof(Crc)); }
        }

    
        public Int32 DestinationStatus
        {
            get { return _DestinationStatus; }
            set { SetProperty(ref _DestinationStatus, value, nameof(DestinationStatus)); }
        }

    
        public Boolean Mandatory
        {
            get { return _Mandatory; }
            set { SetProperty(ref _Mandatory, value, nameof(Mandatory)); }
        }

    
        public Int32 Sequence
        {
            get { return _Sequence; }
            set { SetProperty(ref _Sequence, value, nameof(Sequence)); }
        }

    
        public Int32 SourceStatus
        {
            get { return _SourceStatus; }
            set { SetProperty(ref _SourceStatus, value, nameof(SourceStatus)); }
        }

    
        public Int32 StnId
        {
            get { return _StnId; }
            set { SetProperty(ref _StnId, value, nameof(StnId)); }
        }

    
        public Int32 TaskId
        {
            get { return _TaskId; }
            set { SetProperty(ref _TaskId, value, nameof(TaskId)); }
        }

    }
}
