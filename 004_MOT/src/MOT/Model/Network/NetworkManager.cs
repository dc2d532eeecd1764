/*
 * A static facade over the network progress engines. Every call asks NetworkProgressEngineFactory
 * for an engine and forwards its arguments to it unchanged. The engine is chosen from the Network
 * for network-wide operations and from a Node for node-level ones. The class holds no state of its
 * own, so any ordering rules between calls belong to the engine.
 */
using MOT.Communication.Datatypes.Networks;
using MOT.Model.Network.Progress;
using MOT.ViewModel;

namespace MOT.Model.Network
{
  public class NetworkManager
  {
    static INetworkProgressEngine GetEngine(Network network)
    {
      return NetworkProgressEngineFactory.GetInstance(network);
    }

    static INetworkProgressEngine GetEngine(Node node)
    {
      return NetworkProgressEngineFactory.GetInstance(node);
    }

    public static Node[] NextNodes(Node node)
    {
      return GetEngine(node).GetNextNodes(node);          
    }

    public static NodeLink[] OutLinks(Node node)
    {
      return GetEngine(node).GetOutLinks(node);    
    }

    public static bool IsActivable(Node node)
    {
      return GetEngine(node).IsActivable(node);
    }

    /// <summary>
    /// The engine is picked from the start node alone, so the target is expected to be handled by
    /// that same engine.
    /// </summary>
    public static bool Active(Node start, Node target)
    {
      return GetEngine(start).Active(start,target);    
    }

    public static void computeRechables(Network network)
    {
      GetEngine(network).ComputeRechables(network);
    }

    public static void DisableAndEnable(Network network)
    {
      GetEngine(network).DisableAndEnable(network);
    }


    public static void SetDecision(Node decisionNode, Node choose)
    {
      GetEngine(decisionNode).SetDecision(decisionNode,choose);
    }


    public static void Activate(Network netwrok)
    {
      GetEngine(netwrok).Activate(netwrok);
      
    }

    public static void ReActivateNetwork(Network network)
    {
      GetEngine(network).ReActivateNetwork(network);
    }

    public static void Activate(Node node)
    {
      var t = (ContextMap.ContextData)node.Network.Context.GetData().Get(node.PlugIn + "_" + node.Name, new ContextMap.ContextData());
      GetEngine(node).Activate(node);
    }

    public static void Complete(Node node)
    {
      GetEngine(node).Complete(node);
    }


    /// <summary>
    /// One step back
    /// </summary>
    /// <param name="network"></param>
    public static BackResult Back(Network network,bool stopOnStartNode)
    {
      return GetEngine(network).Back(network,1,stopOnStartNode);   
    }
    
    /// <summary>
    /// Unlike the single-step overload, this one always passes false for stopping at the start
    /// node, whatever the step count.
    /// </summary>
    public static BackResult Back(Network network, int steps)
    {
      return GetEngine(network).Back(network, steps,false);      
    }

   

    public static void IgnoreNetwork(Network network, string abortCode)
    {
      GetEngine(network).IgnoreNetwork(network, abortCode);
    }
  }
}
