/*
 * Describes one position of a task: a number, text, description, integer state, type name and key,
 * a not-closed reason as code plus text, an execution description, a form instance, a field map
 * and several flags. Most properties go through SetProperty. FormInfo and AddOnPosition are plain
 * auto properties that bypass it. No member checks or links values against each other.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskPosition : BindableBase, IBean
    {
        

        private string _typeName;

        public string TypeName
        {
            get { return _typeName; }
            set { SetProperty(ref _typeName, value); }
        }

        private string _typeExternalKey;

        public string TypeExternalKey
        {
            get { return _typeExternalKey; }
            set { SetProperty(ref _typeExternalKey, value); }
        }        
        /// <summary>
        /// The reason code and reason text are stored independently; setting one does not change or
        /// clear the other.
        /// </summary>
        private string _notClosedReasonCode;
        public string NotClosedReasonCode
        {
            get { return _notClosedReasonCode; }
            set { SetProperty(ref _notClosedReasonCode, value); }
        }

        private string _notClosedReasonText;
        public string NotClosedReasonText
        {
            get { return _notClosedReasonText; }
            set { SetProperty(ref _notClosedReasonText, value); }
        }

        /// <summary>
        /// Plain auto property that does not go through SetProperty, unlike the fields around it.
        /// </summary>
        public MFormIns FormInfo { get; set; }

        /// <summary>
        /// Defaults to false and also bypasses SetProperty.
        /// </summary>
        public bool AddOnPosition { get; set; } = false;

        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskPosition";
        }

        private string _AccountingInfo;
        private bool _AutoMarkable;
        private string _Description;
        /// <summary>
        /// Nullable, so null (no duration) stays distinct from 0.
        /// </summary>
        private int? _Duration;
        private string _ExternalId;
        /// <summary>
        /// Null until assigned. Its values are untyped objects, so readers must cast each entry to
        /// the type they expect.
        /// </summary>
        private Dictionary<string, object> _FieldMap;
        private int _Id;
        /// <summary>
        /// Location here is a plain string, while TaskPosExecution holds its own MLocation. The two
        /// are stored apart and can disagree.
        /// </summary>
        private string _Location;
        private int _PosNr;
        private string _PosText;
        private bool _ReadOnly;
        /// <summary>
        /// State is a raw integer that the setter does not restrict to any set of codes.
        /// </summary>
        private int _State;
        private MTaskPosExecution _TaskPosExecution;
        private bool _UndoPosition;
        
        public string AccountingInfo { get { return _AccountingInfo; } set { SetProperty(ref _AccountingInfo, value); } }
        public bool AutoMarkable { get { return _AutoMarkable; } set { SetProperty(ref _AutoMarkable, value); } }
        public string Description { get { return _Description; } set { SetProperty(ref _Description, value); } }
        public int? Duration { get { return _Duration; } set { SetProperty(ref _Duration, value); } }
        public string ExternalId { get { return _ExternalId; } set { SetProperty(ref _ExternalId, value); } }
        public Dictionary<string, object> FieldMap { get { return _FieldMap; } set { SetProperty(ref _FieldMap, value); } }
        public int Id { get { return _Id; } set { SetProperty(ref _Id, value); } }
        public string Location { get { return _Location; } set { SetProperty(ref _Location, value); } }
        public int PosNr { get { return _PosNr; } set { SetProperty(ref _PosNr, value); } }
        public string PosText { get { return _PosText; } set { SetProperty(ref _PosText, value); } }
        public bool ReadOnly { get { return _ReadOnly; } set { SetProperty(ref _ReadOnly, value); } }
        public int State { get { return _State; } set { SetProperty(ref _State, value); } }
        public MTaskPosExecution TaskPosExecution { get { return _TaskPosExecution; } set { SetProperty(ref _TaskPosExecution, value); } }
        public bool UndoPosition { get { return _UndoPosition; } set { SetProperty(ref _UndoPosition, value); } }
    }
}
