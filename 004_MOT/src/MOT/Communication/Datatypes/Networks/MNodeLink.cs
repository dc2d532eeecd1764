/*
 * Describes a link between two network nodes, given by a start node id and an end node id. It also
 * holds a name, a type name, localized text and a ShowSequence integer. It implements INodeLink
 * and uses the same SetProperty pattern as the node classes. One constructor fills every field
 * except ShowSequence in one call.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Networks
{
    public class MNodeLink : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean, INodeLink
    {
        #region Java Constructor

        public MNodeLink() {
        }

        /// <summary>
        /// Sets every property except ShowSequence, which stays 0 until assigned. The start and end
        /// ids are taken as given, with no check that they differ or that they name existing nodes.
        /// </summary>
        public MNodeLink(int startNodeId, int endNodeId, string name, string typeName, string localizedText) {
            StartNodeId = startNodeId;
            EndNodeId = endNodeId;
            Name = name;
            TypeName = typeName;
            LocalizedText = localizedText;
        }

        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MNodeLink";
        }
        #endregion

        #region EndNodeId
        /// <summary>
        /// EndNodeId and StartNodeId are plain ints. Whether they hold a node's Id or its NodeId is
        /// up to the caller, because this class never resolves them.
        /// </summary>
        private int _EndNodeId;
        public int EndNodeId {
            get {
                return this._EndNodeId;
            }
            set {
                this.SetProperty(ref this._EndNodeId, value, "EndNodeId");
            }
        }
        #endregion

        #region LocalizedText
        private string _LocalizedText;
        public string LocalizedText {
            get {
                return this._LocalizedText;
            }
            set {
                this.SetProperty(ref this._LocalizedText, value, "LocalizedText");
            }
        }
        #endregion

        #region Name
        private string _Name;
        public string Name {
            get {
                return this._Name;
            }
            set {
                this.SetProperty(ref this._Name, value, "Name");
            }
        }
        #endregion

        #region ShowSequence
        private int _ShowSequence;
        public int ShowSequence {
            get {
                return this._ShowSequence;
            }
            set {
                this.SetProperty(ref this._ShowSequence, value, "ShowSequence");
            }
        }
        #endregion

        #region StartNodeId
        private int _StartNodeId;
        public int StartNodeId {
            get {
                return this._StartNodeId;
            }
            set {
                this.SetProperty(ref this._StartNodeId, value, "StartNodeId");
            }
        }
        #endregion

        #region TypeName
        private string _TypeName;
        public string TypeName {
            get {
                return this._TypeName;
            }
            set {
                this.SetProperty(ref this._TypeName, value, "TypeName");
            }
        }
        #endregion
    }
}
