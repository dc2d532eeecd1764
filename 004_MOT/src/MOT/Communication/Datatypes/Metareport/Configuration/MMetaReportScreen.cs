/*
 * Models one screen of a metareport: a name, a neutral caption with four per-language captions, a
 * hidden flag, and the list of MMetaReportField entries on the screen. It sits between
 * MMetaReportConfiguration, whose ScreenList holds these objects, and the fields themselves.
 * Unlike MMetaReportField it has no caption lookup method, so callers choose among Caption and its
 * language variants themselves.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Metareport.Configuration
{
    public class MMetaReportScreen : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
    {
        #region Java Constructor
        /// <summary>
        /// Returns a fixed Java-style class name for IBean. Being virtual, a subclass may report
        /// its own name.
        /// </summary>
        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.metareport.configuration.MMetaReportScreen";
        }
        #endregion

        #region Caption
        /// <summary>
        /// Neutral caption. The Caption_de, Caption_en, Caption_fr and Caption_it properties below
        /// hold the per-language variants, laid out as in MMetaReportField but without a fallback
        /// method here.
        /// </summary>
        private string _Caption;
        public string Caption {
            get {
                return this._Caption;
            }
            set {
                this.SetProperty(ref this._Caption, value, "Caption");
            }
        }
        #endregion

        #region Caption_de
        private string _Caption_de;
        public string Caption_de {
            get {
                return this._Caption_de;
            }
            set {
                this.SetProperty(ref this._Caption_de, value, "Caption_de");
            }
        }
        #endregion

        #region Caption_en
        private string _Caption_en;
        public string Caption_en {
            get {
                return this._Caption_en;
            }
            set {
                this.SetProperty(ref this._Caption_en, value, "Caption_en");
            }
        }
        #endregion

        #region Caption_fr
        private string _Caption_fr;
        public string Caption_fr {
            get {
                return this._Caption_fr;
            }
            set {
                this.SetProperty(ref this._Caption_fr, value, "Caption_fr");
            }
        }
        #endregion

        #region Caption_it
        private string _Caption_it;
        public string Caption_it {
            get {
                return this._Caption_it;
            }
            set {
                this.SetProperty(ref this._Caption_it, value, "Caption_it");
            }
        }
        #endregion

        #region FieldList
        /// <summary>
        /// Fields of this screen, null until assigned. Each MMetaReportField also carries its own
        /// ScreenName, ScreenRow and ScreenColumn, and neither class keeps those values in step
        /// with membership in this list.
        /// </summary>
        private System.Collections.Generic.List<MOT.Communication.Datatypes.Metareport.Configuration.MMetaReportField> _FieldList;
        public System.Collections.Generic.List<MOT.Communication.Datatypes.Metareport.Configuration.MMetaReportField> FieldList {
            get {
                return this._FieldList;
            }
            set {
                this.SetProperty(ref this._FieldList, value, "FieldList");
            }
        }
        #endregion

        #region Hidden
        /// <summary>
        /// A bool that defaults to false, so a new screen is not hidden until this is set to true.
        /// </summary>
        private bool _Hidden;
        public bool Hidden {
            get {
                return this._Hidden;
            }
            set {
                this.SetProperty(ref this._Hidden, value, "Hidden");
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
    }
}
