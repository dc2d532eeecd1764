/*
 * Bindable bean implementing ITokenDt. It carries an id, an integer N, an optional node index, a
 * rewind flag and a state string, each set through SetProperty with the property name as a
 * literal.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Networks
{
    public class MTokenDt : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean, ITokenDt
    {
        #region Java Constructor
        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MTokenDt";
        }
        #endregion

        #region Id
        private int _Id;
        public int Id {
            get {
                return this._Id;
            }
            set {
                this.SetProperty(ref this._Id, value, "Id");
            }
        }
        #endregion

        #region N
        /// <summary>
        /// Plain int, 0 until assigned.
        /// </summary>
        private int _N;
        public int N {
            get {
                return this._N;
            }
            set {
                this.SetProperty(ref this._N, value, "N");
            }
        }
        #endregion

        #region NodeIndex
        /// <summary>
        /// Nullable, so a token can carry no node index at all, which is distinct from index 0.
        /// </summary>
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

        #region Rewind
        /// <summary>
        /// False until set.
        /// </summary>
        private bool _Rewind;
        public bool Rewind {
            get {
                return this._Rewind;
            }
            set {
                this.SetProperty(ref this._Rewind, value, "Rewind");
            }
        }
        #endregion

        #region State
        private string _State;
        public string State {
            get {
                return this._State;
            }
            set {
                this.SetProperty(ref this._State, value, "State");
            }
        }
        #endregion
    }
}
