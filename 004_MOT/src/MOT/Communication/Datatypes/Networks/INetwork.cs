/*
 * Contract for a process network, optionally tied to a task id. It holds nodes and links, node
 * groups, tokens and their logs, visit history, state and progress strings, and a
 * ClientJSNodeScript map keyed by string.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MOT.Communication.Datatypes.Form;

namespace MOT.Communication.Datatypes.Networks
{
	public interface INetwork
	{
		int? TaskId { get; set; }

		List<INodeHistory> History { get; set; }

		int Id { get; set; }

		bool Ignored { get; set; }

		string LastMilestoneName { get; set; }

		string NetworkProcessName { get; set; }

		int NetworkStateId { get; set; }

		List<INodeLink> NodeLink { get; set; }

		List<INode> NodeList { get; set; }

		string Progress { get; set; }

		string State { get; set; }

		List<ITokenLogDt> TokenLogs { get; set; }

		List<ITokenDt> Tokens { get; set; }

		List<INetworkGroup> NetworkGroups { get; set; }

        Dictionary<string, string> ClientJSNodeScript { get; set; }
	}
}
