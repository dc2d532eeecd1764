/*
 * NodeLink joins an INodeLink data object to its start node, its end node and a link type. When
 * the link carries no name or localized text of its own, its display text falls back to the end
 * node's. NodeLinkType is a fixed set of named link kinds, convertible to and from their names.
 */
using System;
using MOT.Communication.Datatypes.Networks;

namespace MOT.Model.Network
{
	public class NodeLink
	{
		public INodeLink Link { get; private set; }
		public String Name
		{
			get
			{
				return this.Link.Name;
			}
		}
		public string LocalizedText { get {
				// Tries the link's localized text, then the end node's localized text, then the
				// link name, then the end node's name. A link with none of its own text, ending at
				// a node with no localized text and named Review, shows Review.
				return ChooseLocalizedName == null ? ChooseName : ChooseLocalizedName;
			}
		}
		public string ChooseName { get {
				return Name == null ? End.Name : Name;
			}
		}
		public string ChooseLocalizedName { get {
				return Link.LocalizedText == null ? End.LocalizedText : Link.LocalizedText;
			}
		}
		public Node Start { get; private set; }
		public Node End { get; private set; }
		public NodeLinkType Type { get; private set; }
		public NodeLink(INodeLink link, Node start, Node end, NodeLinkType type)
		{
			this.Link = link;
			this.Start = start;
			this.End = end;
			this.Type = type;
		}
		public override string ToString(){
			return "Link"+ this.Type + "[" + this.Start + "->" + this.End + "]";
		}
	}
	public class NodeLinkType
	{
		public String Name{
			get;
			private set;
		}
		/// <summary>
		/// Of the four defined kinds, only WAIT has Activation false and only LOOP has Loop true.
		/// </summary>
		public bool Activation{
			get;
			private set;
		}
		public bool Loop{
			get;
			private set;
		}
		public NodeLinkType(String name, bool activation, bool loop)
		{
			this.Name = name;
			this.Activation = activation;
			this.Loop = loop;
		}

		public static readonly NodeLinkType
			NORMAL     = new NodeLinkType("Normal", true, false),
			LOOP       = new NodeLinkType("Loop", true, true),
			ACTIVATION = new NodeLinkType("Activation", true, false),
			WAIT 	   = new NodeLinkType("Wait", false, false);

		public static readonly NodeLinkType[] VALUES = 
			{ NORMAL, LOOP, ACTIVATION, WAIT };

		public static NodeLinkType ValueOf(string type)
		{
			// Matching is exact and case-sensitive. An unknown name throws, and a null name fails
			// on the Equals call.
			foreach(NodeLinkType t in VALUES)
			{
				if(type.Equals(t.Name))
				return t;
			}
			throw new Exception("Unknow NodeLinkType: " + type);
		}

		/// <summary>
		/// Because the conversion is implicit, assigning an unrecognised string where a
		/// NodeLinkType is expected throws at that point.
		/// </summary>
		public static implicit operator NodeLinkType(string type)
		{
			return ValueOf(type);
		}

		public static implicit operator string(NodeLinkType type)
		{
			return type.Name;
		}
	}
}
