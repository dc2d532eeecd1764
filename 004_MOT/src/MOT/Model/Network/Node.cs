/*
 * Node wraps an INode data object and passes most of its properties straight through, adding typed
 * Type and State values, a resolved chosen node, and successor and out-link arrays that
 * NetworkManager fills on first read and caches. Setting State or Choose marks the data object
 * Changed only when the stored value actually differs. IncomingLinks and OutgoingLinks are
 * assigned from outside and start out empty. NodeUtils adds extension methods that read named
 * entries from the data object's Parameters list as text, bool or int, falling back to a default
 * when an entry is missing.
 */
using EvviRel.AppBase.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Report;

namespace MOT.Model.Network
{
	public class Node
	{
		/// <summary>
		/// Shared empty array, so every new node starts with non-null link arrays and
		/// GetOutgoingLink can enumerate them without a null check.
		/// </summary>
		private static NodeLink[] EMPTY_LINK_ARRAY = new NodeLink[0];
		public INode NodeDt { get; private set; }
		public int Id { get {
				return NodeDt.Id;
			}}
		public int NodeId { get {
				return NodeDt.NodeId;
			}}
		public string Name { get {
				return NodeDt.Name;
			}}
		public bool AutoComplete { get {
				return NodeDt.AutoComplete;
			}}
		public bool AutoStartPlugin { get {
				return NodeDt.AutoStartPlugin;
			}}
		public int? AutomaticChosenNodeId { get {
				return NodeDt.AutomaticChosenNodeId;
			}}
		public int? ChooseId { get {
				return NodeDt.ChooseId;
			}}
		public string Description { get {
				return NodeDt.Description;
			}}
		/// <summary>
		/// Returns null only when both Form and AdditionalForms are null. Otherwise it builds a new
		/// list with Form first, so inserting does not touch AdditionalForms; for example, Form F
		/// with additional forms [A, B] gives [F, A, B].
		/// </summary>
		public List<IForm> AllForms {
			get {
				if (Form == null && AdditionalForms == null)
					return null;
				List<IForm> allForms = AdditionalForms.OrEmptyIfNull().ToList();
				if (Form != null)
					allForms.Insert(0, Form);
				return allForms;
			}
		}
		/// <summary>
		/// Counts the forms without building a list; Form F plus two additional forms gives 3.
		/// Where AllForms returns null, this returns 0.
		/// </summary>
		public int AllFormsCount { get {
				int allFormsCount = 0;
				if (Form != null)
					allFormsCount++;
				allFormsCount += AdditionalForms.OrEmptyIfNull().Count();
				return allFormsCount;
			}
		}
		public IForm Form { get {
				return NodeDt.Form;
			}}
		public List<IForm> AdditionalForms { get {
				return NodeDt.AdditionalForms;
			}}
		public string LocalizedText { get {
				return NodeDt.LocalizedText;
			}}
		public bool Milestone { get  {
				return NodeDt.Milestone;
			}}
		public string MilestoneName { get {
				return NodeDt.MilestoneName;
			}}
		public string PlugIn { get {
				return NodeDt.PlugIn;
			}}

		public bool Looping { get {
				return NodeDt.Looping;
			}
			set{ NodeDt.Looping = value; }
		}
		/// <summary>
		/// The getter converts the stored TypeName text through NodeType's implicit conversion,
		/// which throws on a name it does not know. The setter stores the type's Name.
		/// </summary>
		public NodeType Type { 
			get {
				return (NodeType)NodeDt.TypeName;
			}
			set{ NodeDt.TypeName = value; }
		}
		public NodeState State { 
			get {
				return (NodeState)NodeDt.StateName;
			}
			set{ 
				// The comparison is made on names, and Changed is only ever set here, never
				// cleared.
				if((string)value != NodeDt.StateName)
					NodeDt.Changed = true;
				NodeDt.StateName = value; 
			}
		}
		public bool IsIdle { get { return NodeState.IDLE == State; } }
		public bool IsActive { get { return NodeState.ACTIVE == State; } }
		public bool IsCompleted { get { return NodeState.COMPLETED == State; } }
		public bool IsDisabled { get { return NodeState.DISABLED == State; } }
		/// <summary>
		/// Among the defined node types only DECISION has the Fork flag, so this is true just for
		/// decision nodes.
		/// </summary>
		public bool IsForkNode { get { return Type.Fork; } }
		public bool IsStart { get { return NodeType.START == Type; } }
		public bool IsEnd { get { return NodeType.END == Type; } }
		public MSignature Signature { get; set; }
		/// <summary>
		/// Reading resolves ChooseId through Network.GetNode; assigning null clears ChooseId.
		/// </summary>
		public Node Choose { 
			get {
				return NodeDt.ChooseId.HasValue ? Network.GetNode(NodeDt.ChooseId.Value) : null;
			}
			set{
				int? newid = value?.Id;
				if (NodeDt.ChooseId != newid)
					NodeDt.Changed = true;
				NodeDt.ChooseId = newid;
			}
		}
		private Node[] _NextNodes;
		public Node[] NextNodes {
			// Computed by NetworkManager on first read and then cached; assigning null, as
			// ResetChoice does, forces a fresh computation on the next read.
			get { return _NextNodes ?? (_NextNodes = NetworkManager.NextNodes(this)); }
			set { _NextNodes = value; }
		}
		private NodeLink[] _OutLinks;
		public NodeLink[] OutLinks {
			get { return _OutLinks ?? (_OutLinks = NetworkManager.OutLinks(this)); }
			set { _OutLinks = value; }
		}
		/// <summary>
		/// These are separate from the lazily computed OutLinks: other code assigns them, and they
		/// hold the empty array until it does.
		/// </summary>
		public NodeLink[] IncomingLinks { get; set; }
		public NodeLink[] OutgoingLinks { get; set; }
		public Network Network { get; private set; }
		public bool Reachable { get; set; }

