/*
 * Holds the top level of a metareport configuration: an integer id, a name and a description, and
 * a list of MMetaReportScreen objects. Each of those screens in turn holds a list of
 * MMetaReportField. Every setter goes through SetProperty with the property name passed as a
 * string literal, so a rename must change that literal too. The class also meets IBean by
 * returning a fixed Java-style entity class name.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Metareport.Configuration
{
    public class MMetaReportConfiguration : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
    {
        #region Java Constructor
        /// <summary>
        /// Returns the same fixed Java-style qualified class name on every call, as IBean requires;
        /// being virtual, a subclass could report its own.
        /// </summary>
        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.metareport.configuration.MMetaReportConfiguration";
        }
        #endregion

        #region MetareportDescription
        private string _MetareportDescription;
        public string MetareportDescription {
            get {
                return this._MetareportDescription;
            }
            set {
                this.SetProperty(ref this._MetareportDescription, value, "MetareportDescription");
            }
        }
        #endregion

        #region MetareportId
        private int _MetareportId;
        public int MetareportId {
            get {
                return this._MetareportId;
            }
            set {
                this.SetProperty(ref this._MetareportId, value, "MetareportId");
            }
        }
        #endregion

        #region MetareportName
        private string _MetareportName;
        public string MetareportName {
            get {
                return this._MetareportName;
            }
            set {
                this.SetProperty(ref this._MetareportName, value, "MetareportName");
            }
        }
        #endregion

        #region ScreenList
        /// <summary>
        /// Null until assigned. Adding or removing screens changes the list in place and never
        /// passes through this setter.
        /// </summary>
        private System.Collections.Generic.List<MOT.Communication.Datatypes.Metareport.Configuration.MMetaReportScreen> _ScreenList;
        public System.Collections.Generic.List<MOT.Communication.Datatypes.Metareport.Configuration.MMetaReportScreen> ScreenList {
            get {
                return this._ScreenList;
            }
            set {
                this.SetProperty(ref this._ScreenList, value, "ScreenList");
            }
        }
        #endregion
    }
}
