/*
 * Groups a list of MDecision choices under a title in a bindable bean. getJavaEntityClassName
 * returns the paired Java class name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Decision
{
  public class MDecisionNode : BindableBase, IBean
  {
    /// <summary>
    /// Stays null until assigned.
    /// </summary>
    List<MDecision> _Decisions;
    string _Title;

    public virtual string getJavaEntityClassName()
    {
      return "ch.evvirel.mlogistics.monomot.comm.datatypes.decision.MDecisionNode";
    }

    public List<MDecision> Decisions
    {
      get { return _Decisions; }
      set { SetProperty(ref _Decisions, value, nameof(Decisions)); }
    }

    public string Title
    {
      get { return _Title; }
      set { SetProperty(ref _Title, value, nameof(Title)); }
    }
  }
}
