/*
 * Describes one field of a metareport screen as a bindable bean. It holds a neutral caption and
 * captions in four languages, layout data (screen name, row, column), default values, several
 * expression strings, a list of value entries, and summary flags. GetCaption is the only logic: it
 * picks the caption for a language code and falls back to the neutral Caption when that pick is
 * missing or empty. Most members are properties whose setters call SetProperty with the property
 * name as a literal. DialogExpressionMatch, DialogCondExp and Dialog bypass SetProperty: the first
 * is an auto-property and the other two are public fields.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Lov;

namespace MOT.Communication.Datatypes.Metareport.Configuration
{
    public class MMetaReportField : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
    {
        /// <summary>
        /// Three-state flag. Null means nothing has been set, which is distinct from an explicit
        /// true or false. As an auto-property it never goes through SetProperty.
        /// </summary>
        public bool? DialogExpressionMatch { get; set; }
        /// <summary>
        /// DialogCondExp and Dialog are public fields, not properties, so assigning them never
        /// calls SetProperty.
        /// </summary>
        public string DialogCondExp;
        public string Dialog;
        /// <summary>
        /// Backing field for SapId; it is written only through the SapId setter, which uses the
        /// same SetProperty pattern as the other properties.
        /// </summary>
        private string _sapId;
        public string SapId {
            get { return _sapId; }
            set {  this.SetProperty(ref _sapId, value, "SapId"); }
        }

        /// <summary>
        /// Returns the caption for a language code by choosing one per-language caption and then
        /// falling back to the neutral Caption. Nothing else in the field is read.
        /// </summary>
        public string GetCaption(String language)
        {
            String caption = null;
            // This is an exact, case-sensitive string switch on it, en, fr and de. Any other
            // value, such as null, "DE" or "de-CH", matches no case and leaves caption null.
            switch (language)
            {
                case "it": caption = Caption_it; break;
                case "en": caption = Caption_en; break;
                case "fr": caption = Caption_fr; break;
                case "de": caption = Caption_de; break;
            }
            // When IsNullOrEmpty reports the chosen caption as missing, the neutral Caption is
            // returned instead. Example: Caption_de = "" and Caption = "Qty" make GetCaption("de")
            // return "Qty", while Caption_en = "Quantity" makes GetCaption("en") return
            // "Quantity". If Caption is unset as well, its null value is returned.
            if(caption.IsNullOrEmpty()) caption = Caption;
            return caption;
        }

        /// <summary>
        /// Returns the fixed Java-style class name that this bean reports through IBean.
        /// </summary>
        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.metareport.configuration.MMetaReportField";
        }

        #region Caption
        /// <summary>
        /// Neutral caption. GetCaption returns it whenever the per-language caption it picked is
        /// missing or empty, so it is the last resort for every language code.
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
        /// <summary>
        /// Caption_de, Caption_en, Caption_fr and Caption_it are read by GetCaption for the codes
        /// de, en, fr and it. An empty value in any of them makes GetCaption return Caption.
        /// </summary>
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

        #region CutomerSummary
        /// <summary>
        /// A bool that is false until set. It is set independently of the Summary flag further
        /// down.
        /// </summary>
        private bool _CutomerSummary;
        public bool CutomerSummary {
            get {
                return this._CutomerSummary;
            }
            set {
                this.SetProperty(ref this._CutomerSummary, value, "CutomerSummary");
            }
        }
        #endregion

        #region DefaultSqlValue
        /// <summary>
        /// Stored separately from DefaultValue. This class only holds the two strings and never
        /// evaluates either of them.
        /// </summary>
        private string _DefaultSqlValue;
        public string DefaultSqlValue {
            get {
                return this._DefaultSqlValue;
            }
            set {
                this.SetProperty(ref this._DefaultSqlValue, value, "DefaultSqlValue");
            }
        }
        #endregion

        #region DefaultValue
        private string _DefaultValue;
        public string DefaultValue {
            get {
                return this._DefaultValue;
            }
            set {
                this.SetProperty(ref this._DefaultValue, value, "DefaultValue");
            }
        }
        #endregion

        #region DialogExpression
        /// <summary>
        /// DialogExpression, DisableExpression, MandatoryExpression and RegularExpression are kept
        /// as raw strings. Nothing here parses or evaluates them, so their syntax is decided by
        /// whatever code reads them.
        /// </summary>
        private string _DialogExpression;
        public string DialogExpression {
            get {
                return this._DialogExpression;
            }
            set {
                this.SetProperty(ref this._DialogExpression, value, "DialogExpression");
            }
        }
        #endregion

        #region DisableExpression
        private string _DisableExpression;
        public string DisableExpression {
            get {
                return this._DisableExpression;
            }
            set {
                this.SetProperty(ref this._DisableExpression, value, "DisableExpression");
            }
        }
        #endregion

        #region GroupType
        private string _GroupType;
        public string GroupType {
            get {
                return this._GroupType;
            }
            set {
                this.SetProperty(ref this._GroupType, value, "GroupType");
            }
        }
        #endregion

        #region Help
        private string _Help;
        public string Help {
            get {
                return this._Help;
            }
            set {
                this.SetProperty(ref this._Help, value, "Help");
            }
        }
        #endregion

        #region Id
        /// <summary>
        /// Integer id, which reads 0 until assigned because int fields start at zero.
        /// </summary>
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

        #region InternalName
        private string _InternalName;
        public string InternalName {
            get {
                return this._InternalName;
            }
            set {
                this.SetProperty(ref this._InternalName, value, "InternalName");
            }
        }
        #endregion

        #region Lov
        /// <summary>
        /// Value entries of type MLOVEntry for this field. The list is null until assigned, and
        /// changes made inside it do not pass through this setter.
        /// </summary>
        private System.Collections.Generic.List<MLOVEntry> _Lov;
        public System.Collections.Generic.List<MLOVEntry> Lov {
            get {
                return this._Lov;
            }
            set {
                this.SetProperty(ref this._Lov, value, "Lov");
            }
        }
        #endregion

        #region MandatoryExpression
        private string _MandatoryExpression;
        public string MandatoryExpression {
            get {
                return this._MandatoryExpression;
            }
            set {
                this.SetProperty(ref this._MandatoryExpression, value, "MandatoryExpression");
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

        #region Range
        private string _Range;
        public string Range {
            get {
                return this._Range;
            }
            set {
                this.SetProperty(ref this._Range, value, "Range");
            }
        }
        #endregion

        #region ReferenceValue
        private string _ReferenceValue;
        public string ReferenceValue {
            get {
                return this._ReferenceValue;
            }
            set {
                this.SetProperty(ref this._ReferenceValue, value, "ReferenceValue");
            }
        }
        #endregion

        #region RegularExpression
        private string _RegularExpression;
        public string RegularExpression {
            get {
                return this._RegularExpression;
            }
            set {
                this.SetProperty(ref this._RegularExpression, value, "RegularExpression");
            }
        }
        #endregion

        #region ScreenColumn
        /// <summary>
        /// ScreenColumn, ScreenName and ScreenRow place the field. Both ints read 0 and ScreenName
        /// reads null until set.
        /// </summary>
        private int _ScreenColumn;
        public int ScreenColumn {
            get {
                return this._ScreenColumn;
            }
            set {
                this.SetProperty(ref this._ScreenColumn, value, "ScreenColumn");
            }
        }
        #endregion

        #region ScreenName
        private string _ScreenName;
        public string ScreenName {
            get {
                return this._ScreenName;
            }
            set {
                this.SetProperty(ref this._ScreenName, value, "ScreenName");
            }
        }
        #endregion

        #region ScreenRow
        private int _ScreenRow;
        public int ScreenRow {
            get {
                return this._ScreenRow;
            }
            set {
                this.SetProperty(ref this._ScreenRow, value, "ScreenRow");
            }
        }
        #endregion

        #region Summary
        private bool _Summary;
        public bool Summary {
            get {
                return this._Summary;
            }
            set {
                this.SetProperty(ref this._Summary, value, "Summary");
            }
        }
        #endregion

        #region Type
        /// <summary>
        /// Type is a free string; it is not checked against any fixed set of values.
        /// </summary>
        private string _Type;
        public string Type {
            get {
                return this._Type;
            }
            set {
                this.SetProperty(ref this._Type, value, "Type");
            }
        }
        #endregion
    }
}
