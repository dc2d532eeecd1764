/*
 * Holds one alert with its id, name, message, an extra text, two flags and a list of
 * MMlogisticsAlertAttach entries, the attachment type declared alongside it.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace MOT.Communication.Datatypes
{
    public class MMlogisticsAlert: BindableBase, IBean
    {
        // MMlogisticsAlert attributes
        private string _AddInfo1;
        private string _AlertMessage;
        private string _AlertName;
        private int _Id;
        /// <summary>
        /// Starts as null, not as an empty list, so code that walks the attachments must handle
        /// both null and empty. Replacing the whole list goes through SetProperty, but adding to it
        /// does not.
        /// </summary>
        private List<MMlogisticsAlertAttach> _MlogisticsAlertAttachments;
        /// <summary>
        /// Read and Status are both plain bools that default to false, and nothing here ties one to
        /// the other.
        /// </summary>
        private bool _Read;
        private bool _Status;
 
        public string AddInfo1
        {
            get { return _AddInfo1; }
            set { SetProperty(ref _AddInfo1, value); }
        }
        public string AlertMessage
        {
            get { return _AlertMessage; }
            set { SetProperty(ref _AlertMessage, value); }
        }
        public string AlertName
        {
            get { return _AlertName; }
            set { SetProperty(ref _AlertName, value); }
        }
        public int Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value); }
        }
        public List<MMlogisticsAlertAttach> MlogisticsAlertAttachments
        {
            get { return _MlogisticsAlertAttachments; }
            set { SetProperty(ref _MlogisticsAlertAttachments, value); }
        }
        public bool Read
        {
            get { return _Read; }
            set { SetProperty(ref _Read, value); }
        }
        public bool Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }
    
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.MMlogisticsAlert";
        }
    }
}
