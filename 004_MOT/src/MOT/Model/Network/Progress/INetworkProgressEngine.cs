/*
 * Engine that moves progress through a Network of Nodes and NodeLinks. It handles activation,
 * completion, decisions, reachability, enabling and disabling, and ignoring or reactivating whole
 * networks.
 */
namespace MOT.Model.Network.Progress
{
    using System;

    public interface INetworkProgressEngine
    {
        void Activate(Network network);
        
        bool IsActivable(Node node);

        Node[] GetNextNodes(Node node);

        NodeLink[] GetOutLinks(Node node);

        /// <summary>
        /// Takes a step count and a stopOnStart flag and reports the outcome as a BackResult.
        /// </summary>
        BackResult Back(Network network, int step, bool stopOnStart);

        void ComputeRechables(Network network);

        void DisableAndEnable(Network network);

        bool Active(Node start, Node target);

        void SetDecision(Node decisionNode, Node choose);

        void Activate(Node node);

        void Complete(Node node);

        void IgnoreNetwork(Network network, string reason);

        void ReActivateNetwork(Network network);
    }
}
