/*
 * Holds one task's data as bindable properties and derives from them the views the rest of the
 * program reads: grouping role, father and children, location-filtered positions, ordered
 * contacts, forms and attachment owners. SchedGroupingRole decides whether a task is a father, a
 * child or a simple task. A child finds its father lazily through the application's task model by
 * FatherId, keeps only a weak reference to it, and takes its actual location from that father.
 * Position views filter Positions against a location name, using each position's TaskPosExecution
 * or, for positions without one, the task's ExecutionLocation, and a father merges its children's
 * results. Several getters cache their result in private fields (visible positions under a lock,
 * ordered contacts, attachment owners, forms), so callers may get back the same list instance on
 * later reads.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using System.Data;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Bl.SubStateFSM;
using MOT.Communication.Datatypes.Decision;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Lov;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Project;
using MOT.Communication.Datatypes.Report;
using MOT.Communication.Datatypes.Task.Substate;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Model;
using MOT.Model.Network;
using MOT.Utils;
using MOT.Sql.task;
using Newtonsoft.Json;
using MOT.Sql.task.sync;
using MOT.Sql.task.sync.incident;
using MOT.ViewModel;

namespace MOT.Communication.Datatypes.Task
{
    /// <summary>
    /// A task entity that can own attachments and be reported on; the mapped properties further
    /// down carry the synced data, and the transient members above them compute views from it.
    /// </summary>
    public class MTask : BindableBase, IMAttachmentOwner, MOT.ViewModel.Report.IReportableEntity, MOT.Model.IEntity
    {
        /// <summary>
        /// Starts as an empty collection, so IncidentContacts is not null until a caller assigns
        /// something else through the setter.
        /// </summary>
        private ObservableRangeCollection<QrIncidentContact> _IncidentContacts = new ObservableRangeCollection<QrIncidentContact>();

        /// <summary>
        /// An auto-property that does not go through SetProperty, unlike the mapped properties
        /// below.
        /// </summary>
        public long Crc { get; set; }

        #region Transient properties

        /// <summary>
        /// Editable only while Restored has no value; once Restored is set to either true or false,
        /// this returns false.
        /// </summary>
        [Transient]
        public bool IsReadyForServiceEditable
        {
            get
            {
                return (!Restored.HasValue);
            }
        }

        /// <summary>
        /// Returns the first contact whose ContactType equals 20. It is null when Contacts is null
        /// or empty, or when no contact has that type.
        /// </summary>
        [Transient]
        public MTaskContact MainContact
        {
            get
            {
                if (Contacts == null || !Contacts.Any()) return null;
                return Contacts.FirstOrDefault(c => c.ContactType == 20);
            }
        }

        /// <summary>
        /// Id of the father task, used only to look the father up on demand.
        /// </summary>
        private int? _FatherId;
        /// <summary>
        /// Weak reference, so a child does not keep its father object alive.
        /// </summary>
        private WeakReference<MTask> _Father;

        [JsonIgnore]
        [Transient]
        public int? FatherId
        {
            get { return _FatherId; }
            set { _FatherId = value; }
        }

        /// <summary>
        /// Transient and ignored by JSON, so the father is never serialized with the child; it is
        /// resolved from FatherId when read.
        /// </summary>
        [JsonIgnore]
        [Transient]
        public MTask Father
        {
            get
            {
                // The lookup runs only while no reference has been stored. If the model does not
                // find the task, _Father stays null and the next read tries again.
                if (_FatherId.HasValue && _Father == null)
                {
                    // Resolved through the application-wide task model, so the father must already
                    // be loaded there to be found.
                    MTask found = MLApplication.MLInstance.MOTModel.TaskModel.FindTaskById(_FatherId.Value);
                    if (found != null)
                    {
                        // Goes through the setter, so the found task is wrapped in a weak
                        // reference.
                        Father = found;
                    }
                }

                MTask target;

                // Once a reference is stored, the lookup is not repeated; if its target has since
                // been collected, TryGetTarget fails and the getter returns null.
                if (_Father != null && _Father.TryGetTarget(out target))
                {
                    return target;
                }

                return null;

            }
            // Assigning null still stores a weak reference, whose TryGetTarget fails, so the
            // getter then returns null without consulting the model.
            set { _Father = new WeakReference<MTask>(value); }
        }

        [Transient]
        public string AttachmentTitle
        {
            // Translated task label; for a child the Id is appended so sibling attachment groups
            // can be told apart, e.g. "<label> 4711" for Id 4711.
            get
            {
                string title = MApplication.Translate("TaskAttachments", "Task");

                if (IsChild)
                {
                    title += " " + Id;
                }

                return title;
            }
        }

        #endregion

        #region Map Properties
        /// <summary>
        /// A replacement collection is assigned through SetProperty.
        /// </summary>
        public ObservableRangeCollection<QrIncidentContact> IncidentContacts
        {
            get
            {
                return _IncidentContacts;
            }
            set
            {
                SetProperty(ref _IncidentContacts, value);
            }
        }

        /// <summary>
        /// Built on the first call and then reused. Owners added or removed later in the object
        /// tree are not picked up.
        /// </summary>
        private List<IMAttachmentOwner> _attachmentOwners;
        /// <summary>
        /// The root task itself comes first in the list, because AllAttachmentOwners adds an object
        /// before walking its properties.
        /// </summary>
        public virtual List<IMAttachmentOwner> AllTaskAttachmentOwners()
        {
            if (_attachmentOwners == null)
            {
                _attachmentOwners = new List<IMAttachmentOwner>();
                AllAttachmentOwners(_attachmentOwners, this);
            }

            return _attachmentOwners;
        }

        /// <summary>
        /// Adds obj when it is an attachment owner that is not yet in the list, and only then walks
        /// its properties. The Contains check stops cycles, such as father to child and back
        /// through the child's Father property, from recursing forever. Beans that are not
        /// attachment owners are not walked, so owners reachable only through them are missed.
        /// </summary>
        protected virtual void AllAttachmentOwners(List<IMAttachmentOwner> list, IBean obj)
        {
            // A null obj or a bean that is not an attachment owner yields null here and ends this
            // branch of the walk.
            var attachOwnerObj = obj as IMAttachmentOwner;
            if (attachOwnerObj != null && !list.Contains(attachOwnerObj))
            {
                list.Add(attachOwnerObj);
                BuildAttachmentsOwnersList(list, obj);
            }
        }

        protected void BuildAttachmentsOwnersList(List<IMAttachmentOwner> list, IBean obj)
        {
            if (obj == null)
            {
                return;
            }

            // Reflects over every public property of the object's runtime type.
            PropertyInfo[] propertyInfos = obj.GetType().GetProperties();
            foreach (PropertyInfo propInfo in propertyInfos)
            {
                // Each getter is actually invoked. On a task this runs the computed properties
                // too, such as the Father lookup, the lazy creation of Forms, the VisiblePositions
                // filter and the HasActiveNetwork query.
                var value = propInfo.GetValue(obj, null);

                MTask tmpTask = value as MTask;
                // IsChild refers to the root task, not to obj. When the root is a child, any other
                // task reached through a single-valued property, such as its Father, is skipped,
                // so the walk stays within the child's own data. A task list such as Children is
                // not affected by this check because a list is not an MTask.
                if (IsChild && tmpTask != null && tmpTask.Id != Id)
                {
                    continue;
                }

                // Only generic lists whose first type argument is a bean type are walked. Arrays
                // are not generic types, and dictionaries such as NetworkMap are not IList, so
                // neither is descended into.
                if (value is IList && value.GetType().IsGenericType)
                {
                    Type[] arguemnts = value.GetType().GetGenericArguments();
                    if (arguemnts.Length > 0)
                    {
                        Type member = arguemnts[0];
                        if (typeof (IBean).IsAssignableFrom(member))
                        {
                            // Each element is passed as IBean; a null element is dropped at the
                            // "as" cast in AllAttachmentOwners.
                            foreach (IBean element in (value) as IList)
                            {
                                AllAttachmentOwners(list, element);
                            }
                        }
                    }
                }
                else if (value is IBean)
                {
                    AllAttachmentOwners(list, (IBean) value);
                }
            }
        }

        #endregion

        #region Location methods

        /// <summary>
        /// True when any position's TaskPosExecution.LocationName equals locationName exactly, or
        /// else when the trimmed ExecutionLocation name equals the trimmed locationName. When
        /// positions exist but none matches, the method still falls back to ExecutionLocation.
        /// </summary>
        public virtual bool IsAtLocation(string locationName)
        {
            if (this.Positions != null)
            {
                foreach (MTaskPosition currPos in this.Positions)
                {
                    if (currPos.TaskPosExecution != null && currPos.TaskPosExecution.LocationName == locationName)
                    {
                        return true;
                    }
                }
            }

            if (this.ExecutionLocation != null)
            {
                // Both sides are trimmed here but not in the position loop above, so " L1" matches
                // "L1" only through this branch. locationName and the location's name must be
                // non-null once this line is reached.
                return this.ExecutionLocation.LocationName.Trim() == locationName.Trim();
            }

            return false;
        }

        /// <summary>
        /// Distinct execution locations, sorted by LocationName. A father collects from all of its
        /// children and ignores its own positions; any other task collects from its own.
        /// </summary>
        public IEnumerable<MTaskPosExecution> GetPositionLocations()
        {
            Dictionary<string, MTaskPosExecution> locations = new Dictionary<string, MTaskPosExecution>();

            if (IsFather)
            {
                // A father without children gets the empty collection at once, unsorted.
                if (Children.IsNullOrEmpty())
                {
                    return locations.Values;
                }

                // The children share one dictionary keyed by location name, so a location used by
                // several children appears once, with the first child's entry.
                foreach (MTask tmpChild in Children)
                {
                    tmpChild.GetTaskPositionLocations(locations);
                }
            }
            else
            {
                this.GetTaskPositionLocations(locations);
            }

            return locations.Values.OrderBy(x => x.LocationName);
        }

        /// <summary>
        /// Fills locs with one entry per location, keyed by location name. Positions with a
        /// TaskPosExecution contribute that object. Positions without one, or a task whose
        /// Positions is null, contribute an entry built from ExecutionLocation. An empty Positions
        /// list adds nothing.
        /// </summary>
        protected void GetTaskPositionLocations(Dictionary<string, MTaskPosExecution> locs)
        {
            if (Positions != null)
            {
                foreach (MTaskPosition currPos in Positions)
                {
                    if (currPos.TaskPosExecution == null)
                    {
                        if (ExecutionLocation != null)
                        {
                            // Every Add is guarded by a Contains check, because Dictionary.Add
                            // throws on a duplicate key.
                            if (ExecutionLocation != null && !locs.Keys.Contains(this.ExecutionLocation.LocationName))
                            {
                                // The dictionary key is the raw location name, while the new
                                // entry's LocationName holds the computed key and LocationLabel
                                // holds the raw name. ExecutionLocation.CustomerInformation must
                                // be non-null to build it.
                                locs.Add(ExecutionLocation.LocationName, new MTaskPosExecution()
                                {
                                    LocationName = MTaskPosExecution.CalculateLocationKey(ExecutionLocation),
                                    LocationLabel = ExecutionLocation.LocationName,
                                    City = ExecutionLocation.CustomerInformation.City,
                                    Street = ExecutionLocation.CustomerInformation.Street,
                                    LocNr = ExecutionLocation.CustomerInformation.HouseNr,
                                    LocNr2 = ExecutionLocation.CustomerInformation.HouseNrInternal,
                                    ZipCode = ExecutionLocation.CustomerInformation.Zipcode,

                                });
                            }
                        }
                    }
                    else if (currPos.TaskPosExecution != null && !locs.Keys.Contains(currPos.TaskPosExecution.LocationName))
                    {
                        locs.Add(currPos.TaskPosExecution.LocationName, currPos.TaskPosExecution);
                    }
                    if (currPos.TaskPosExecution != null)
                    {
                        if (!locs.Keys.Contains(currPos.TaskPosExecution.LocationName))
                        {
                            locs.Add(currPos.TaskPosExecution.LocationName, currPos.TaskPosExecution);
                        }
                    }
                }
            }
            else
            {
                if (ExecutionLocation != null && !locs.Keys.Contains(ExecutionLocation.LocationName))
                {
                    locs.Add(ExecutionLocation.LocationName, new MTaskPosExecution()
                    {
                        LocationName = MTaskPosExecution.CalculateLocationKey(ExecutionLocation),
                        LocationLabel = ExecutionLocation.LocationName,
                        City = ExecutionLocation.CustomerInformation.City,
                        Street = ExecutionLocation.CustomerInformation.Street,
                        LocNr = ExecutionLocation.CustomerInformation.HouseNr,
                        LocNr2 = ExecutionLocation.CustomerInformation.HouseNrInternal,
                        ZipCode = ExecutionLocation.CustomerInformation.Zipcode,

                    });
                }
            }
        }

       

        /// <summary>
        /// Children take the location from their father and return null when the father cannot be
        /// resolved. Fathers and simple tasks use their own ActualPositionLocation.
        /// </summary>
        public string GetCumputedActualLocation()
        {
            if (!IsChild)
            {
                return ActualPositionLocation;
            }

            return Father?.ActualPositionLocation;
        }

        /// <summary>
        /// Looks up the computed actual location among GetPositionLocations and returns that
        /// entry's label. It returns null when the key is null or no entry matches. For a child,
        /// the lookup covers the child's own positions, because GetPositionLocations only merges
        /// children for a father.
        /// </summary>
        public string GetCumputedActualLocationLabel()
        {
            string locationKey = IsChild ? Father?.ActualPositionLocation : ActualPositionLocation;
            IEnumerable<MTaskPosExecution> locations = GetPositionLocations();
            if (locations == null)
            {
                return null;
            }

            MTaskPosExecution loc = locations.FirstOrDefault(x => x.LocationName == locationKey);
            return loc?.LocationLabel;
        }

        #endregion

        /// <summary>
        /// Subclasses can return false so that VisiblePositions recomputes on every read.
        /// </summary>
        protected virtual bool AllowVisiblePosOptimization
        {
            get { return true; }
        }

        /// <summary>
        /// Location used for the last VisiblePositions computation.
        /// </summary>
        private string _lastLocation;

        /// <summary>
        /// The Positions list reference that was filtered last time; the cache compares it by
        /// reference.
        /// </summary>
        private List<MTaskPosition> _lastPositions;

        /// <summary>
        /// One list instance is cleared and refilled on each recomputation and returned every time,
        /// so callers holding it see its contents change.
        /// </summary>
        private List<MTaskPosition> _visiblePositions = new List<MTaskPosition>(); 

        /// <summary>
        /// Serializes VisiblePositions recomputations, because they clear and refill the shared
        /// list.
        /// </summary>
        private readonly object positionsLockObj = new object();

        /// <summary>
        /// Positions filtered to the computed actual location. A position with a TaskPosExecution
        /// stays when its location key equals that location. A position without one stays only when
        /// the task's ExecutionLocation key equals it. Example: A at key L1, B at key L2, C without
        /// execution, ExecutionLocation key L1: location L1 shows A and C, L2 shows only B. A null
        /// location shows all positions.
        /// </summary>
        [Transient(CommTransient = true, DBTransient = true)]
        public virtual List<MTaskPosition> VisiblePositions
        {
            get
            {
                lock (positionsLockObj)
                {
                    string actualLoc = GetCumputedActualLocation();

                    // The cached list is returned only when the location is unchanged and
                    // non-null, optimization is allowed, and Positions is the same list object.
                    // Adding to or removing from that same list in place does not trigger a
                    // recomputation.
                    if (actualLoc == _lastLocation && _lastLocation != null && AllowVisiblePosOptimization && Positions == _lastPositions)
                    {
                        return _visiblePositions;
                    }

                    _lastLocation = actualLoc;
                    _lastPositions = Positions;
                    
                    _visiblePositions.Clear();

                    if (Positions == null)
                    {
                        return _visiblePositions;
                    }

                    _visiblePositions.AddRange(Positions);

                    // An unresolved father leaves the location null anyway; this branch logs a
                    // warning and returns all positions unfiltered.
                    if (IsChild && Father == null)
                    {
                        Logger.warn("MTask.VisiblePositions case: 'IsChild && Father == null'");
                        return _visiblePositions;
                    }

                    if (actualLoc != null)
                    {
                        _visiblePositions.RemoveAll(x => x.TaskPosExecution != null &&
                                                         MTaskPosExecution.CalculateLocationKey(x.TaskPosExecution) != actualLoc);

                        var taskExecPosMatchActualLoc = (ExecutionLocation != null && MTaskPosExecution.CalculateLocationKey(ExecutionLocation) == actualLoc);

                        _visiblePositions.RemoveAll(x => x.TaskPosExecution == null && !taskExecPosMatchActualLoc);
                    }
                }
                // Returned outside the lock, so the caller gets the shared list that a later read
                // will clear and refill.
                return _visiblePositions;
            }
        }

        /// <summary>
        /// A non-father filters a copy of its own Positions. A father concatenates each child's
        /// filtered positions and leaves out its own. It compares raw TaskPosExecution and
        /// ExecutionLocation names, not the computed keys that VisiblePositions uses.
        /// </summary>
        public List<MTaskPosition> PositionsAtLocation(string locName)
        {
            List<MTaskPosition> result;
            if (!IsFather)
            {
                if (Positions == null)
                    return new List<MTaskPosition>();

                result = new List<MTaskPosition>(Positions);

                FilterPositionByLocation(ref result, locName, ExecutionLocation?.LocationName);

                return result;
            }

            List<MTaskPosition> result2 = new List<MTaskPosition>();

            // Children is enumerated without a null check, so a father must have a Children
            // collection when this is called.
            foreach (MTask currChild in Children)
            {
                if (currChild.Positions != null)
                {
                    List<MTaskPosition> currChildPositions = new List<MTaskPosition>(currChild.Positions);

                    string taskLocName = currChild.ExecutionLocation?.LocationName;

                    FilterPositionByLocation(ref currChildPositions, locName, taskLocName);

                    result2.AddRange(currChildPositions);
                }
            }

            return result2;
        }

        /// <summary>
        /// Removes in place: positions with an execution whose LocationName differs from
        /// currentLocName, and positions without an execution unless taskLocName is non-empty and
        /// equal to currentLocName. Example: at location "L1" with task location "L2", only
        /// positions executed at "L1" remain.
        /// </summary>
        protected void FilterPositionByLocation(ref List<MTaskPosition> result, string currentLocName, string taskLocName)
        {
            result.RemoveAll(x => x.TaskPosExecution != null && x.TaskPosExecution.LocationName != currentLocName);

            bool isTaskExecLocationValid = !taskLocName.IsNullOrEmpty() && taskLocName == currentLocName;

            result.RemoveAll(x => x.TaskPosExecution == null && !isTaskExecLocationValid);
        }

        /// <summary>
        /// One container per location from GetPositionLocations, with State true when no position
        /// at that location is incomplete. A location with no matching positions therefore gets
        /// State true.
        /// </summary>
        [Transient]
        public List<PropertyContainer> LocationsStatus
        {
            get
            {
                var propertyContainerList = new List<PropertyContainer>();

                var locationNames = GetPositionLocations();

                foreach (var currLocName in locationNames)
                {
                    // Passes each entry's LocationName to PositionsAtLocation, which compares it
                    // against raw location names.
                    bool stateValue = PositionsAtLocation(currLocName.LocationName)
                                          .Count(x => x.State != (int) MTaskPosState.MTASKPOSSTATE_COMPLETED) == 0;

                    var propertyContainer = new PropertyContainer();

                    propertyContainer.AddField("State", stateValue);
                    propertyContainer.AddField("LocationName", currLocName.LocationName);

                    propertyContainerList.Add(propertyContainer);
                }

                return propertyContainerList;
            }
        }

        [Transient]
        public bool HasActiveNetwork
        {
            // Not cached: every read asks the network persistence singleton again.
            get { return NetworkPersistency.Instance.HasActiveNetwork(this); }
        }

        [Transient]
        public List<string> InfoIdcFormatted
        {
            // Lines of InfoIdc; null gives an empty list.
            get
            {
                return _infoSplitter(InfoIdc);
            }
        }

        [Transient]
        public List<string> InfoSeFormatted
        {
            get
            {
                return _infoSplitter(InfoSe);
            }
        }

        /// <summary>
        /// Splits on CR and LF as separate characters and keeps empty entries, so "a\r\nb" yields
        /// "a", "" and "b".
        /// </summary>
        private List<string> _infoSplitter(string info)
        {
            if (info == null)
            {
                return new List<string>();
            }
            var arr = info.Split(new char[] { '\r', '\n' });
            if(arr.Length == 0)
            {
                return new List<string>();
            }
            return arr?.ToList();
        }

        [Transient]
        public string InfoSeListTrimmed
        {
            // Null or empty gives null. Longer than 15 characters gives the first 14 plus "...",
            // so 20 characters become 17. Anything else gets "..." appended as well, so a
            // 15-character text becomes 18 characters.
            get
            {
                if (InfoSeList.IsNullOrEmpty())
                {
                    return null;
                }
                var str = InfoSeList;
                if (str.Length > 15)
                {
                    str = str.Substring(0, 14);
                }
                return str + "...";
            }
        }

        /// <summary>
        /// Assigned from outside; when left null, SubStateTransitions is null.
        /// </summary>
        [Transient]
        public SubStateFSM SubStateFSM { get; set; }

        [Transient]
        public List<SubstateTransition> SubStateTransitions
        {
            get
            {
                // Asks the state machine afresh on each read.
                return (SubStateFSM == null)?
                    null
                    :
                    SubStateFSM.GetSubstateTransitions(this);
            }
        }

        /// <summary>
        /// Contacts ordered by the ShowSequence of the TASK_CONTACT_TYPE list of values. Example:
        /// codes "20" with sequence 1 and "10" with sequence 2 put a type-20 contact before a
        /// type-10 contact. Reading this can replace a null Contacts with an empty list and
        /// rewrites the contacts' ShowSequence.
        /// </summary>
        [Transient]
        public List<MTaskContact> OrderedContacts
        {
            get
            {
                if (Contacts == null)
                {
                    // Written to the field directly, so no change notification is raised for
                    // Contacts.
                    _Contacts = new List<MTaskContact>();
                }

                // With zero or one contact, the Contacts list itself is returned and nothing is
                // cached.
                if (!Contacts.Any() || Contacts.Count == 1)
                {
                    return Contacts;
                }

                // This class assigns _OrderedContacts only below, so once built, the order is kept
                // even after Contacts is replaced or changed.
                if (_OrderedContacts != null)
                {
                    return _OrderedContacts;
                }

                var lovs = MLApplication.MLInstance.LOVManager.GetLov("TASK_CONTACT_TYPE", "TASK_CONTACT_TYPE");
                if (lovs == null || lovs.Count == 0)
                {
                    // Without the list of values, the unsorted list is returned and nothing is
                    // cached, so a later read tries again.
                    return Contacts;
                }

                var ordering = new Dictionary<string, int>(lovs.Count);

                foreach (var lov in lovs)
                {
                    // Dictionary.Add throws if the list of values contains the same code twice.
                    ordering.Add(lov.Code, lov.ShowSequence);
                }

                foreach (var c in Contacts)
                {
                    int seq = -1;

                    // Contacts whose type has no code keep their current ShowSequence.
                    if (ordering.TryGetValue(c.ContactType.ToString(), out seq))
                    {
                        c.ShowSequence = seq;
                    }

                }

                // OrderBy is stable, so contacts with equal sequence keep their relative order.
                _OrderedContacts = new List<MTaskContact>(Contacts.OrderBy(c => c.ShowSequence));
                return _OrderedContacts;


            }
        }

        private List<MTaskContact> _OrderedContacts; 

        [Transient]
        public string TaskStatusStr
        {
            get
            {
                // Casts the stored int to TaskStatus and formats it with the AsString extension.
                return ((TaskStatus)Status).AsString();
            }
        }

        [Transient]
        public bool IsChild
        {
            // True for any of the three child grouping roles.
            get
            {
                // IsCollectiveDelivery | IsCollectiveReturn | IsChild
                return (SchedGroupingRole == (int)TaskSchedGroupingRole.SCHED_GROUPING_ROLE_CHILD ||
                        SchedGroupingRole == (int)TaskSchedGroupingRole.COLLECTIVE_PICKING_CHILD ||
                        SchedGroupingRole == (int)TaskSchedGroupingRole.COLLECTIVE_RETURN_CHILD);
            }
        }

        [Transient]
        public virtual bool IsFather
        {
            // True for any of the three master grouping roles; subclasses may override this.
            get
            {
                return (SchedGroupingRole == (int)TaskSchedGroupingRole.SCHED_GROUPING_ROLE_MASTER ||
                        SchedGroupingRole == (int)TaskSchedGroupingRole.COLLECTIVE_PICKING_MASTER ||
                        SchedGroupingRole == (int)TaskSchedGroupingRole.COLLECTIVE_RETURN_MASTER);
            }
        }

        [Transient]
        public bool IsSimpleTask
        {
            get { return SchedGroupingRole == (int)TaskSchedGroupingRole.SCHED_GROUPING_ROLE_NONE; }
        }

        [Transient]
        public bool GeolocationNotRelevant
        {
            // False when TaskType is null.
            get
            {
                return TaskType?.IsParameterTrue("GEOLOCATION_NOT_RELEVANT", false) ?? false;
            }
        }

        [Transient]
        public bool GeolocationRelevant
        {
            get
            {
                // Also false when TaskType is null, because a null b is not equal to false;
                // without a task type, both geolocation flags read false.
                bool? b = TaskType?.IsParameterTrue("GEOLOCATION_NOT_RELEVANT", false);
                return b == false;
            }
        }

        private bool _ComputeTravelTime;

        public bool ComputeTravelTime
        {
            get { return _ComputeTravelTime; }
            set { SetProperty(ref _ComputeTravelTime, value); }
        }

        #region Forms

        private TaskFormReferenceSet _Forms;

        [JsonIgnore]
        [Transient]
        public TaskFormReferenceSet Forms
        {
            // Created on first read from the task's current Id. If Id changes later, the set keeps
            // the Id it was created with.
            get
            {
                if (_Forms == null)
                {
                    _Forms = new TaskFormReferenceSet(this.Id);
                }

                return _Forms;
            }
            // The assigned value is discarded; Forms is only ever built by the getter.
            set
            {
                
            }
        }

        /// <summary>
        /// Each of these lookups forces Forms to be created if needed and delegates to it.
        /// </summary>
        public MForm GetFormById(MFormIns inst)
        {
            return Forms.Find(inst);
        }

        public MForm GetFormByScreenId(int id)
        {
            return Forms.FindByScreenId(id);
        }

        public IFormScreen GetFormScreenId(int id)
        {
            return Forms.GetFormScreenById(id);
        }

        #endregion

        public List<QrTaskAlloweddService> TaskAlloweddServicesIds { get; set; }

        /// <summary>
        /// Null for a task that is not a father, 0 when Children is null, otherwise the number of
        /// children whose status is not final. Example: three children with one final gives 2.
        /// </summary>
        public int? GetActiveChildrenCount()
        {
            if (!this.IsFather)
            {
                return null;
            }

            if (this.Children == null)
            {
                return 0;
            }

            return this.Children.Count(c => !((TaskStatus)c.Status).IsFinal());
        }

        public ObservableRangeCollection<IIncidentMessage> MLIncidentMessages { get; set; }

        private MDecisionNode _DecisionNode;

        /// <summary>
        /// Ignored by JSON serialization but raises change notification through SetProperty.
        /// </summary>
        [JsonIgnore]
        public MDecisionNode DecisionNode
        {
            get { return _DecisionNode; }
            set { SetProperty(ref _DecisionNode, value); }
        }

        public string OrganizationExternalId { get; set; }

        /// <summary>
        /// Plain auto-properties ignored by JSON serialization.
        /// </summary>
        [JsonIgnore]
        public int DependencyType { get; set; }

        [JsonIgnore]
        public bool ForcedRemoteWork { get; set; }

        private int? _TaskAllocCid;

        public int? TaskAllocCid
        {
            get { return _TaskAllocCid; }
            set { SetProperty(ref _TaskAllocCid, value); }
        }

        public string ProjectHID { get; set; }

        /// <summary>
        /// Fixed entity class name; subclasses can override it to report their own.
        /// </summary>
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTask";
        }

        #region Mapped properties

        /// <summary>
        /// Backing fields of the mapped properties below; each is written only through SetProperty
        /// in its setter.
        /// </summary>
        private string _AccountingInfo;
        private string _ActualPositionLocation;
        private List<string> _AllowedSlotTypes;
        private bool _AppointmentBooked;
        private bool _AppointmentDone;
        private ObservableRangeCollection<MAttachment> _Attachments;
        private bool _AutoCloseIfNoReports;
        private bool _AutoCompleteIfNoReports;
        private bool _BackflowTracking;
        private bool _BackflowTrackingOverride;
        private string _BoLogisticProvider;
        private int _Boid;
        private List<int?> _BomListID;
        private DateTime? _CallTime;
        private ObservableRangeCollection<MTask> _Children;
        private int _ClassId;
        private string _CommonKey;
        private List<MTaskContact> _Contacts;
        private DateTime? _CreateDt;
        private string _CreationUser;
        private int? _CreditForRefuse;
        private MOT.Sql.task.sync.ICustomer _Customer;
        private ICustomerAppliance _CustomerAppliance;
        private MCustomerLocation _CustomerLocation;
        private DateTime? _DeadlineDt;
        private MPrintDevice _DefaultPrintDevice;
        private bool _Dependency;
        private string _Description;
        private int? _Duration;
        private MExecutionLocation _ExecutionLocation;
        private string _ExternalId;
        private string _ExternalId1;
        private string _ExternalId2;
        private string _ExternalId3;
        private string _ExternalState;
        private Dictionary<string, object> _FieldMap;
        private List<MFormIns> _FormIds;
        private string _Hid;
        private int _Id;
        private bool _InWorkBasket;
        private bool _InWorkBasketRead;
        private string _InfoIdc;
        private string _InfoSe;
        private string _InfoSeList;
        private string _InternalId;
        private bool _IsProjectTask;
        private int _MasterId;
        private List<MDelivery> _MaterialDeliveries;
        private List<IMaterialDemand> _MaterialDemands;
        private Dictionary<int?, MNetwork> _NetworkMap;
        private List<MTaskTemplateAllowedDoc> _OnDemandDocs;
        private bool _OnHoldAllowed;
        private bool _Parkable;
        private bool _PartialTask;
        private DateTime? _PlanDt;
        private List<MTaskPosition> _Positions;
        private int _PreviousStatus;
        private bool _PrintableOnDemand;
        private bool _PrintingNeeded;
        private int _Priority;
        private string _PriorityName;
        private int _ProjectId;
        private MProjectTaskAlloc _ProjectTaskAlloc;
        private List<MRegionContactInfo> _RegionContacts;
        private string _RegionExternalId;
        private string _RegionId;
        private List<MReportTemplate> _Reports;
        private List<MTaskRequiredMaterial> _RequiredMaterials;
        private List<MTaskRequiredService> _RequiredServices;
        private int _ResAppId;
        private bool? _Restored;
        private string _RestoredNotice;
        private DateTime? _RestoredTime;
        private List<MReturnedMaterial> _ReturnedMaterialHistory;
        private int _SchedGroupingRole;
        private MScheduleInfo _ScheduleInfo;
        private string _ShortDescription;
        private MTimeInterval _Sla;
        private string _SourceSystem;
        private bool _SplitAllowed;
        private List<int?> _SplittedBrotherIds;
        private int _Status;
        private MTaskSubStateFsmConfig _SubStateFsmConfig;
        private string _SubStateName;
        private bool _Support;
        private int _TaskAllocId;
        private bool _TaskCheckedOnMot;
        private MTaskNode _TaskNode;
        private List<ITaskNotice> _TaskNotices;
        private List<MTaskRequiredInstrument> _TaskRequiredInstruments;
        private string _TaskTemplateColor;
        private List<MTaskTimeConstraint> _TaskTimeConstraints;
        private MTaskType _TaskType;
        private List<MTaskVisit> _TaskVisits;
        private MTaskTimeInfo _TimeInfo;
        private List<MTaskUsedMaterial> _UsedMaterials;
        private bool _WorkBasketEnabled;

        /// <summary>
        /// Each mapped property follows the same pattern: the getter returns the field, and the
        /// setter assigns through SetProperty.
        /// </summary>
        public string AccountingInfo
        {
            get { return _AccountingInfo; }
            set { SetProperty(ref _AccountingInfo, value); }
        }

        /// <summary>
        /// Read by GetCumputedActualLocation; for a child, its father's value is used instead of
        /// its own.
        /// </summary>
        public string ActualPositionLocation
        {
            get { return _ActualPositionLocation; }
            set { SetProperty(ref _ActualPositionLocation, value); }
        }

        public List<string> AllowedSlotTypes
        {
            get { return _AllowedSlotTypes; }
            set { SetProperty(ref _AllowedSlotTypes, value); }
        }

        public bool AppointmentBooked
        {
            get { return _AppointmentBooked; }
            set { SetProperty(ref _AppointmentBooked, value); }
        }

        public bool AppointmentDone
        {
            get { return _AppointmentDone; }
            set { SetProperty(ref _AppointmentDone, value); }
        }

        public ObservableRangeCollection<MAttachment> Attachments
        {
            get { return _Attachments; }
            set { SetProperty(ref _Attachments, value); }
        }

        public bool AutoCloseIfNoReports
        {
            get { return _AutoCloseIfNoReports; }
            set { SetProperty(ref _AutoCloseIfNoReports, value); }
        }

        public bool AutoCompleteIfNoReports
        {
            get { return _AutoCompleteIfNoReports; }
            set { SetProperty(ref _AutoCompleteIfNoReports, value); }
        }

        public bool BackflowTracking
        {
            get { return _BackflowTracking; }
            set { SetProperty(ref _BackflowTracking, value); }
        }

        public bool BackflowTrackingOverride
        {
            get { return _BackflowTrackingOverride; }
            set { SetProperty(ref _BackflowTrackingOverride, value); }
        }

        public string BoLogisticProvider
        {
            get { return _BoLogisticProvider; }
            set { SetProperty(ref _BoLogisticProvider, value); }
        }

        public int Boid
        {
            get { return _Boid; }
            set { SetProperty(ref _Boid, value); }
        }

        public List<int?> BomListID
        {
            get { return _BomListID; }
            set { SetProperty(ref _BomListID, value); }
        }

        public DateTime? CallTime
        {
            get { return _CallTime; }
            set { SetProperty(ref _CallTime, value); }
        }

        /// <summary>
        /// Enumerated by the father-side methods; GetActiveChildrenCount checks for null, but
        /// PositionsAtLocation does not.
        /// </summary>
        public ObservableRangeCollection<MTask> Children
        {
            get { return _Children; }
            set { SetProperty(ref _Children, value); }
        }

        public int ClassId
        {
            get { return _ClassId; }
            set { SetProperty(ref _ClassId, value); }
        }

        public string CommonKey
        {
            get { return _CommonKey; }
            set { SetProperty(ref _CommonKey, value); }
        }

        /// <summary>
        /// Replacing this list does not clear the cached OrderedContacts.
        /// </summary>
        public List<MTaskContact> Contacts
        {
            get { return _Contacts; }
            set { SetProperty(ref _Contacts, value); }
        }

        public DateTime? CreateDt
        {
            get { return _CreateDt; }
            set { SetProperty(ref _CreateDt, value); }
        }

        public string CreationUser
        {
            get { return _CreationUser; }
            set { SetProperty(ref _CreationUser, value); }
        }

        public int? CreditForRefuse
        {
            get { return _CreditForRefuse; }
            set { SetProperty(ref _CreditForRefuse, value); }
        }

        public MOT.Sql.task.sync.ICustomer Customer
        {
            get { return _Customer; }
            set { SetProperty(ref _Customer, value); }
        }

        public ICustomerAppliance CustomerAppliance
        {
            get { return _CustomerAppliance; }
            set { SetProperty(ref _CustomerAppliance, value); }
        }

        public MCustomerLocation CustomerLocation
        {
            get { return _CustomerLocation; }
            set { SetProperty(ref _CustomerLocation, value); }
        }

        public DateTime? DeadlineDt
        {
            get { return _DeadlineDt; }
            set { SetProperty(ref _DeadlineDt, value); }
        }

        public MPrintDevice DefaultPrintDevice
        {
            get { return _DefaultPrintDevice; }
            set { SetProperty(ref _DefaultPrintDevice, value); }
        }

        public bool Dependency
        {
            get { return _Dependency; }
            set { SetProperty(ref _Dependency, value); }
        }

        public string Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value); }
        }

        public int? Duration
        {
            get { return _Duration; }
            set { SetProperty(ref _Duration, value); }
        }

        /// <summary>
        /// Fallback location for positions without a TaskPosExecution in all location methods.
        /// </summary>
        public MExecutionLocation ExecutionLocation
        {
            get { return _ExecutionLocation; }
            set { SetProperty(ref _ExecutionLocation, value); }
        }

        public string ExternalId
        {
            get { return _ExternalId; }
            set { SetProperty(ref _ExternalId, value); }
        }

        public string ExternalId1
        {
            get { return _ExternalId1; }
            set { SetProperty(ref _ExternalId1, value); }
        }

        public string ExternalId2
        {
            get { return _ExternalId2; }
            set { SetProperty(ref _ExternalId2, value); }
        }

        public string ExternalId3
        {
            get { return _ExternalId3; }
            set { SetProperty(ref _ExternalId3, value); }
        }

        public string ExternalState
        {
            get { return _ExternalState; }
            set { SetProperty(ref _ExternalState, value); }
        }

        public Dictionary<string, object> FieldMap
        {
            get { return _FieldMap; }
            set { SetProperty(ref _FieldMap, value); }
        }

        /// <summary>
        /// Value of an additional field that the sync put into FieldMap (e.g. "BUSINESS_UNIT_ID");
        /// default(T) when the map or the field is missing.
        /// </summary>
        public T GetAdditionalField<T>(string name)
        {
            // Missing map, missing key and a stored null all give default(T).
            object value;
            if (FieldMap == null || !FieldMap.TryGetValue(name, out value) || value == null)
                return default(T);
            // A stored value that already has type T is returned without conversion.
            if (value is T typed)
                return typed;
            // For a nullable T, the value is converted to the underlying type, e.g. a stored long
            // 5 read as int? becomes 5. Values that cannot be converted throw, e.g. "abc" read as
            // int.
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        public List<MFormIns> FormIds
        {
            get { return _FormIds; }
            set { SetProperty(ref _FormIds, value); }
        }

        public string Hid
        {
            get { return _Hid; }
            set { SetProperty(ref _Hid, value); }
        }

        /// <summary>
        /// Also feeds the AttachmentTitle suffix, the Forms set and the check that skips other
        /// tasks during the attachment walk.
        /// </summary>
        public int Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value); }
        }

        public bool InWorkBasket
        {
            get { return _InWorkBasket; }
            set { SetProperty(ref _InWorkBasket, value); }
        }

        public bool InWorkBasketRead
        {
            get { return _InWorkBasketRead; }
            set { SetProperty(ref _InWorkBasketRead, value); }
        }

        public string InfoIdc
        {
            get { return _InfoIdc; }
            set { SetProperty(ref _InfoIdc, value); }
        }

        public string InfoSe
        {
            get { return _InfoSe; }
            set { SetProperty(ref _InfoSe, value); }
        }

        public string InfoSeList
        {
            get { return _InfoSeList; }
            set { SetProperty(ref _InfoSeList, value); }
        }

        public string InternalId
        {
            get { return _InternalId; }
            set { SetProperty(ref _InternalId, value); }
        }

        public bool IsProjectTask
        {
            get { return _IsProjectTask; }
            set { SetProperty(ref _IsProjectTask, value); }
        }

        public int MasterId
        {
            get { return _MasterId; }
            set { SetProperty(ref _MasterId, value); }
        }

        public List<MDelivery> MaterialDeliveries
        {
            get { return _MaterialDeliveries; }
            set { SetProperty(ref _MaterialDeliveries, value); }
        }

        public List<IMaterialDemand> MaterialDemands
        {
            get { return _MaterialDemands; }
            set { SetProperty(ref _MaterialDemands, value); }
        }

        public Dictionary<int?, MNetwork> NetworkMap
        {
            get { return _NetworkMap; }
            set { SetProperty(ref _NetworkMap, value); }
        }

        public List<MTaskTemplateAllowedDoc> OnDemandDocs
        {
            get { return _OnDemandDocs; }
            set { SetProperty(ref _OnDemandDocs, value); }
        }

        public bool OnHoldAllowed
        {
            get { return _OnHoldAllowed; }
            set { SetProperty(ref _OnHoldAllowed, value); }
        }

        public bool Parkable
        {
            get { return _Parkable; }
            set { SetProperty(ref _Parkable, value); }
        }

        public bool PartialTask
        {
            get { return _PartialTask; }
            set { SetProperty(ref _PartialTask, value); }
        }

        public DateTime? PlanDt
        {
            get { return _PlanDt; }
            set { SetProperty(ref _PlanDt, value); }
        }

        /// <summary>
        /// VisiblePositions compares this reference to its cache, so assigning a new list forces a
        /// recomputation.
        /// </summary>
        public List<MTaskPosition> Positions
        {
            get { return _Positions; }
            set { SetProperty(ref _Positions, value); }
        }

        public int PreviousStatus
        {
            get { return _PreviousStatus; }
            set { SetProperty(ref _PreviousStatus, value); }
        }

        public bool PrintableOnDemand
        {
            get { return _PrintableOnDemand; }
            set { SetProperty(ref _PrintableOnDemand, value); }
        }

        public bool PrintingNeeded
        {
            get { return _PrintingNeeded; }
            set { SetProperty(ref _PrintingNeeded, value); }
        }

        public int Priority
        {
            get { return _Priority; }
            set { SetProperty(ref _Priority, value); }
        }

        public string PriorityName
        {
            get { return _PriorityName; }
            set { SetProperty(ref _PriorityName, value); }
        }

        public int ProjectId
        {
            get { return _ProjectId; }
            set { SetProperty(ref _ProjectId, value); }
        }

        public MProjectTaskAlloc ProjectTaskAlloc
        {
            get { return _ProjectTaskAlloc; }
            set { SetProperty(ref _ProjectTaskAlloc, value); }
        }

        public List<MRegionContactInfo> RegionContacts
        {
            get { return _RegionContacts; }
            set { SetProperty(ref _RegionContacts, value); }
        }

        public string RegionExternalId
        {
            get { return _RegionExternalId; }
            set { SetProperty(ref _RegionExternalId, value); }
        }

        public string RegionId
        {
            get { return _RegionId; }
            set { SetProperty(ref _RegionId, value); }
        }

        public List<MReportTemplate> Reports
        {
            get { return _Reports; }
            set { SetProperty(ref _Reports, value); }
        }

        public List<MTaskRequiredMaterial> RequiredMaterials
        {
            get { return _RequiredMaterials; }
            set { SetProperty(ref _RequiredMaterials, value); }
        }

        public List<MTaskRequiredService> RequiredServices
        {
            get { return _RequiredServices; }
            set { SetProperty(ref _RequiredServices, value); }
        }

        public int ResAppId
        {
            get { return _ResAppId; }
            set { SetProperty(ref _ResAppId, value); }
        }

        /// <summary>
        /// Any value, true or false, makes IsReadyForServiceEditable false.
        /// </summary>
        public bool? Restored
        {
            get { return _Restored; }
            set { SetProperty(ref _Restored, value); }
        }

        public string RestoredNotice
        {
            get { return _RestoredNotice; }
            set { SetProperty(ref _RestoredNotice, value); }
        }

        public DateTime? RestoredTime
        {
            get { return _RestoredTime; }
            set { SetProperty(ref _RestoredTime, value); }
        }

        public List<MReturnedMaterial> ReturnedMaterialHistory
        {
            get { return _ReturnedMaterialHistory; }
            set { SetProperty(ref _ReturnedMaterialHistory, value); }
        }

        /// <summary>
        /// Decides IsChild, IsFather and IsSimpleTask.
        /// </summary>
        public int SchedGroupingRole
        {
            get { return _SchedGroupingRole; }
            set { SetProperty(ref _SchedGroupingRole, value); }
        }

        public MScheduleInfo ScheduleInfo
        {
            get { return _ScheduleInfo; }
            set { SetProperty(ref _ScheduleInfo, value); }
        }

        public string ShortDescription
        {
            get { return _ShortDescription; }
            set { SetProperty(ref _ShortDescription, value); }
        }

        public MTimeInterval Sla
        {
            get { return _Sla; }
            set { SetProperty(ref _Sla, value); }
        }

        public string SourceSystem
        {
            get { return _SourceSystem; }
            set { SetProperty(ref _SourceSystem, value); }
        }

        public bool SplitAllowed
        {
            get { return _SplitAllowed; }
            set { SetProperty(ref _SplitAllowed, value); }
        }

        public List<int?> SplittedBrotherIds
        {
            get { return _SplittedBrotherIds; }
            set { SetProperty(ref _SplittedBrotherIds, value); }
        }

        /// <summary>
        /// Stored as int and cast to TaskStatus by TaskStatusStr and GetActiveChildrenCount.
        /// </summary>
        public int Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }

        public MTaskSubStateFsmConfig SubStateFsmConfig
        {
            get { return _SubStateFsmConfig; }
            set { SetProperty(ref _SubStateFsmConfig, value); }
        }

        public string SubStateName
        {
            get { return _SubStateName; }
            set { SetProperty(ref _SubStateName, value); }
        }

        public bool Support
        {
            get { return _Support; }
            set { SetProperty(ref _Support, value); }
        }

        public int TaskAllocId
        {
            get { return _TaskAllocId; }
            set { SetProperty(ref _TaskAllocId, value); }
        }

        public bool TaskCheckedOnMot
        {
            get { return _TaskCheckedOnMot; }
            set { SetProperty(ref _TaskCheckedOnMot, value); }
        }

        public MTaskNode TaskNode
        {
            get { return _TaskNode; }
            set { SetProperty(ref _TaskNode, value); }
        }

        public List<ITaskNotice> TaskNotices
        {
            get { return _TaskNotices; }
            set { SetProperty(ref _TaskNotices, value); }
        }

        public List<MTaskRequiredInstrument> TaskRequiredInstruments
        {
            get { return _TaskRequiredInstruments; }
            set { SetProperty(ref _TaskRequiredInstruments, value); }
        }

        public string TaskTemplateColor
        {
            get { return _TaskTemplateColor; }
            set { SetProperty(ref _TaskTemplateColor, value); }
        }

        public List<MTaskTimeConstraint> TaskTimeConstraints
        {
            get { return _TaskTimeConstraints; }
            set { SetProperty(ref _TaskTimeConstraints, value); }
        }

        /// <summary>
        /// Supplies the GEOLOCATION_NOT_RELEVANT parameter read by the two geolocation flags.
        /// </summary>
        public MTaskType TaskType
        {
            get { return _TaskType; }
            set { SetProperty(ref _TaskType, value); }
        }

        public List<MTaskVisit> TaskVisits
        {
            get { return _TaskVisits; }
            set { SetProperty(ref _TaskVisits, value); }
        }

        public MTaskTimeInfo TimeInfo
        {
            get { return _TimeInfo; }
            set { SetProperty(ref _TimeInfo, value); }
        }

        public List<MTaskUsedMaterial> UsedMaterials
        {
            get { return _UsedMaterials; }
            set { SetProperty(ref _UsedMaterials, value); }
        }

        public bool WorkBasketEnabled
        {
            get { return _WorkBasketEnabled; }
            set { SetProperty(ref _WorkBasketEnabled, value); }
        }

        #endregion

        /// <summary>
        /// Plain auto-property outside the mapped set; it does not go through SetProperty.
        /// </summary>
        public int? EisRequestId { get; set; }
    }
}
