/*
 * History entry that records a decision at a node. Besides the base node index, node id and time,
 * it stores which node was chosen, as both an index and an id.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Model.Network;

namespace MOT.Communication.Datatypes.Networks
{
    public class MNodeHistoryDecision : MNodeHistory
    {
        #region Java Constructor

        public MNodeHistoryDecision() {
        }

        /// <summary>
        /// Builds the entry from two model nodes, taking each node's Id as the index and its NodeId
        /// as the id, stamped with the local DateTime.Now. Example: node Id 3 with NodeId 17 and
        /// choose Id 4 with NodeId 20 give NodeIndex 3, NodeId 17, ChooseNodeIndex 4 and
        /// ChooseNodeId 20. A null argument throws NullReferenceException before anything is
        /// stored.
        /// </summary>
        public MNodeHistoryDecision(Node node, Node choose) : this(node.Id, node.NodeId, DateTime.Now, choose.Id, choose.NodeId) {
        }

        public MNodeHistoryDecision(int index, int nodeId, DateTime date, int chooseNodeIndex, int chooseNodeId) : base(index, nodeId, date) {
            ChooseNodeIndex = chooseNodeIndex;
            ChooseNodeId = chooseNodeId;
        }

        public override string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MNodeHistoryDecision";
        }
        #endregion

        #region ChooseNodeId
        private int _ChooseNodeId;
        public int ChooseNodeId {
            get {
                return this._ChooseNodeId;
            }
            set {
                this.SetProperty(ref this._ChooseNodeId, value, "ChooseNodeId");
            }
        }
        #endregion

        #region ChooseNodeIndex
        private int _ChooseNodeIndex;
        public int ChooseNodeIndex {
            get {
                return this._ChooseNodeIndex;
            }
            set {
                this.SetProperty(ref this._ChooseNodeIndex, value, "ChooseNodeIndex");
            }
        }
        #endregion
    }
}
