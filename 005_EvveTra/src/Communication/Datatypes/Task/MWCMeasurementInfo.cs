/*
 * Describes one measurement for a task. Date, payload and task id go through SetProperty, while
 * Status, SarText and MeasurePayload are plain auto-properties.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;

namespace EvveTra.Communication.Datatypes.Task
{
  public class MWCMeasurementInfo : BindableBase, IBean
  {
    private DateTime? _MeasureDate;

    private string _Payload;

    /// <summary>
    /// Reads 0 until a value is assigned.
    /// </summary>
    private int _TaskId;

    /// <summary>
    /// Auto-properties skip SetProperty, so assigning Status, SarText or MeasurePayload reports no
    /// change. MeasurePayload is stored apart from Payload.
    /// </summary>
    public string Status { get; set; }

    public string SarText { get; set; }

    public string MeasurePayload { get; set; }

    public virtual string getJavaEntityClassName()
    {
      return "ch.evvirel.peltaren.monomot.comm.datatypes.task.MWCMeasurementInfo";
    }

    public DateTime? MeasureDate
    {
      get
      {
        return this._MeasureDate;
      }
      set
      {
        base.SetProperty<DateTime?>(ref this._MeasureDate, value, "MeasureDate");
      }
    }

    public string Payload
    {
      get
      {
        return this._Payload;
      }
      set
      {
        base.SetProperty<string>(ref this._Payload, value, "Payload");
      }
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
  }
}
