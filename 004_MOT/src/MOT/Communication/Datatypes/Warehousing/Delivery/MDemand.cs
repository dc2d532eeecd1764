/*
 * Holds a demand with an id, source and destination ids and names, a reference, type strings, task
 * info and a list of demand lines. The copy constructor takes any IMaterialDemand and wraps each
 * of its lines in a new MDemandLine, and the setters forward to SetProperty by name.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing.Delivery
{
    public class MDemand : BindableBase , IBean , IMaterialDemand
    {
        /// <summary>
        /// Typed as a list of the IMaterialDemandLine interface, so lines of any implementation can
        /// be stored, though the copy constructor only adds MDemandLine instances.
        /// </summary>
        private List<IMaterialDemandLine> _DemandLines ;
        private Int32 _DestinationId;
        private String _DestinationName;
        private Int32 _Id;
        private String _Reference;
        private Int32 _SourceId;
        private String _SourceName;
        private IDeliveryLineTaskInfo _TaskInfo;
        private String _Type;
        private String _TypeCode;

        public MDemand()
        {
        }

        /// <summary>
        /// Copies only Id and the demand lines; source, destination, reference, type and task info
        /// keep their defaults. A null argument leaves everything at defaults. A null DemandLines
        /// on the source leaves DemandLines null rather than empty, while an empty source list
        /// yields an empty list.
        /// </summary>
        public MDemand(IMaterialDemand d)
        {
            if (d == null) {
                return;
            }
            Id = d.Id;
            if (d.DemandLines != null) {
                // The new list is assigned through the property before it is filled, so the Add
                // calls go into the list now held by this object.
                DemandLines = new List<IMaterialDemandLine>();
                foreach (var v in d.DemandLines) {
                    DemandLines.Add(new MDemandLine(v));
                }
            }
        }

        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.delivery.MDemand";
        }
    
        public List<IMaterialDemandLine> DemandLines
        {
            get { return _DemandLines; }
            set { SetProperty(ref _DemandLines, value, nameof(DemandLines)); }
        }

    
        public Int32 DestinationId
        {
            get { return _DestinationId; }
            set { SetProperty(ref _DestinationId, value, nameof(DestinationId)); }
        }

    
        public String DestinationName
        {
            get { return _DestinationName; }
            set { SetProperty(ref _DestinationName, value, nameof(DestinationName)); }
        }

    
        public Int32 Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value, nameof(Id)); }
        }

    
        public String Reference
        {
            get { return _Reference; }
            set { SetProperty(ref _Reference, value, nameof(Reference)); }
        }

    
        public Int32 SourceId
        {
            get { return _SourceId; }
            set { SetProperty(ref _SourceId, value, nameof(SourceId)); }
        }

    
        public String SourceName
        {
            get { return _SourceName; }
            set { SetProperty(ref _SourceName, value, nameof(SourceName)); }
        }

    
        public IDeliveryLineTaskInfo TaskInfo
        {
            get { return _TaskInfo; }
            set { SetProperty(ref _TaskInfo, value, nameof(TaskInfo)); }
        }

    
        public String Type
        {
            get { return _Type; }
            set { SetProperty(ref _Type, value, nameof(Type)); }
        }

    
        public String TypeCode
        {
            get { return _TypeCode; }
            set { SetProperty(ref _TypeCode, value, nameof(TypeCode)); }
        }

    
    }
}
