/*
 * Holds one network as a bindable data object: its nodes, the links between them, groups, node
 * history, tokens and token logs, plus id, state, progress and description fields. Every property
 * stores its value through SetProperty from BindableBase, and getJavaEntityClassName names the
 * Java class this entity corresponds to. The constructor starts each collection empty.
 * OptimizeForServer later prunes NodeList against History, so History must be filled before it is
 * called.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Model.Network;
using EvviRel.AppBase.Utils;

namespace MOT.Communication.Datatypes.Networks
{
	public class MNetwork: BindableBase, IBean, INetwork
	{		
		private Dictionary<string, string> _ClientJSNodeScript;
		private string _Description;
		private List<INodeHistory> _History;
		private int _Id;
		private bool _Ignored;
		private string _LastMilestoneName;
		private List<INetworkGroup> _NetworkGroups;
		private string _NetworkProcessName;
		private int _NetworkStateId;
		private List<INodeLink> _NodeLink;
		private List<INode> _NodeList;
		private string _Progress;
		private string _State;
		private int? _TaskId;
		private List<ITokenLogDt> _TokenLogs;
		private List<ITokenDt> _Tokens;

		/// <summary>
		/// Assigns through the properties so SetProperty runs for each one. Every list and the
		/// script dictionary start empty rather than null, State starts as NetworkState.NEW
		/// converted to string, and NetworkProcessName starts as "None".
		/// </summary>
		public MNetwork()
		{
			Tokens = new List<ITokenDt>();
			TokenLogs = new List<ITokenLogDt>();
			History = new List<INodeHistory>();
			NodeLink = new List<INodeLink>();
			NodeList = new List<INode>();
			NetworkGroups = new List<INetworkGroup>();
			ClientJSNodeScript = new Dictionary<string, string>();
			State = (string)NetworkState.NEW;
			NetworkProcessName = "None";
		}

		/// <summary>
		/// Keeps only the nodes whose NodeId appears in at least one History entry, changing
		/// NodeList in place. For example, History node ids 3, 5, 5 and NodeList ids 1, 3, 5, 7
		/// leave nodes 3 and 5. With no history entries, every node is removed.
		/// </summary>
		public void OptimizeForServer()
		{
			// A set collapses repeated node ids and gives constant-time lookups for the RemoveAll
			// below.
			var historyNodes = new HashSet<int>();
			foreach (var h in History.OrEmptyIfNull())
			{
				historyNodes.Add(h.NodeId);
			}

			NodeList.RemoveAll(x => !historyNodes.Contains(x.NodeId));
		}
		
		/// <summary>
		/// Returns a fixed Java class name; it is virtual so subclasses can report their own.
		/// </summary>
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MNetwork";
		}



		public Dictionary<string, string> ClientJSNodeScript
		{
		   get { return _ClientJSNodeScript; }
		   set { SetProperty(ref _ClientJSNodeScript, value); }
		}


		public string Description
		{
		   get { return _Description; }
		   set { SetProperty(ref _Description, value); }
		}


		public List<INodeHistory> History
		{
		   get { return _History; }
		   set { SetProperty(ref _History, value); }
		}


		public int Id
		{
		   get { return _Id; }
		   set { SetProperty(ref _Id, value); }
		}


		public bool Ignored
		{
		   get { return _Ignored; }
		   set { SetProperty(ref _Ignored, value); }
		}


		public string LastMilestoneName
		{
		   get { return _LastMilestoneName; }
		   set { SetProperty(ref _LastMilestoneName, value); }
		}


		public List<INetworkGroup> NetworkGroups
		{
		   get { return _NetworkGroups; }
		   set { SetProperty(ref _NetworkGroups, value); }
		}


		public string NetworkProcessName
		{
		   get { return _NetworkProcessName; }
		   set { SetProperty(ref _NetworkProcessName, value); }
		}


		public int NetworkStateId
		{
		   get { return _NetworkStateId; }
		   set { SetProperty(ref _NetworkStateId, value); }
		}


		[Transient(DBTransient=false)]
		public List<INodeLink> NodeLink
		{
		   get { return _NodeLink; }
		   set { SetProperty(ref _NodeLink, value); }
		}


		public List<INode> NodeList
		{
		   get { return _NodeList; }
		   set { SetProperty(ref _NodeList, value); }
		}


		public string Progress
		{
		   get { return _Progress; }
		   set { SetProperty(ref _Progress, value); }
		}


		public string State
		{
		   get { return _State; }
		   set { SetProperty(ref _State, value); }
		}


		public int? TaskId
		{
		   get { return _TaskId; }
		   set { SetProperty(ref _TaskId, value); }
		}


		[Transient(DBTransient=false)]
		public List<ITokenLogDt> TokenLogs
		{
		   get { return _TokenLogs; }
		   set { SetProperty(ref _TokenLogs, value); }
		}


		[Transient(DBTransient=false)]
		public List<ITokenDt> Tokens
		{
		   get { return _Tokens; }
		   set { SetProperty(ref _Tokens, value); }
		}}

}
