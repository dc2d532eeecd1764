/*
 * Holds six boolean flags in a bindable bean, each written through SetProperty so that listeners
 * bound to the object hear of changes. getJavaEntityClassName returns a fixed Java class name that
 * is paired with this type.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Calendar
{
  public class CalendarItemsRequest : BindableBase, IBean
  {
    /// <summary>
    /// All six flags start false, so a new request has none of them set until a caller turns them
    /// on.
    /// </summary>
    bool _AbsenceRequests;
    bool _ProjectAllocs;
    bool _ResourceAdditionalCalendars;
    bool _ResourceCalendars;
    bool _TaskAllocs;
    bool _TaskWorks;

    /// <summary>
    /// Virtual, so a derived type can report its own Java class name in place of this one.
    /// </summary>
    public virtual string getJavaEntityClassName()
    {
      return "ch.evvirel.mlogistics.monomot.comm.datatypes.calendar.CalendarItemsRequest"; 
    }

    public bool AbsenceRequests
    {
      get { return _AbsenceRequests; }
      set { SetProperty(ref _AbsenceRequests, value, nameof(AbsenceRequests)); }
    }

    public bool ProjectAllocs
    {
      get { return _ProjectAllocs; }
      set { SetProperty(ref _ProjectAllocs, value, nameof(ProjectAllocs)); }
    }

    public bool ResourceAdditionalCalendars
    {
      get { return _ResourceAdditionalCalendars; }
      set { SetProperty(ref _ResourceAdditionalCalendars, value, nameof(ResourceAdditionalCalendars)); }
    }

    public bool ResourceCalendars
    {
      get { return _ResourceCalendars; }
      set { SetProperty(ref _ResourceCalendars, value, nameof(ResourceCalendars)); }
    }

    public bool TaskAllocs
    {
      get { return _TaskAllocs; }
      set { SetProperty(ref _TaskAllocs, value, nameof(TaskAllocs)); }
    }

    public bool TaskWorks
    {
      get { return _TaskWorks; }
      set { SetProperty(ref _TaskWorks, value, nameof(TaskWorks)); }
    }
  }
}