		public Node(Network network, INode mNode)
		{
			this.Network = network;
			this.NodeDt = mNode;
			this.IncomingLinks = this.OutgoingLinks = EMPTY_LINK_ARRAY;
		}
		/// <summary>
		/// Clears the chosen node, which marks the node Changed if a choice was set, and drops both
		/// cached arrays so they are rebuilt from NetworkManager on the next read.
		/// </summary>
		public void ResetChoice(bool resetAutomaticDecisionId, bool resetChoosenId) {
			Choose = null;
			NextNodes = null;
			OutLinks = null;
			Looping = false;
			if (resetAutomaticDecisionId)
				NodeDt.AutomaticChosenNodeId = null;
			if (resetChoosenId)
				NodeDt.ChooseId = null;
		}
		public NodeLink GetOutgoingLink(Node end)
		{
			// Matches on the End node reference and returns the first such link, or null when none
			// leads to end.
			return OutgoingLinks.FirstOrDefault(l=>l.End == end);
		}
		public override string ToString(){
			String state = this.Reachable ? "" : "*";
			// Uses the first letter of the type and state names; for example, a Decision node 7 in
			// the Active state named Check that is not reachable prints as D#7:A[Check]*.
			return this.Type.Name.Substring(0, 1) + "#" + Id + ":" + this.State.Name.Substring(0, 1)  + "[" + this.Name + "]" + state;
		}
	}
	public static class NodeUtils{
		public static INodeParameter GetParameter(this Node node, string paramName){
			// The name match is exact and case-sensitive. If several parameters share a name, the
			// first one wins; with no Parameters list or no match, the result is null.
			return node.NodeDt.Parameters == null ? null : node.NodeDt.Parameters.FirstOrDefault(x => paramName.Equals(x.Name));
		}
		public static bool GetParameterAsBool(this Node node, string paramName, bool defaultVal)
		{
			var val = GetParameter(node, paramName);
			if (val == null)
				return defaultVal;
			int intVal = 0;
			// "1" gives true and any other number, such as "0" or "2", gives false. Non-numeric
			// text goes to Convert.ToBoolean, which accepts "true" or "false" in any case, returns
			// false for a null value and throws FormatException for anything else.
			return int.TryParse(val.Value, out intVal)?(intVal == 1): Convert.ToBoolean(val.Value);
		}
		public static int GetParameterAsInt(this Node node, string paramName, int defaultVal)
		{
			var val = GetParameter(node, paramName);
			// Falls back to the default when the parameter is missing, has no value, or is not a
			// whole number, such as "abc" or "3.5".
			if (val == null || val.Value == null)
				return defaultVal;
			int intval;
			if (!int.TryParse(val.Value, out intval))
				return defaultVal;
			return intval;
		}
		public static string GetParameterAsString(this Node node, string paramName)
		{
			var val = GetParameter(node, paramName);
			return val == null ? null : val.Value;
		}
		/// <summary>
		/// Reads the IncidentHide parameter by the same rules as GetParameterAsBool with a default
		/// of false.
		/// </summary>
		public static bool IncidentHide(this Node node)
		{
			if (node.NodeDt.Parameters == null)
				return false;
			INodeParameter param = node.NodeDt.Parameters.FirstOrDefault(x => "IncidentHide".Equals(x.Name));
			if (param == null)
				return false;
			// A numeric value counts as true only when equal to 1; other text is read as "true"
			// or "false".
			int intVal;
			return int.TryParse(param.Value, out intVal) ? (intVal == 1) : Convert.ToBoolean(param.Value);
		}
	}
}
