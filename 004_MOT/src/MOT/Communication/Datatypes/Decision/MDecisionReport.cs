/*
 * Describes one report tied to a decision: its name, a numeric type and whether it is mandatory.
 * Each field is held in a bindable property.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Decision
{
  public class MDecisionReport : BindableBase, IBean
  {
    bool _Mandatory;
    string _ReportName;
    int _ReportType;

    /// <summary>
    /// Virtual, so a derived type can return its own Java class name.
    /// </summary>
    public virtual string getJavaEntityClassName()
    {
      return "ch.evvirel.mlogistics.monomot.comm.datatypes.decision.MDecisionReport";
    }

    public bool Mandatory
    {
      get { return _Mandatory; }
      set { SetProperty(ref _Mandatory, value, nameof(Mandatory)); }
    }

    public string ReportName
    {
      get { return _ReportName; }
      set { SetProperty(ref _ReportName, value, nameof(ReportName)); }
    }

    public int ReportType
    {
      get { return _ReportType; }
      set { SetProperty(ref _ReportType, value, nameof(ReportType)); }
    }
  }
}
