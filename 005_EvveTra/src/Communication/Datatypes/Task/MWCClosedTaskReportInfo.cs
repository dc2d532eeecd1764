/*
 * Holds one report entry of a closed task as change-notifying properties. Each setter hands its
 * backing field, the new value and its own property name to the inherited SetProperty.
 * DestinationStatusLabel turns the numeric destination status into display text. A virtual method
 * returns a fixed Java entity class name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.ViewModel;
using System;

namespace EvveTra.Communication.Datatypes.Task
{
  public class MWCClosedTaskReportInfo : BindableBase, IBean
  {
    private DateTime? _CreationDate;

    private int _DestinationStatus;

    private bool _PrintReady;

    private bool _Printable;

    private bool _PrintedOnce;

    private int _ReportId;

    private int _ReportTemplateId;

    private string _ReportTemplateName;

    /// <summary>
    /// Computed on every read by casting DestinationStatus to TaskStatus and calling AsString on
    /// the result. Nothing is stored, and the private setter discards any value written to it.
    /// </summary>
    public string DestinationStatusLabel
    {
      get
      {
        return ((TaskStatus) this.DestinationStatus).AsString();
      }
      private set
      {
      }
    }

    /// <summary>
    /// Virtual, so a derived type can report its own name; here it is a constant string, not taken
    /// from the runtime type.
    /// </summary>
    public virtual string getJavaEntityClassName()
    {
      return "ch.evvirel.peltaren.monomot.comm.datatypes.task.MWCClosedTaskReportInfo";
    }

    public DateTime? CreationDate
    {
      get
      {
        return this._CreationDate;
      }
      set
      {
        base.SetProperty<DateTime?>(ref this._CreationDate, value, "CreationDate");
      }
    }

    /// <summary>
    /// Kept as a plain int rather than a TaskStatus. A value with no matching enum member still
    /// casts without error in DestinationStatusLabel.
    /// </summary>
    public int DestinationStatus
    {
      get
      {
        return this._DestinationStatus;
      }
      set
      {
        base.SetProperty<int>(ref this._DestinationStatus, value, "DestinationStatus");
      }
    }

    public bool PrintReady
    {
      get
      {
        return this._PrintReady;
      }
      set
      {
        base.SetProperty<bool>(ref this._PrintReady, value, "PrintReady");
      }
    }

    public bool Printable
    {
      get
      {
        return this._Printable;
      }
      set
      {
        base.SetProperty<bool>(ref this._Printable, value, "Printable");
      }
    }

    public bool PrintedOnce
    {
      get
      {
        return this._PrintedOnce;
      }
      set
      {
        base.SetProperty<bool>(ref this._PrintedOnce, value, "PrintedOnce");
      }
    }

    public int ReportId
    {
      get
      {
        return this._ReportId;
      }
      set
      {
        base.SetProperty<int>(ref this._ReportId, value, "ReportId");
      }
    }

    public int ReportTemplateId
    {
      get
      {
        return this._ReportTemplateId;
      }
      set
      {
        base.SetProperty<int>(ref this._ReportTemplateId, value, "ReportTemplateId");
      }
    }

    public string ReportTemplateName
    {
      get
      {
        return this._ReportTemplateName;
      }
      set
      {
        base.SetProperty<string>(ref this._ReportTemplateName, value, "ReportTemplateName");
      }
    }
  }
}
