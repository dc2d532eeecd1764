using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;
using System.Xml.Serialization;

namespace EvveTra.Communication.Datatypes.Task.OfferP2C
{
    [XmlInclude(typeof(BindableBase))]
    public class MP2CRejectOfferRequest : BindableBase, IBean
    {
        private String _ActivityText;
        /// <summary>
        /// Any text that should appear in the activity log
        ///</summary>
        [XmlElement(ElementName = "ActivityText")]
        public String ActivityText
        {
            get { return _ActivityText; }
            set { SetProperty(ref _ActivityText, value); }
        }
        /// <summary>
        /// Nullable, so an absent element means the service sets the activity timestamp itself.
        /// </summary>
        private Nullable<DateTime> _MotTimestamp;
        /// <summary>
        /// If set, use this timestamp as timestamp for the activity.
        /// Otherwise, let the STC Webservice create the timestamp.
        ///</summary>
        [XmlElement(ElementName = "MotTimestamp")]
        public Nullable<DateTime> MotTimestamp
        {
            get { return _MotTimestamp; }
            set { SetProperty(ref _MotTimestamp, value); }
        }
        private Int32 _TaskId;
        /// <summary>
        /// The task-id
        ///</summary>
        [XmlElement(ElementName = "TaskId")]
        public Int32 TaskId
        {
            get { return _TaskId; }
            set { SetProperty(ref _TaskId, value); }
        }
        #region abstract Java Entity - Class Name
        /// <summary>
        /// Must match the back-end entity name exactly, including the "offerP2C" package segment.
        /// </summary>
        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.peltaren.monomot.comm.datatypes.task.offerP2C.MP2CRejectOfferRequest";
        }
        #endregion
    }
}
