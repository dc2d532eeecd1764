/*
 * History entry recording a change in a node's state. It stores the new and old state names on top
 * of the base index, id and time, plus the node's form, any additional forms and a snapshot flag.
 * The Node-based constructor stamps the current local time and takes the index and id from the
 * model node.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Model.Network;

namespace MOT.Communication.Datatypes.Networks
{
    public class MNodeHistoryStatus : MNodeHistory
    {
        #region Java Constructor

        public MNodeHistoryStatus() {
        }

        /// <summary>
        /// The new state comes before the old one. Example: node Id 5 with NodeId 12, newState
        /// "Done" and oldState "Open" give NodeIndex 5, NodeId 12, NewState "Done" and OldState
        /// "Open". Form, AdditionalForms and Snapshot stay unset.
        /// </summary>
        public MNodeHistoryStatus(Node node, string newState, string oldState) : this(node.Id, node.NodeId, DateTime.Now, newState, oldState) {
        }

        public MNodeHistoryStatus(int index, int nodeId, DateTime date, string newState, string oldState) : base(index, nodeId, date) {
            NewState = newState;
            OldState = oldState;
        }

        public override string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MNodeHistoryStatus";
        }
        #endregion

        #region AdditionalForms
        private List<MOT.Communication.Datatypes.Form.IForm> _AdditionalForms;
        public List<MOT.Communication.Datatypes.Form.IForm> AdditionalForms {
            get {
                return this._AdditionalForms;
            }
            set {
                this.SetProperty(ref this._AdditionalForms, value, "AdditionalForms");
            }
        }
        #endregion

        #region Form
        private MOT.Communication.Datatypes.Form.IForm _Form;
        /// <summary>
        /// Marked Transient with DBTransient set to false, which differs from the bare [Transient]
        /// on MNode.Changed.
        /// </summary>
        [Transient(DBTransient = false)]
        public MOT.Communication.Datatypes.Form.IForm Form {
            get {
                return this._Form;
            }
            set {
                this.SetProperty(ref this._Form, value, "Form");
            }
        }
        #endregion

        #region NewState
        private string _NewState;
        public string NewState {
            get {
                return this._NewState;
            }
            set {
                this.SetProperty(ref this._NewState, value, "NewState");
            }
        }
        #endregion

        #region OldState
        private string _OldState;
        public string OldState {
            get {
                return this._OldState;
            }
            set {
                this.SetProperty(ref this._OldState, value, "OldState");
            }
        }
        #endregion

        #region Snapshot
        /// <summary>
        /// False unless set; none of the constructors here sets it.
        /// </summary>
        private bool _Snapshot;
        public bool Snapshot {
            get {
                return this._Snapshot;
            }
            set {
                this.SetProperty(ref this._Snapshot, value, "Snapshot");
            }
        }
        #endregion
    }
}
