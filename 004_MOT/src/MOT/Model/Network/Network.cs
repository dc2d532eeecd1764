/*
 * Turns a network data object into a linked runtime graph. The constructor wraps each data node in
 * a Node keyed by id and builds NodeLinks between them. It then gives each node its outgoing and
 * incoming link arrays, fills null token, log, state and history collections with defaults, and
 * wraps the stored tokens and logs. AddToken and the token-based AddTokenLog write to both the
 * data lists and the wrapper lists, numbering new entries as the current maximum plus one. Lookups
 * by id, number or sequence use the dictionary indexer or First, so a missing key throws.
 */
using System.Collections.Generic;
using System.Linq;
using MOT.Communication.Datatypes.Networks;
using MOT.Communication.Datatypes.Task;
using MOT.ContextMap;
using MOT.Model.Network.Progress;

namespace MOT.Model.Network
{
	/**
	 * Every {@link TaskInfo} is associated with exactly one Network.
	 * The network keeps basically everything which belongs to one {@link Task}.
	 */
	public class Network : IContextProvider
	{
		public INetwork NetworkDt { get; private set; }

		public NetworkState State
		{
			// Reads and writes go straight through to NetworkDt, so this property and the data
			// object always agree.
			get => NetworkDt.State;
			set => NetworkDt.State = value;
		}
        public Dictionary<int, Node> NodeMap { get; private set; }
		public Node[] Nodes { get; private set; }
		public NodeLink[] Links { get; private set; }
		public Node Start { get; private set; }
		public Node End { get; private set; }
		public NetworkProgress NetworkProgress { get; private set; }
		public bool IsNew => NetworkState.NEW == State;
		public bool IsActive => NetworkState.ACTIVE == State;
		public bool IsCompleted => NetworkState.COMPLETED == State;
		public List<Token> Tokens = new List<Token>();
		public List<TokenLog> TokenLogs = new List<TokenLog>();

		public BaseContextProvider Context { get; private set; }
        public MTask Task { get; private set; }

        public Network(INetwork mNetwork, MTask task = null)
		{
			NetworkDt = mNetwork;
            Task = task;
            // This is a direct cast: Progress must be a NetworkProgress or null, or construction
            // fails.
            NetworkProgress = (NetworkProgress)NetworkDt.Progress;

			NodeMap = new Dictionary<int, Node>();

			foreach (INode n in NetworkDt.NodeList)
			{
				Node node = new Node(this, n);

				// Dictionary.Add throws if two data nodes share an Id.
				NodeMap.Add(n.Id, node);

				node.Type = n.TypeName;
				node.State = n.StateName;
				n.Changed = false;
				// If several nodes report IsStart or IsEnd, the last one seen wins. If none do,
				// Start or End stays null.
				if (node.IsStart)
				{
					Start = node;
				}
				if (node.IsEnd)
				{
					End = node;
				}

			}

			Nodes = NodeMap.Values.ToArray();

			// Both endpoints are looked up in NodeMap, so a link that names an unknown node id
			// throws KeyNotFoundException.
			Links = NetworkDt.NodeLink.Select(l =>
					new NodeLink(
						l,
						NodeMap[l.StartNodeId],
						NodeMap[l.EndNodeId],
						l.TypeName
					)
				).ToArray();

			// Only nodes that start at least one link get OutgoingLinks assigned here. The same
			// holds for IncomingLinks below.
			foreach (var startGroup in Links.GroupBy(l => l.Start))
			{
				startGroup.Key.OutgoingLinks = startGroup.ToArray();
			}

			foreach (var endGroup in Links.GroupBy(l => l.End))
			{
				endGroup.Key.IncomingLinks = endGroup.ToArray();
			}

			// These defaults are set before the Select calls and before any later Add, which need
			// non-null lists.
			if (NetworkDt.Tokens == null)
				NetworkDt.Tokens = new List<ITokenDt>();
			if (NetworkDt.TokenLogs == null)
				NetworkDt.TokenLogs = new List<ITokenLogDt>();
			if (NetworkDt.State == null)
				NetworkDt.State = NetworkState.NEW;
            if (NetworkDt.History == null)
                NetworkDt.History = new List<INodeHistory>();

            Tokens = NetworkDt.Tokens.Select(t => new Token(this, t)).ToList();
			TokenLogs = NetworkDt.TokenLogs.Select(l => new TokenLog(this, l)).ToList();
			State = NetworkDt.State;

            // The context name joins the state id with an optional task id. For example,
            // NetworkStateId 5 and task Id 12 give "Network_5_Task12".
            Context = new BaseContextProvider("Network_" + NetworkDt.NetworkStateId + (task != null ? "_Task"+task.Id : ""));
        }

