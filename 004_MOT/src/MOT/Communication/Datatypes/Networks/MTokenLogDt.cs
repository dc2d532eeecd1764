/*
 * Bindable bean implementing ITokenLogDt for one token log row. It holds a sequence number, a
 * deleted flag, and nullable links to a token, a node index, a parent log row and a join log row.
 * Every setter calls SetProperty with the property name as a literal.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Networks
{
    public class MTokenLogDt : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean, ITokenLogDt
    {
        #region Java Constructor
        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MTokenLogDt";
        }
        #endregion

        #region Deleted
        /// <summary>
        /// False until set; this class does nothing else with it.
        /// </summary>
        private bool _Deleted;
        public bool Deleted {
            get {
                return this._Deleted;
            }
            set {
                this.SetProperty(ref this._Deleted, value, "Deleted");
            }
        }
        #endregion

        #region NodeIndex
        private int? _NodeIndex;
        public int? NodeIndex {
            get {
                return this._NodeIndex;
            }
            set {
                this.SetProperty(ref this._NodeIndex, value, "NodeIndex");
            }
        }
        #endregion

        #region Seq
        /// <summary>
        /// Not nullable, so an unassigned row reads as sequence 0 rather than as missing.
        /// </summary>
        private int _Seq;
        public int Seq {
            get {
                return this._Seq;
            }
            set {
                this.SetProperty(ref this._Seq, value, "Seq");
            }
        }
        #endregion

        #region TokenId
        /// <summary>
        /// TokenId and the two log-row links below are nullable, so null means no link, which
        /// differs from an id of 0.
        /// </summary>
        private int? _TokenId;
        public int? TokenId {
            get {
                return this._TokenId;
            }
            set {
                this.SetProperty(ref this._TokenId, value, "TokenId");
            }
        }
        #endregion

        #region TokenLogJoinId
        private int? _TokenLogJoinId;
        public int? TokenLogJoinId {
            get {
                return this._TokenLogJoinId;
            }
            set {
                this.SetProperty(ref this._TokenLogJoinId, value, "TokenLogJoinId");
            }
        }
        #endregion

        #region TokenLogParentId
        private int? _TokenLogParentId;
        public int? TokenLogParentId {
            get {
                return this._TokenLogParentId;
            }
            set {
                this.SetProperty(ref this._TokenLogParentId, value, "TokenLogParentId");
            }
        }
        #endregion
    }
}
