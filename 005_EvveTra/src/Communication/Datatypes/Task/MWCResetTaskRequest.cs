/*
 * Request naming the task to reset and, optionally, when the reset occurred; both properties
 * notify through SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace EvveTra.Communication.Datatypes.Task
{
  public class MWCResetTaskRequest : BindableBase, IBean
  {
    private int _TaskId;

    /// <summary>
    /// Nullable, so a request can leave the time unset. TaskId has no such state and reads 0 when
    /// unset.
    /// </summary>
    private DateTime? _WhenOccur;

    public virtual string getJavaEntityClassName()
    {
      return "ch.evvirel.peltaren.monomot.comm.datatypes.task.MWCResetTaskRequest";
    }

    public int TaskId
    {
      get
      {
        return this._TaskId;
      }
      set
      {
        base.SetProperty<int>(ref this._TaskId, value, "TaskId");
      }
    }

    public DateTime? WhenOccur
    {
      get
      {
        return this._WhenOccur;
      }
      set
      {
        base.SetProperty<DateTime?>(ref this._WhenOccur, value, "WhenOccur");
      }
    }
  }
}
