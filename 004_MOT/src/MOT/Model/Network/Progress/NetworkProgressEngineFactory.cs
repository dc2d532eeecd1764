using System;

namespace MOT.Model.Network.Progress
{
    /// <summary>
    /// Factory for {@link INetworkProgressEngine} instances.
    /// </summary>
    public class NetworkProgressEngineFactory
    {
        /**
         * A hardcoded workflow engine instance. 
         */
        private static INetworkProgressEngine WORKFLOW_ENGINE = MLApplication.MLInstance.MLViewModelFactory.CreateWorkFlogEngine();


        /// <summary>
        /// Gets the instance of the {@link INetworkProgressEngine} for the given network.
        /// </summary>
        /// <param name="network">The network whose progress type selects the engine.</param>
        /// <returns>The instance of the {@link INetworkProgressEngine} for the given network.</returns>
        public static INetworkProgressEngine GetInstance(Network network)
        {
            var progressType = network.NetworkProgress;
            // Types are compared by name rather than by reference. Dependency progress is
            // recognised but always throws, and any other type throws as well.
            if (NetworkProgress.DEPENDENCY.Name == progressType.Name)
            {
                throw new Exception("Not yet imlemented: " + progressType);
            }
            else if (NetworkProgress.WORKFLOW.Name == progressType.Name)
            {
                return WORKFLOW_ENGINE;
            }
            else
            {
                throw new Exception("Unhandled NetworkProgress: " + progressType);
            }
        }

        /// <summary>
        /// Same as the network overload, for the network that owns the node.
        /// </summary>
        public static INetworkProgressEngine GetInstance(Node node)
        {
            return GetInstance(node.Network);
        }
    }
}
