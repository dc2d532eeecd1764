/*
 * Exposes a network node view model to form scripts by forwarding back-navigation, decision
 * execution and suggested-decision calls to it, and answers role grant checks from the user's
 * grants.
 */
using MOT.ViewModel.Networks;

namespace MOT.ViewModel.Forms.Script
{
    public class NetworkJSAdapter
    {
        private NodeViewModel _nodeVM;

        public NetworkJSAdapter(NodeViewModel nodeVM)
        {
            _nodeVM = nodeVM;
        }

        public void BackNode()
        {
            _nodeVM.ExecuteBackNode();
        }

        public void ExecuteDecision(string decisionName)
        {
            _nodeVM.ExecuteDecision(decisionName);
        }

        public void SetSuggestedDecision(string decisionName)
        {
            _nodeVM.SetSuggestedDecision(decisionName);
        }

        /// <summary>
        /// Checks a grant with the second argument false, while hasWriteGrant passes true for the
        /// same role name.
        /// </summary>
        public bool hasGrant(string roleName)
        {
            return Model.MLUserGrants.hasGrant(roleName, false);
        }

        public bool hasWriteGrant(string roleName)
        {
            return Model.MLUserGrants.hasGrant(roleName, true);
        }
    }
}
