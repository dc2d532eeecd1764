/*
 * Runs a workflow network's node state machine by turning public calls such as Activate, Complete
 * and ResurrectNode into a queue of NodeEvents. DoEvents drains that queue in order, and each
 * handler may append follow-up events such as CompleteNode, CheckNexts, Activate or Restart.
 * Forward state changes made by the handlers go through SetState, which appends a status entry to
 * the network history. RewindState later walks that history backwards to undo those changes, along
 * with decisions and milestones. Fork nodes can choose a successor automatically through
 * JavaScript hooks, each run in a fresh Jint engine. Subclasses supply the activation rules,
 * completion detection, backward navigation and CheckNexts handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Networks;
using MOT.ContextMap;
using MOT.Model.Network.Events;
using MOT.ViewModel.Forms.Script;
using MOT.ViewModel.Networks.Adapter;

using Jint;

using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utilities;

using EvviRel.AppBase.Utils;
using Log = EvviRel.AppBase.Log;

namespace MOT.Model.Network.Progress
{
    /// <summary>
    /// Implementation of <see cref="INetworkProgressEngine"/>
    /// </summary>
    public abstract class NetworkProgressEngine : INetworkProgressEngine
    {
        /// <summary>
        /// SetDecision calls this with the chosen node as start and the decision node as target,
        /// and stores the result in Looping.
        /// </summary>
        public abstract bool Active(Node start, Node target);

        /// <summary>
        /// Checked after every successful node completion; a true result makes CompleteNetwork run
        /// inside the same event cascade.
        /// </summary>
        public abstract bool IsNetworkCompleted(Network network);

        /// <summary>
        /// Used by Activate(Node) as a guard before anything is queued, and by the Restart handler
        /// to decide whether a restarted node is activated again.
        /// </summary>
        public abstract bool IsActivable(Node node);

        /// <summary>
        /// ReActivateNetwork calls this with step 1 and stopOnStart false after the end node has
        /// been de-completed.
        /// </summary>
        public abstract BackResult Back(Network network, int step, bool stopOnStart);

        public abstract void Activate(Network network);

        /// <summary>
        /// Receives the CheckNexts event queued by a completed node; any events it appends to the
        /// list are processed in the same DoEvents loop.
        /// </summary>
        protected abstract void Handle(CheckNexts e, List<NodeEvent> events);

        public void Activate(Node node)
        {
            // The guard runs before DoEvents, so a refused activation takes no snapshot.
            if (!IsActivable(node)) { throw new Exception("Node is not activable: " + node); }
            DoEvents(new Activate(node));
        }

        public void Complete(Node node)
        {
            // No checks happen here; the CompleteNode handler applies them after the snapshot has
            // already been taken.
            DoEvents(new CompleteNode(node));
        }

        /// <summary>
        /// Set the network as ignored
        /// </summary>
        /// <param name="network">The network</param>
        /// <param name="reasonCode">The reason for ignoring the network</param>
        public void IgnoreNetwork(Network network, string reasonCode)
        {
            Log.Logger.info("Ignore Network : " + network.NetworkDt.NetworkProcessName);
            // The abort entry records the reason code in the history; the context is then erased,
            // as CompleteNetwork also does.
            network.NetworkDt.History.Add(new MNetworkHistoryAbort() { AbortCode = reasonCode, TimeStamp = DateTime.Now});
            network.NetworkDt.Ignored = true;
            network.GetContext().Erase();
        }

        protected void DoEvents(NodeEvent ev)
        {
            // One snapshot is taken per public call, before the first event runs, so a whole
            // cascade of follow-up events falls under a single snapshot.
            ev.Node.Network.AddSnapshot();
            List<NodeEvent> events = new List<NodeEvent>();
            events.Add(ev);
            DoEvents(events);
        }

        #region event handling

        /// <summary>
        /// Handle all the events
        /// </summary>
        private void DoEvents(List<NodeEvent> events)
        {
            // The list is used as a FIFO queue, and handlers usually append to its end. An
            // exception from any handler leaves this loop and drops the remaining events, while
            // state changes already made stay in place.
            while (events.Any())
            {
                NodeEvent evt = events[0];
                events.RemoveAt(0);

                Handle(evt, events);
            }
        }

        /// <summary>
        /// Dispatch the events
        /// </summary>
        private void Handle(NodeEvent e, List<NodeEvent> events)
        {
            Log.Logger.info("NetwrokManager event: " + e);
            // Dispatch is by runtime type to the typed overloads; an event of any other type
            // throws.
            if (e is Activate _) { Handle((Activate)e, events); return; }
            else if (e is ReActivate) { Handle((ReActivate)e, events); return; }
            else if (e is CompleteNode) { Handle((CompleteNode)e, events); return; }
            else if (e is CheckNexts) { Handle((CheckNexts)e, events); return; }
            else if (e is Restart) { Handle((Restart)e, events); return; }
            else if (e is DeActivate) { Handle((DeActivate)e, events); return; }
            else if (e is DeCompleteNode) { Handle((DeCompleteNode)e, events); return; }

            else throw new Exception("Event not handled: " + e.GetType().Name);
        }

        #region Handle Eevents

        protected virtual void Handle(Activate e, List<NodeEvent> events)
        {
            Node node = e.Node;
            // Activation requires IDLE; re-entering from a final state goes through ReActivate
            // instead.
            if (!node.IsIdle) { throw new Exception("Node is not idle: " + node); }

            SetState(node, NodeState.ACTIVE);

            // A fork node's previous choice is reset before its activation hook runs.
            if (node.IsForkNode)
            {
                ActivateReactivateAutomaticDecision(node);
            }
            // MotOnActive runs after the ACTIVE status entry has been recorded; when no script
            // exists, ExecuteScript returns null without creating an engine.
            String activeJS = node.Network.GetJSScript(node, "MotOnActive");
            ExecuteScript(activeJS, node.Network.Context, node.Network.Task);

            // Auto-completing nodes skip the automatic decision; for other fork nodes a decision
            // may queue the completion instead.
            if (node.AutoComplete) 
            { 
                events.Add(new CompleteNode(node));
            }
            else
            {
                if (node.IsForkNode)
                {
                    performAutomaticDecision(node, events);
                }
            }
        }
        private void performAutomaticDecision(Node node, List<NodeEvent> events)
        {
            String decisionJS = node.Network.GetJSScript(node, "MotCanComplete");
            // The decision proceeds when there is no MotCanComplete script, or an empty one, or
            // when that script returns true.
            if (decisionJS.IsNullOrEmpty() || canCompleteNodeJS(node))
            {
                executeAutomaticDecisionJS(node);
                // Only a non-null, non-negative id selects a successor; otherwise nothing is
                // queued and the node stays active.
                if (node.AutomaticChosenNodeId != null && node.AutomaticChosenNodeId >= 0)
                {
                    var chooseNode = node.Network.GetNode(node.AutomaticChosenNodeId.Value);

                    // A fork node with a form never completes automatically, even when a successor
                    // was computed.
                    if (node.Form == null)
                    {
                        this.SetDecision(node, chooseNode);
                        // SetDecision runs first so that Choose is set when the CompleteNode
                        // handler checks it.
                        events.Add(new CompleteNode(node));
                    }
                    else
                    {
                        Log.Logger.info("Automatic Decision rejected  by Form: " + node.Form.FormName);
                    }

                    Log.Logger.info("AutomaticChosenNodeId: " + node.AutomaticChosenNodeId.ToString());
                }
            } else
            {
                Log.Logger.info("Automatic Decision rejected  by script: " + decisionJS);
            }
        }

        private bool executeAutomaticDecisionJS(Node node)
        {
            String decisionJS = node.Network.GetJSScript(node, "MotAutomaticDecision");
            if (decisionJS != null)
            {
                String decision = ExecuteScript(decisionJS, node.Network.Context, node.Network.Task) as String;
                // A link matches when its Name, or its end node's name if the link has none,
                // equals the script's result, and the first match wins. For example, a script
                // returning "Yes" with an unnamed link to a node named "Yes" stores that node's
                // id. With no match, the stored id is left unchanged.
                int? outlinkId = node.OutLinks.FirstOrDefault(l => (l.Name ?? l.End.Name) == decision)?.End?.NodeDt?.Id;
                if (outlinkId != null)
                {
                    node.NodeDt.AutomaticChosenNodeId = outlinkId;
                    return true;
                }
            }
            return false;
        }
         
        private bool canCompleteNodeJS(Node node)
        {
            String decisionJS = node.Network.GetJSScript(node, "MotCanComplete");
            if (decisionJS != null)
            {
                var formData = ExecuteScript(decisionJS, node.Network.Context, node.Network.Task);
                var canComplete = formData as String;
                // ExecuteScript turns the value into text, so a JavaScript true arrives as "True".
                // A result of 1 arrives as "1" and null arrives as "", and both block completion.
                if (canComplete != "True" && canComplete != "true")
                {
                    Log.Logger.info($"canCompleteNodeJS on node {node.Name} : \n\t\t\t\tCompleted not possible. JS {decisionJS} block it!");
                    return false;
                }
            }
            return true;
        }
        private Object ExecuteScript(String JS, BaseContextProvider dataContext, MOT.Communication.Datatypes.Task.MTask task)
        {
            if (JS == null) return null;

            // A new engine is created per script, so no JavaScript state carries over between
            // scripts except through the adapters.
            Engine jsEngine = new Engine();

            SharedContextProvider cache = new SharedContextProvider(task);

            jsEngine.SetValue("PlugIn", MLApplication.MLInstance.MLViewModelFactory.CreatePlugInAdapter(dataContext));
            jsEngine.SetValue("Network", new MLNetworkContextAdapterJS(dataContext));
            jsEngine.SetValue("Util", new UtilJSAdapter(null));
            jsEngine.SetValue("Order", MLApplication.MLInstance.MLViewModelFactory.CreateOrderAdapter(task));
            jsEngine.SetValue("Cache", cache);

            try
            {
                // Wrapping the body in an immediately invoked function lets the script use return
                // to deliver its value.
                String js = "(function () {" + JS + "})()";

                // Appending "" gives a string even when the result is null, so a successful run
                // returns a string.
                String result = jsEngine.Evaluate(js).ToObject() + "";

                // The context is persisted only after a successful evaluation; on failure the
                // error is logged and rethrown without persisting.
                dataContext.Persist();

                return result;
            }
            catch (Exception ex)
            {
                Log.Logger.info("Error executing JS Script: \n" + JS + " \nContext:" + dataContext.ContextName() + "\nTaskId" +  task?.Id+"" ?? "-");
                Log.Logger.error(ex);
                throw;
            }
        }

        protected virtual void Handle(DeActivate e, List<NodeEvent> events)
        {
            Node node = e.Node;
            // Deactivation requires ACTIVE and undoes history back to this node's most recent
            // status entry.
            if (!node.IsActive) { throw new Exception("Node is not active: " + node); }

            RewindState(node);
        }

        protected virtual void Handle(ReActivate e, List<NodeEvent> events)
        {
            Node node = e.Node;
            // Any final state is accepted; the fork's choice is reset before the ACTIVE status
            // entry is written, unlike in the Activate handler.
            if (!node.State.FinalState) { throw new Exception("Node is not in a final state: " + node); }

            if (node.IsForkNode)
            {
                ActivateReactivateAutomaticDecision(node);
            }
            SetState(node, NodeState.ACTIVE);
            String activeJS = node.Network.GetJSScript(node, "MotOnActive");
            ExecuteScript(activeJS, node.Network.Context, node.Network.Task);

            if (node.AutoComplete) 
            {
                events.Add(new CompleteNode(node));
            }
            else
            {
                if (node.IsForkNode)
                {
                    performAutomaticDecision(node, events);
                }
            }
        }
        protected virtual void Handle(CompleteNode e, List<NodeEvent> events)
        {
            Node node = e.Node;
            // MotCanComplete is evaluated before the state checks, so it runs even for a node that
            // is not active. When it blocks, a SilentException ends the whole cascade.
            if (!canCompleteNodeJS(node))
            {
                throw new SilentException("canCompleteNodeJS: Block network progress!");
            }
            if (!node.IsActive) { throw new Exception("Node is not active: " + node); }
            // A fork node needs a chosen successor, set through SetDecision, before it can
            // complete.
            if (node.IsForkNode && node.Choose == null) { throw new Exception("Missing choose node for " + node); }

            SetState(node, NodeState.COMPLETED);
            // CheckNexts is only queued here; it runs after this handler's milestone and
            // network-completion steps.
            events.Add(new CheckNexts(node, true));

            //Setup milestones
            if (node.Milestone)
            {
                Network network = node.Network;

                // The milestone entry stores the previous milestone name before the node's own
                // name becomes current. For example, with "A" current and this node's milestone
                // "B", the entry keeps "A" and "B" becomes current.
                network.AddHistory(new MNodeHistoryMilestone() { NodeId = node.NodeId, NodeIndex = node.Id, TimeStamp = DateTime.Now, MilestoneName = network.NetworkDt.LastMilestoneName });
                network.NetworkDt.LastMilestoneName = node.MilestoneName;
            }

            //4. Check if network is complete
            if (IsNetworkCompleted(node.Network))
            {
                CompleteNetwork(node.Network);
            }
        }

        protected virtual void Handle(DeCompleteNode e, List<NodeEvent> events)
        {
            Node node = e.Node;
            // De-completion requires COMPLETED; the fork's choice is reset before the rewind.
            if (!node.IsCompleted) { throw new Exception("Node is not completed: " + node); }
            if (node.IsForkNode)
            {
                ActivateReactivateAutomaticDecision(node);
            }
            RewindState(node);
        }

        protected virtual void CompleteNetwork(Network network)
        {
            Log.Logger.info("**********************************************************");
            Log.Logger.info("Network: " + network.NetworkDt.NetworkProcessName + " is completed.");
            if (!string.IsNullOrWhiteSpace(network.NetworkDt.LastMilestoneName))
            {
                Log.Logger.info("Milestone: " + network.NetworkDt.LastMilestoneName);
            }
            Log.Logger.info("**********************************************************");

            network.State = NetworkState.COMPLETED;
            // Erasing the context on completion matches IgnoreNetwork.
            network.GetContext().Erase();
        }

        private void Handle(Restart e, List<NodeEvent> events)
        {
            Node node = e.Node;

            // Only completed nodes restart, and the move to IDLE is recorded in the history
            // through SetState.
            if (!node.IsCompleted) { throw new Exception("Node is not completed: " + node); }

            SetState(node, NodeState.IDLE);

            Log.Logger.info("Restarting node :" + node.Id + " - " + node.Name);

            if (IsActivable(node)) { events.Add(new Activate(node)); }

            // Restarts of completed successors go to the front of the queue. For A→B→C all
            // completed, restarting activable A gives [Restart B, Activate A]; then B gives
            // [Restart C, Activate A, Activate B]. Setting IDLE first keeps a cycle from
            // restarting the same node twice.
            events.InsertRange(0, node.NextNodes.Where(n => n.IsCompleted).Select(n => new Restart(n)));
        }

        #endregion
        private void SetState(Node node, NodeState state)
        {
            // Every entry records the old and new state. Completed entries also keep clones of the
            // forms, so RewindState can restore the form later.
            NodeState oldState = node.State;
            node.State = state;

            var historynode = new MNodeHistoryStatus() { NodeId = node.NodeId, NodeIndex = node.Id, TimeStamp = DateTime.Now, NewState = state, OldState = oldState };
            if (NodeState.COMPLETED == state)
            {
                historynode.Form = node.Form != null ? node.Form.Clone() : null;
                historynode.AdditionalForms = node.AdditionalForms != null ? node.AdditionalForms.Clone() : null;
            }
            node.Network.AddHistory(historynode);
        }

        /// <summary>
        /// Walks the history from the newest entry, removing every entry up to and including this
        /// node's latest status entry. Decision entries reset their fork's choice, and milestone
        /// entries restore the previous milestone name. Only this node's state is changed.
        /// </summary>
        private void RewindState(Node node)
        {
            Network network = node.Network;
            List<INodeHistory> history = network.NetworkDt.History;

            Boolean found = false;
            List<INodeHistory> removedHistoryList = new List<INodeHistory>();
            //1. Rewind state
            for (int i = history.Count - 1; i >= 0; i--)
            {
                INodeHistory hist = history[i];
                // The break is checked at the start of the next pass, so the matching status entry
                // is itself removed. If no entry for the node exists, the whole history is
                // removed.
                if (found) { break; }//found the previos setState

                removedHistoryList.Add(hist);
                if (hist is MNodeHistoryDecision)
                {
                    Node decisionNode = network.Nodes.FirstOrDefault(n => n.Id == hist.NodeIndex);
                    if (decisionNode != null) { this.ActivateReactivateAutomaticDecision(decisionNode); }
                } else if (hist is MNodeHistoryMilestone)
                {
                    // The entry being removed is still in the list, so FindMilestone returns its
                    // stored previous name. In the earlier example, that restores "A".
                    network.NetworkDt.LastMilestoneName = this.FindMilestone(history);
                }
                else if (hist is MNodeHistoryStatus)
                {
                    MNodeHistoryStatus setState = (MNodeHistoryStatus)hist;
                    // The stored OldState is converted back into a NodeState.
                    NodeState oldState = NodeState.ValueOf(setState.OldState);
                    if (hist.NodeIndex == node.Id) { node.State = oldState; }//set the oldState

                    found |= hist.NodeIndex == node.Id;
                    // A form stored on a removed status entry of the node being rewound is put
                    // back onto that node.
                    if (setState.Form != null && hist.NodeIndex == node.Id)
                    {
                        // Restores the form that was cloned when the node completed.
                        node.NodeDt.Form = setState.Form;
                    }
                }
            }

            // Removal happens after the loop, so indexes stay valid during the walk and
            // FindMilestone still sees the pending entries.
            foreach (INodeHistory h in removedHistoryList)
            {
                history.Remove(h);
            }
        }

        private String FindMilestone(List<INodeHistory> h)
        {
            // Returns the name from the newest milestone entry, or null when there is none.
            for (int i = h.Count - 1; i >= 0; i--)
            {
                INodeHistory hist = h[i];
                if (hist is MNodeHistoryMilestone)
                {
                    return ((MNodeHistoryMilestone)hist).MilestoneName;
                }
            }
            return null;
        }
        #endregion

        #region  node methods
        public Node[] GetNextNodes(Node node)
        {
            // Null links and links whose type does not activate are skipped; the result is the end
            // nodes of the remaining links.
            return node.OutLinks.Where(n => n != null && n.Type.Activation).Select(n => n.End).ToArray();
        }

        public NodeLink[] GetOutLinks(Node node)
        {
            // A completed, non-looping fork with a choice exposes only the link to the chosen
            // node; any other node exposes all of its outgoing links.
            if (node.IsCompleted && node.IsForkNode && !node.Looping && node.ChooseId != null)
            {
                return new NodeLink[] { node.GetOutgoingLink(node.Choose) };
            } else
            {
                return node.OutgoingLinks;
            }
        }

        public void ComputeRechables(Network network)
        {
            // Every flag is cleared before marking, so nodes no longer reachable lose the flag;
            // DisableAndEnable relies on these flags.
            foreach (Node n in network.Nodes) { n.Reachable = false; }

            foreach (Node n in ReachablesFrom(network.Start)) { n.Reachable = true; }
        }

        private static List<Node> ReachablesFrom(Node node)
        {
            // Breadth-first search over NextNodes. The visited set and the queue check keep cycles
            // and duplicates out, and the start node is always included.
            HashSet<Node> visitedNodes = new HashSet<Node>();
            List<Node> result = new List<Node>();
            List<Node> toVisit = new List<Node>();

            toVisit.Add(node);

            while (toVisit.Any())
            {
                Node n = toVisit[0];
                toVisit.RemoveAt(0);

                result.Add(n);
                visitedNodes.Add(n);

                foreach (Node next in n.NextNodes)
                {
                    if (!visitedNodes.Contains(next) && !toVisit.Contains(next)) { toVisit.Add(next); }
                }
            }

            return result;
        }

        public void DisableAndEnable(Network network)
        {
            foreach (Node node in network.Nodes)
            {
                // Only IDLE and DISABLED nodes toggle, with a direct assignment and no history
                // entry; active and completed nodes are left as they are.
                if (node.IsIdle && !node.Reachable) 
                { node.State = NodeState.DISABLED; }
                else if (node.IsDisabled && node.Reachable)
                { node.State = NodeState.IDLE; }
            }
        }

        /// <summary>
        /// Sets the node which will be chosen when the specified 
        /// decision node is hit.
        /// </summary>
        /// <param name="decisionNode"></param>
        /// <param name="choose"></param>
        public void SetDecision(Node decisionNode, Node choose)
        {
            if (!decisionNode.IsForkNode)
            {
                throw new Exception("Cannot set the decision on this node type: " + decisionNode.Type);
            }
            decisionNode.Choose = choose;
            decisionNode.NextNodes = null;
            decisionNode.OutLinks = null;

            // A true Looping makes GetOutLinks keep returning all outgoing links for the completed
            // fork. The decision history entry lets RewindState reset the choice later.
            decisionNode.Looping = Active(choose, decisionNode);

            decisionNode.Network.AddHistory(new MNodeHistoryDecision(decisionNode, choose));
        }


        /// <summary>
        /// Activate a network that has been completed.
        /// It takes the last end node and rewinds
        /// the state backwards.
        /// </summary>
        /// <param name="network">The network to re-activate.</param>
        public virtual void ReActivateNetwork(Network network)
        {
            if (network.State != NetworkState.COMPLETED)
            {
                throw new Exception("Cannot reactivate network with state " + network.State);
            }
            Log.Logger.info("Reactivating network " + network.NetworkDt.NetworkProcessName);
            // Uses the first END node, which must be COMPLETED.
            Node endNode = network.Nodes.FirstOrDefault(x => NodeType.END == x.Type);
            if (endNode == null || endNode.State != NodeState.COMPLETED)
            {
                //Should not happen
                throw new Exception("no completed end node found");
            }

            // The network is marked ACTIVE before the end node is rewound and Back runs.
            network.State = NetworkState.ACTIVE;

            ResurrectNode(endNode);

            Back(network, 1, false);
        }

        /// <summary>
        /// Reset the token to the given node and start rewind. This will undo
        /// all actions needed to resurrect the node.
        /// </summary>
        /// <param name="node">The node to resurrect.</param>
        public virtual void ResurrectNode(Node node)
        {
            //Handle rewind by starting a an DeCompleteNode event.
            var tokenLog = node.Network.TokenLogs.FirstOrDefault(x => !x.Deleted && x.Token.State == TokenState.DELETED && x.Node.Id == node.Id);
            // Needs a token log that is not deleted, at this node, whose token is in the DELETED
            // state.
            if (tokenLog == null)
            {
                throw new Exception("Missing deleted token in " + node);
            }
            var token = tokenLog.Token;
            token.Node = node;
            // The token is flagged as rewinding only for the duration of the DeCompleteNode
            // cascade below.
            token.Rewind = true;
            Log.Logger.info("Start rewind");

            //need to an a rollback so that the node actions will be undone
            token.State = TokenState.COMPLETED;
            DoEvents(new DeCompleteNode(node));

            Log.Logger.info("End rewind");
            token.Rewind = false;
        }

        /// <summary>
        /// Activate or Reactivate the automatic decision node 
        /// </summary>
        protected virtual void ActivateReactivateAutomaticDecision(Node node)
        {
            // Shared by activation, reactivation, de-completion and the rewind of decision
            // entries, so all of them clear a fork's choice the same way.
            node.ResetChoice(false, true);
        }
        #endregion

    }
}
