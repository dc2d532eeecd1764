/*
 * Event types that the workflow engine routes to its handlers, each carrying the node it concerns.
 * Only CheckNexts adds data, an optional completion flag. ToString prints the event type name with
 * the node in brackets, for example "Activate[node]".
 */
namespace MOT.Model.Network.Events
{
    public class Activate : NodeEvent
    {
        public Activate(Node node) : base(node)
        { }
    }

    public class CheckNexts : NodeEvent
    {
        public bool Completed { get; private set; }

        public CheckNexts(Node node) : base(node)
        { }

        /// <summary>
        /// Chains to the one-argument constructor, then sets Completed; the other constructor
        /// leaves it false.
        /// </summary>
        public CheckNexts(Node node, bool completed) : this(node)
        {
            Completed = completed;
        }

    }

    public class CompleteNode : NodeEvent
    {
        public CompleteNode(Node node) : base(node)
        { }
    }

    public class DeActivate : NodeEvent
    {
        public DeActivate(Node node) : base(node)
        { }
    }
    public class DeCompleteNode : NodeEvent
    {
        public DeCompleteNode(Node node) : base(node)
        { }
    }

    public class NodeEvent
    {
        public Node Node { get; private set; }

        public NodeEvent(Node node)
        {
            Node = node; 
        }

        public override string ToString() => GetType().Name + "[" + Node + "]";
    }

    public class ReActivate : NodeEvent
    {
        public ReActivate(Node node) : base(node)
        { }
    }

    public class Restart : NodeEvent
    {
        public Restart(Node node) : base(node)
        { }
    }
}
