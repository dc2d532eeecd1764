/*
 * Base record for one entry in a node's history: the node's index, its id and a timestamp. The
 * Decision, Milestone and Status subclasses each add their own details. The three-argument
 * constructor is the one each subclass chains to, and getJavaEntityClassName is virtual so each
 * subclass reports its own name.
 */
using System;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Networks
{
    public class MNodeHistory : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean, INodeHistory
    {
        #region Java Constructor

        public MNodeHistory() {
        }

        /// <summary>
        /// Stores a non-null DateTime into the nullable TimeStamp, so entries built this way always
        /// have a time. The parameterless constructor leaves TimeStamp null and both ints 0.
        /// </summary>
        public MNodeHistory(int nodeIndex, int nodeId, DateTime date) {
            NodeIndex = nodeIndex;
            NodeId = nodeId;
            TimeStamp = date;
        }

        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MNodeHistory";
        }
        #endregion

        #region NodeId
        private int _NodeId;
        public int NodeId {
            get {
                return this._NodeId;
            }
            set {
                this.SetProperty(ref this._NodeId, value, "NodeId");
            }
        }
        #endregion

        #region NodeIndex
        private int _NodeIndex;
        public int NodeIndex {
            get {
                return this._NodeIndex;
            }
            set {
                this.SetProperty(ref this._NodeIndex, value, "NodeIndex");
            }
        }
        #endregion

        #region TimeStamp
        private DateTime? _TimeStamp;
        public DateTime? TimeStamp {
            get {
                return this._TimeStamp;
            }
            set {
                this.SetProperty(ref this._TimeStamp, value, "TimeStamp");
            }
        }
        #endregion
    }
}
