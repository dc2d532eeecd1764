/*
 * History entry recording that a node reached a milestone. It stores the milestone's name and the
 * previous milestone's name on top of the base index, id and time.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Model.Network;

namespace MOT.Communication.Datatypes.Networks
{
    public class MNodeHistoryMilestone : MNodeHistory
    {
        #region Java Constructor

        public MNodeHistoryMilestone() {
        }

        /// <summary>
        /// The chained constructor runs first, so the record is filled with node.Id, node.NodeId,
        /// the local DateTime.Now, node.MilestoneName and previousMilestoneName before the
        /// milestone check.
        /// </summary>
        public MNodeHistoryMilestone(Node node, string milestoneName, string previousMilestoneName) : this(node.Id, node.NodeId, DateTime.Now, node.MilestoneName, previousMilestoneName) {
            // Rejects non-milestone nodes with a plain Exception. Because the chained constructor
            // has already run, the node's values have been read by the time this check fires.
            if (!node.Milestone) {
                throw new Exception("Passed node is not a milestone.");
            }
        }

        public MNodeHistoryMilestone(int index, int nodeId, DateTime date, string milestoneName, string previousMilestoneName) : base(index, nodeId, date) {
            MilestoneName = milestoneName;
            PreviousMilestoneName = previousMilestoneName;
        }

        public override string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MNodeHistoryMilestone";
        }
        #endregion

        #region MilestoneName
        private string _MilestoneName;
        public string MilestoneName {
            get {
                return this._MilestoneName;
            }
            set {
                this.SetProperty(ref this._MilestoneName, value, "MilestoneName");
            }
        }
        #endregion

        #region PreviousMilestoneName
        private string _PreviousMilestoneName;
        public string PreviousMilestoneName {
            get {
                return this._PreviousMilestoneName;
            }
            set {
                this.SetProperty(ref this._PreviousMilestoneName, value, "PreviousMilestoneName");
            }
        }
        #endregion
    }
}