		public Node GetNode(int id)
        {
			return NodeMap[id];
		}

		/// <summary>
		/// Searches by N, the per-network token number. GetTokenById searches by Id instead. Both
		/// throw InvalidOperationException when nothing matches.
		/// </summary>
		public Token GetToken(int n)
        {
			return Tokens.First(t => t.N == n);
		}

		public Token GetTokenById(int id)
        {
			return Tokens.First(t => t.Id == id);
		}

		public TokenLog GetTokenLog(int seq)
        {
			return TokenLogs.First(l => l.Seq == seq);
		}

		/// <summary>
		/// Flags only the most recent MNodeHistoryStatus entry in History. Nothing happens when
		/// there is none.
		/// </summary>
		public void AddSnapshot()
		{
            var last = NetworkDt.History.Where(h => h is MNodeHistoryStatus).Cast<MNodeHistoryStatus>().LastOrDefault();
			if (last != null)
			{
				last.Snapshot = true;
			}
		}

		public void AddHistory(MNodeHistory history)
		{
			NetworkDt.History.Add(history);
		}

		/// <summary>
		/// Ignores deleted logs and keeps the matching log with the highest Seq. Returns null when
		/// the token has no live log.
		/// </summary>
		public TokenLog GetLastTokenLog(Token token)
        {
			TokenLog last = null;
            foreach(var iter in TokenLogs)
            {
                if (iter.Deleted) continue;


				if (iter.Token == token)
				{
					if (last == null || last.Seq < iter.Seq)
					{
						last = iter;
					}
				}
			}

			return last;
		}

		public Token AddToken(Node node)
        {
			if (node == null) throw new System.Exception("passed node is null.");

			List<ITokenDt> tokens = NetworkDt.Tokens;
			// For example, existing N values 1, 2 and 5 give 6, and an empty list gives 1. Gaps
			// are never reused.
			int n = tokens.Any() ? tokens.Max(t => t.N) + 1 : 1;
			MTokenDt tokenDt = new MTokenDt { NodeIndex = node.Id, N = n, State = TokenState.NEW, Rewind = false };
			tokens.Add(tokenDt);

			// The same token is added to NetworkDt.Tokens and to the wrapper list, keeping the two
			// in step.
			Token token = new Token(this, tokenDt);
			Tokens.Add(token);

			return token;
		}
        
		public TokenLog AddTokenLog(Token token)
        {
			if (token == null) throw new System.Exception("passed token is null.");

			List<ITokenLogDt> logs = NetworkDt.TokenLogs;
			// Numbered like tokens: the maximum Seq over all logs plus one, counting deleted ones,
			// or 1 when the list is empty.
			int seq = logs.Any() ? logs.Max(l => l.Seq) + 1 : 1;
			MTokenLogDt logDt = new MTokenLogDt
            {
                NodeIndex = token.Node.Id,
                TokenId = token.Id,
                Seq = seq,
                Deleted = false
			};
			logs.Add(logDt);

			TokenLog log = new TokenLog(this, logDt);
			TokenLogs.Add(log);

			return log;
		}
        
        /// <summary>
        /// This overload adds only to the wrapper list, not to NetworkDt.TokenLogs.
        /// </summary>
        public void AddTokenLog(TokenLog tokenLog)
        {
            if (tokenLog == null) throw new System.Exception("passed tokenLog is null.");
            TokenLogs.Add(tokenLog);
        }

		public Node[] GetActiveNodes()
        {
            return GetNodes(NodeState.ACTIVE);
		}

		public Node[] GetNodes(NodeState state)
        {
			return Nodes.Where(n => n.State == state).ToArray();
		}

		/// <summary>
		/// Returns null, not an empty list, when the network defines no groups. Otherwise it
		/// returns every group whose Nodes contain this node's Id.
		/// </summary>
		public List<INetworkGroup> GetGroupsForNode(Node node)
		{
			if (NetworkDt.NetworkGroups == null)
				return null;


			return
				NetworkDt.NetworkGroups.Where(x => x.Nodes.Contains(node.Id))
					.ToList();

		}

		public string GetJSScript(Node n, string scriptType)
		{
            string value;
            // The key is the node Name and the script type joined by "|", for example "A|init".
            // Returns null when no script is stored for that key.
            if (NetworkDt.ClientJSNodeScript.TryGetValue(n.Name + "|" + scriptType, out value)) return value;
            return null;
		}

        public IContext GetContext()
        {
            return Context;
        }
    }

}
