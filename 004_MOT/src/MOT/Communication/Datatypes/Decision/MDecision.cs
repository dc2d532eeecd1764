/*
 * Describes one decision choice as a bindable bean with its node ids, names, a notice and its
 * report entries. TextToDisplay picks a label from the two name fields.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;
using static EvviRel.AppBase.MApplication;
using EvviRel.AppBase.Utils;

namespace MOT.Communication.Datatypes.Decision
{
  public class MDecision : BindableBase, IBean
  {
    bool _ChoosenNode;
    int _DecisionId;
    string _DecisionName;
    string _LinkName;
    int _NextNodeId;
    int _NodeId;
    string _NodeName;
    string _Notice;
    /// <summary>
    /// Stays null until a list is assigned, so callers reading Reports must handle null.
    /// </summary>
    List<MDecisionReport> _Reports;
    int _TaskId;

    /// <summary>
    /// Marked transient and has no setter; it is derived from DecisionName and NodeName on each
    /// read.
    /// </summary>
    [TransientAttribute]
    public string TextToDisplay
    {
      get
      {
        // IsNullOrEmpty is an extension method, so a null DecisionName is checked here and does
        // not throw.
        if (!DecisionName.IsNullOrEmpty())
        {
          return DecisionName;
        }
        // Reached when DecisionName is null or "". For example, DecisionName "" and NodeName
        // "Approve" give "Approve". NodeName itself may be null, and then the label is null.
        return NodeName;
      }
    }

    /// <summary>
    /// Virtual, so a derived type can report its own Java class name.
    /// </summary>
    public virtual string getJavaEntityClassName()
    {
      return "ch.evvirel.mlogistics.monomot.comm.datatypes.decision.MDecision";
    }

    public bool ChoosenNode
    {
      get { return _ChoosenNode; }
      set { SetProperty(ref _ChoosenNode, value, nameof(ChoosenNode)); }
    }

    public int DecisionId
    {
      get { return _DecisionId; }
      set { SetProperty(ref _DecisionId, value, nameof(DecisionId)); }
    }

    public string DecisionName
    {
      get { return _DecisionName; }
      set { SetProperty(ref _DecisionName, value, nameof(DecisionName)); }
    }

    public string LinkName
    {
      get { return _LinkName; }
      set { SetProperty(ref _LinkName, value, nameof(LinkName)); }
    }

    public int NextNodeId
    {
      get { return _NextNodeId; }
      set { SetProperty(ref _NextNodeId, value, nameof(NextNodeId)); }
    }

    public int NodeId
    {
      get { return _NodeId; }
      set { SetProperty(ref _NodeId, value, nameof(NodeId)); }
    }

    public string NodeName
    {
      get { return _NodeName; }
      set { SetProperty(ref _NodeName, value, nameof(NodeName)); }
    }

    public string Notice
    {
      get { return _Notice; }
      set { SetProperty(ref _Notice, value, nameof(Notice)); }
    }

    public List<MDecisionReport> Reports
    {
      get { return _Reports; }
      set { SetProperty(ref _Reports, value, nameof(Reports)); }
    }

    public int TaskId
    {
      get { return _TaskId; }
      set { SetProperty(ref _TaskId, value, nameof(TaskId)); }
    }
  }
}
