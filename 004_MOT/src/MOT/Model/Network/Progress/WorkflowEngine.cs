/*
 * Token-based progress engine for a workflow network. Activating the network places a logged token
 * on each start node, and node events then move tokens through the states NEW, ACTIVE and
 * COMPLETED. CheckNexts moves completed tokens to their single next node and raises Activate or
 * ReActivate there, or deletes the token at an end node. Back and UndoNode walk the token log
 * backwards, deactivating and de-completing nodes, and keep stepping past nodes that completed
 * automatically. Tokens and token logs live on the network and are shared by all these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Utils;
using MOT.Communication.Datatypes.Networks;
using MOT.Model.Network.Events;

namespace MOT.Model.Network.Progress
{
    public class WorkflowEngine: NetworkProgressEngine
    {
        public WorkflowEngine()
        {
            
        }
        
        /// <summary>
        /// Only a new network can be activated, and it is set ACTIVE before any start node is
        /// activated, because IsActivable requires an active network.
        /// </summary>
        public override void Activate(Network network)
        {
            if (!network.IsNew)
            {
                throw new Exception("The network is not in new state.");
            }
            network.State = NetworkState.ACTIVE;

            foreach(var node in network.Nodes.Where(n => NodeType.START == n.Type))
            {
                // The new token is logged here, so the token log begins at its start node.
                var token = CreateToken(node);
                CreateTokenLog(token);
                Activate(node);
            }

        }
        /// <summary>
        /// A node is activable only in an active network, only when it is idle or completed, and
        /// only when it holds a NEW token; a completed node can therefore become activable again
        /// once a token moves onto it.
        /// </summary>
        public override bool IsActivable(Node node)
        {
            if (!node.Network.IsActive)
            {
                return false;
            }
            if (!node.IsIdle && !node.IsCompleted)
            {
                return false;
            }

            return HasToken(node, TokenState.NEW);
        }
        
        protected override void Handle(Activate e, List<NodeEvent> events)
        {
            base.Handle(e, events);

            //Activate the correct token
            ActivateToken(e.Node);
            
            //auto complete node if outgoing only has 1 link and the node is configured so
            if (e.Node.IsForkNode && NodeUtils.IncidentHide(e.Node) && e.Node.OutgoingLinks.OrEmptyIfNull().Count() == 1)
            {
                // A fork node hidden by NodeUtils.IncidentHide with exactly one outgoing link is
                // decided and completed at once: the link's end is recorded as the decision and a
                // CompleteNode event is queued.
                var next = e.Node.OutgoingLinks[0].End;
                SetDecision(e.Node, next); //add to react history the next decision
                events.Add(new CompleteNode(e.Node));
            }
        }

        protected override void Handle(ReActivate e, List<NodeEvent> events)
        {
            base.Handle(e, events);
            ActivateToken(e.Node);
        }

        /// <summary>
        /// Throws when the node has no NEW token, so Activate and ReActivate must follow a token
        /// move, a start-node token creation or a rewind reset.
        /// </summary>
        private void ActivateToken(Node n)
        {
            var t = FindToken(n, TokenState.NEW);
            if (t == null)
            {
                throw new Exception("The token cannot be activated because its state is not 'NEW'.");
            }

            t.State = TokenState.ACTIVE;
        }

        protected override void Handle(CompleteNode e, List<NodeEvent> events)
        {
            base.Handle(e, events);

            // Completion needs the node's ACTIVE token; once COMPLETED, the token is picked up by
            // CheckNexts and moved on.
            var t = FindToken(e.Node, TokenState.ACTIVE);
            if (t == null)
            {
                throw new Exception(
                    "The node cannot go to completed state because the token in state ACTIVE is missing.");
            }

            t.State = TokenState.COMPLETED;
        }

        protected override void Handle(DeCompleteNode e, List<NodeEvent> events)
        {
            base.Handle(e, events);
            // Reverses completion by turning the COMPLETED token back to ACTIVE.
            var t = FindToken(e.Node, TokenState.COMPLETED);
            if (t == null)
            {
                throw new Exception(
                    "The node cannot go to new state because the token in state COMPLETED is missing.");
            }

            t.State = TokenState.ACTIVE;
        }

        protected override void Handle(DeActivate e, List<NodeEvent> events)
        {
            base.Handle(e, events);
            // Reverses activation by turning the ACTIVE token back to NEW, the state RewindToken
            // requires.
            var t = FindToken(e.Node, TokenState.ACTIVE);
            if (t == null)
            {
                throw new Exception(
                    "The node cannot go to new state because the token in state ACTIVE is missing.");
            }

            t.State = TokenState.NEW;
        }

        //when completed move the token to the available nodes
        protected override void Handle(CheckNexts e, List<NodeEvent> events)
        {
            if (!e.Node.Network.IsActive)
                throw new Exception("The Network is not Active");

            // Scans every token, but returns as soon as a completed token on an END node is
            // deleted, so other completed tokens are not moved in that pass.
            foreach (var t in e.Node.Network.Tokens)
            {
                if (TokenState.COMPLETED == t.State)
                {
                    var node = t.Node;
                    if (NodeType.END == node.Type)
                    {
                        DeleteToken(t);
                        return;
                    }

                    // A completed node must have exactly one next node; none, or more than one,
                    // throws, so this engine never splits a token.
                    var nexts = node.NextNodes;
                    if (nexts.Length == 0)
                    {
                        throw new Exception("Missing next node for " + node);
                    }

                    if (nexts.Length > 1)
                    {
                        throw new Exception("Token fork is not allowed in node: " + node);
                    }

                    var next = nexts[0];
                    // MoveToken logs the move and puts the token in NEW on the next node, which
                    // the Activate and ReActivate handlers require; a next node in any other state
                    // gets no event.
                    MoveToken(t, next);
                    
                    if (next.IsIdle)
                    {
                        events.Add(new Activate(next));
                    } 
                    else if (next.IsCompleted)
                    {
                        events.Add(new ReActivate(next));
                    }
                }
            }
        }

        /// <summary>
        /// Always false in this engine.
        /// </summary>
        public override bool Active(Node start, Node target)
        {
            return false;
        }

        public override BackResult Back(Network network, int step, bool stopOnStart)
        {
            if (!network.IsActive)
                throw new Exception("The Network is not Active");
            
            // Back works only with exactly one token, because each step rewinds network.Tokens[0].
            if (network.Tokens.Count != 1)
                throw new Exception("Cannot use back whit 2 or more tokens, use undo.");

            // The result's event list is created empty and nothing is added to it here.
            var result = new BackResult();
            result.Events = new List<MNodeHistory>();
            
            // Each step undoes from wherever the token currently sits; for example, step 2 calls
            // UndoNode twice, the second time from where the first stopped. A step of 0 or less
            // undoes nothing.
            while (step > 0)
            {
                var token = network.Tokens[0];
                step--;
                UndoNode(token.Node, network, stopOnStart);
            }

            return result;
        }

        /// <summary>
        /// Scans from the end, so the most recent non-deleted entry across the whole network is
        /// returned; returns null when every entry is deleted or none exist.
        /// </summary>
        public TokenLog GetLastTokenLog(Network network)
        {
            var tokenLogs = network.TokenLogs;
            for (var i = tokenLogs.Count - 1; i >= 0; i--)
            {
                var t = tokenLogs[i];
                if (!t.Deleted)
                {
                    return t;
                }
            }

            return null;
        }

        /// <summary>
        /// The node must be non-null and active, must hold the ACTIVE token, and must belong to an
        /// active network; otherwise this throws.
        /// </summary>
        public void UndoNode(Node node, Network network, bool stopOnStart)
        {
            if (node == null)
            {
                throw new Exception("Node is null");
            }
            if (!node.Network.IsActive)
            {
                throw new Exception("The Network is not Active");
            }

            if (!node.IsActive)
            {
                throw new Exception("Node is not active. Node: " + node);
            }
            //Rewind this token eg: completed =>active => new
            var token = FindToken(node, TokenState.ACTIVE);
            if (token == null)
            {
                throw new Exception("Cannot find active token on active node: " + node);
            }

            // While Rewind is set, MoveToken skips logging, expects NEW and leaves the token
            // COMPLETED on the earlier node.
            token.Rewind = true;    //go to new, just flag and wait for the correct node

            var restartFromCompleted = false;
            var restartNode = false;
            var reachStart = false;
            do
            {
                // DeActivate turns the ACTIVE token back to NEW, which RewindToken requires.
                DoEvents(new DeActivate(node));

                // With no log entry left for this token there is nothing to go back to, and the
                // token stays NEW on the current node.
                if (token.Network.GetLastTokenLog(token) == null)
                {
                    break;
                }

                // lastNode is where the token now sits, in COMPLETED state.
                var lastNode = RewindToken(token);

                if (lastNode.IsStart)
                {
                    // Reaching a start node ends the walk when stopOnStart is set or RestartOnBack
                    // returns false; with the default RestartOnBack, only stopOnStart matters.
                    reachStart = stopOnStart || !RestartOnBack();
                }

                // A node in a final state is de-completed, which puts the token back to ACTIVE so
                // the next pass can deactivate it.
                if (lastNode.State.FinalState)
                {
                    DoEvents(new DeCompleteNode(lastNode));
                } 
                else if (lastNode.IsIdle || lastNode.IsStart)
                {
                    // On an idle or start node the token is reset to NEW and the node is
                    // reactivated; at a start node the method returns right away, so neither
                    // Complete nor the start-reached exception runs.
                    token.State = TokenState.NEW;
                    token.Rewind = false;
                    DoEvents(new Activate(lastNode));
                    if (lastNode.IsStart)
                    {
                        return;
                    }
                } 
                else
                {
                    throw new Exception("Cannot go to previous node because is in wrong state: " + lastNode);
                }

                node = lastNode;

                // The walk continues past nodes that finished on their own: auto-complete nodes,
                // fork nodes with an automatic choice (by default, when AutomaticChosenNodeId has
                // a value), and hidden single-link forks that Handle(Activate) completes itself.
                // For example, stepping back onto a hidden fork with one link keeps undoing to the
                // node before it.
                restartFromCompleted = node.AutoComplete ||
                                       node.IsForkNode && AllowBackOnAutomaticDecisions(node);
                restartNode = node.IsForkNode
                              && NodeUtils.IncidentHide(node)
                              && node.OutgoingLinks.OrEmptyIfNull().Count() == 1;
            } while (node.IsActive && (restartFromCompleted || restartNode) && !node.IsStart && !reachStart);

            // Cleared so that later moves log again and expect COMPLETED.
            token.Rewind = false;
            // If the walk stopped on a start node, that node is passed to Complete.
            if (node.Type == NodeType.START)
            {
                Complete(node);
            }
            
            // Source "START" tells callers the start node was reached; the exception is thrown
            // only after the token state is settled.
            if (reachStart)
            {
                throw new Exception("Start node reach") { Source = "START" };
            }
        }

        /// <summary>
        /// Subclasses can return false so that reaching a start node ends the undo even without
        /// stopOnStart.
        /// </summary>
        protected virtual bool RestartOnBack() => true;

        protected virtual bool AllowBackOnAutomaticDecisions(Node node)
        {
            return node.AutomaticChosenNodeId.HasValue;
        }

        private bool HasToken(Node node, TokenState tokenState)
        {
            var token = FindToken(node, tokenState);
            return token != null;
        }

        /// <summary>
        /// Returns the first token that matches both node and state, or null.
        /// </summary>
        private Token FindToken(Node node, TokenState tokenState)
        {
            return node.Network.Tokens.FirstOrDefault(t => t.State == tokenState && t.Node == node);
        }

        private Token CreateToken(Node node)
        {
            var net = node.Network;
            if (net == null)
            {
                throw new Exception("Network is null for Node #" + node.Id);
            }

            var token = net.AddToken(node);

            return token;
        }

        private void DeleteToken(Token token)
        {
            // The deleted token leaves its node, and the network is completed once
            // IsNetworkCompleted finds every token state final.
            token.State = TokenState.DELETED;
            token.Node = null;
            if (IsNetworkCompleted(token.Network))
                CompleteNetwork(token.Network);
        }
         
        private void MoveToken(Token token, Node next)
        {
            // The node is set before logging, so the new log entry records the target node.
            token.Node = next;
            if (!token.Rewind)
            {
                CreateTokenLog(token);
            }

            if (!token.Rewind && TokenState.COMPLETED != token.State)
            {
                throw new Exception("Token is not in state 'COMPLETED'!");
            }

            if (token.Rewind && TokenState.NEW != token.State)
            {
                throw new Exception("Token is not in state 'NEW'!");
            }

            // Forward moves take a token from COMPLETED to NEW, ready for activation; rewinds take
            // it from NEW to COMPLETED, as if the earlier node had just finished.
            token.State = token.Rewind ? TokenState.COMPLETED : TokenState.NEW;
        }

        private Node RewindToken(Token t)
        {
            if (TokenState.NEW != t.State)
            {
                throw new Exception("Token is not in state 'NEW'!");
            }

            var log = t.Network.GetLastTokenLog(t);
            if (log == null)
            {
                throw new Exception("TokenLog not found for token " + t);
            }

            // Log entries with a Parent come from a fork and cannot be undone here.
            if (log.Parent != null)
            {
                throw new Exception("Unsupported undo action because this token was fork from " + log.Parent.Token);
            }

            DeleteTokenLog(log); /*delete to avoid infinite loops*/
            var oldCurrentNode = log.Node;
            
            //if the token is in the node where we are jumping, go back one token log more, so the deleted token log is the one before and not the one the token is pointing to
            //otherwise the current token log for the relevant node is not removed and the do/while in the UndoNode won't go back once more.
            log = t.Network.GetLastTokenLog(t);
            // For example, with entries A then B: deleting B moves the token back to A; if B was
            // the only entry, the token stays on B's node.
            var newNodeAfterTokenLogsRemove = log?.Node ?? oldCurrentNode;



            MoveToken(t, newNodeAfterTokenLogsRemove);
            return newNodeAfterTokenLogsRemove;
        }

        private void DeleteTokenLog(TokenLog tokenLog)
        {
            // Deletion is refused while any live entry still refers to this one as its Parent or
            // Join.
            foreach (var ntl in tokenLog.Network.TokenLogs)
            {
                if (!ntl.Deleted)
                {
                    if (ntl.Parent != null && ntl.Parent == tokenLog)
                        throw new Exception("Cannot delete this token because child token log was found " + ntl);

                    if (ntl.Join != null && ntl.Join == tokenLog)
                        throw new Exception("Cannot delete this token because child token log was found " + ntl);
                }
            }

            tokenLog.Deleted = true;
        }

        private void CreateTokenLog(Token token)
        {
            var net = token.Network;
            if (net == null)
            {
                throw new Exception("Network is null for token " + token);
            }

            net.AddTokenLog(token);
        }

        public override bool IsNetworkCompleted(Network network)
        {
            // True when every token's state is final; with no tokens, All returns true.
            return network.Tokens.All(t => t.State.FinalState);
        }

        protected override void ActivateReactivateAutomaticDecision(Node node) => node.ResetChoice(false, true);
    }
}
