/*
 * Carries one network node as a bindable bean that also implements INode. It holds identity (Id
 * and NodeId), a name and localized text, a state name, and flags for auto-complete, milestone,
 * looping, signature and plug-in auto start. It also holds a primary form, optional extra forms
 * and a list of node parameters. The full constructor fills the core fields in one step and
 * derives MilestoneName from the milestone flag; the rest are set later through properties.
 * Setters call SetProperty with the property name as a literal, except for Changed, which is a
 * transient auto-property.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Networks
{
    public class MNode : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean, INode
    {
        /// <summary>
        /// Three string constants with an HQL_ prefix. Nothing in this class reads them, and since
        /// const values are compiled into the code that uses them, a changed value only reaches
        /// that code once it is rebuilt.
        /// </summary>
        public const string HQL_MOT_AUTOMATIC_DECISION = "MotAutomaticDecision";
        public const string HQL_MOT_ON_ACTIVE = "MotOnActive";
        public const string HQL_MOT_CAN_COMPLETE = "MotCanComplete";

        /// <summary>
        /// Marked [Transient] and written as a plain auto-property, so setting it does not go
        /// through SetProperty the way the other members do.
        /// </summary>
        [Transient]
        public bool Changed { get; set; }

        #region Java Constructor
        /// <summary>
        /// The parameterless constructor leaves every field at its default: ints 0, bools false,
        /// and strings, lists, Form and the nullable ids null.
        /// </summary>
        public MNode() {
        }
        
        /// <summary>
        /// Fills the core node fields in one call. FormId, AdditionalForms, Parameters, PlugIn,
        /// SubnetName, Looping, SignatureNeeded and AutoStartPlugin keep their defaults. Each
        /// assignment goes through the property setter, not the backing field.
        /// </summary>
        public MNode(int id, int nodeId, string name, string type, string description, string stateName, bool autoComplete, bool isMilestone, MOT.Communication.Datatypes.Form.MForm form, string localizedText, int? automaticChosenNodeId) {
            this.Id = id;
            this.NodeId = nodeId;
            this.Name = name;
            // The type argument is stored in TypeName.
            this.TypeName = type;
            this.Description = description;
            this.StateName = stateName;
            this.AutoComplete = autoComplete;
            this.Milestone = isMilestone;
            // MilestoneName copies the name only for milestones; otherwise it is an empty string,
            // not null. Example: name "Check" with isMilestone true gives MilestoneName "Check",
            // and with false it gives "".
            this.MilestoneName = isMilestone ? name : "";
            // An MForm is accepted but stored in the IForm-typed Form property, so later
            // assignments may hold any IForm. FormId is not derived from it.
            this.Form = form;
            // ChooseId starts as null on every node built this way. It is a separate value from
            // AutomaticChosenNodeId, which is set just below.
            this.ChooseId = null;
            this.LocalizedText = localizedText;
            this.AutomaticChosenNodeId = automaticChosenNodeId;
        }
        
        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MNode";
        }
        #endregion

        #region AdditionalForms
        /// <summary>
        /// Extra forms besides Form; null until assigned.
        /// </summary>
        private System.Collections.Generic.List<MOT.Communication.Datatypes.Form.IForm> _AdditionalForms;
        public System.Collections.Generic.List<MOT.Communication.Datatypes.Form.IForm> AdditionalForms {
            get {
                return this._AdditionalForms;
            }
            set {
                this.SetProperty(ref this._AdditionalForms, value, "AdditionalForms");
            }
        }
        #endregion

        #region AutoComplete
        private bool _AutoComplete;
        public bool AutoComplete {
            get {
                return this._AutoComplete;
            }
            set {
                this.SetProperty(ref this._AutoComplete, value, "AutoComplete");
            }
        }
        #endregion

        #region AutoStartPlugin
        private bool _AutoStartPlugin;
        public bool AutoStartPlugin {
            get {
                return this._AutoStartPlugin;
            }
            set {
                this.SetProperty(ref this._AutoStartPlugin, value, "AutoStartPlugin");
            }
        }
        #endregion

        #region AutomaticChosenNodeId
        /// <summary>
        /// Nullable id that is null when no automatic choice is given. The constructor passes its
        /// argument straight through, including null.
        /// </summary>
        private int? _AutomaticChosenNodeId;
        public int? AutomaticChosenNodeId {
            get {
                return this._AutomaticChosenNodeId;
            }
            set {
                this.SetProperty(ref this._AutomaticChosenNodeId, value, "AutomaticChosenNodeId");
            }
        }
        #endregion

        #region ChooseId
        private int? _ChooseId;
        public int? ChooseId {
            get {
                return this._ChooseId;
            }
            set {
                this.SetProperty(ref this._ChooseId, value, "ChooseId");
            }
        }
        #endregion

        #region Description
        private string _Description;
        public string Description {
            get {
                return this._Description;
            }
            set {
                this.SetProperty(ref this._Description, value, "Description");
            }
        }
        #endregion

        #region Form
        private MOT.Communication.Datatypes.Form.IForm _Form;
        public MOT.Communication.Datatypes.Form.IForm Form {
            get {
                return this._Form;
            }
            set {
                this.SetProperty(ref this._Form, value, "Form");
            }
        }
        #endregion

        #region FormId
        /// <summary>
        /// Nullable and independent of Form: setting one never updates the other.
        /// </summary>
        private int? _FormId;
        public int? FormId {
            get {
                return this._FormId;
            }
            set {
                this.SetProperty(ref this._FormId, value, "FormId");
            }
        }
        #endregion

        #region Id
        /// <summary>
        /// Id and NodeId are two separate integers. The constructor sets them from distinct
        /// arguments, so they need not be equal.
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

        #region Looping
        private bool _Looping;
        public bool Looping {
            get {
                return this._Looping;
            }
            set {
                this.SetProperty(ref this._Looping, value, "Looping");
            }
        }
        #endregion

        #region Milestone
        private bool _Milestone;
        public bool Milestone {
            get {
                return this._Milestone;
            }
            set {
                this.SetProperty(ref this._Milestone, value, "Milestone");
            }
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

        #region Parameters
        /// <summary>
        /// Parameters as INodeParameter items; null until assigned, and edits inside the list do
        /// not pass through this setter.
        /// </summary>
        private System.Collections.Generic.List<INodeParameter> _Parameters;
        public System.Collections.Generic.List<INodeParameter> Parameters {
            get {
                return this._Parameters;
            }
            set {
                this.SetProperty(ref this._Parameters, value, "Parameters");
            }
        }
        #endregion

        #region PlugIn
        /// <summary>
        /// Plain string, null until set. No check against a list of allowed names is made here.
        /// </summary>
        private string _PlugIn;
        public string PlugIn {
            get {
                return this._PlugIn;
            }
            set {
                this.SetProperty(ref this._PlugIn, value, "PlugIn");
            }
        }
        #endregion

        #region SignatureNeeded
        private bool _SignatureNeeded;
        public bool SignatureNeeded {
            get {
                return this._SignatureNeeded;
            }
            set {
                this.SetProperty(ref this._SignatureNeeded, value, "SignatureNeeded");
            }
        }
        #endregion

        #region StateName
        private string _StateName;
        public string StateName {
            get {
                return this._StateName;
            }
            set {
                this.SetProperty(ref this._StateName, value, "StateName");
            }
        }
        #endregion

        #region SubnetName
        private string _SubnetName;
        public string SubnetName {
            get {
                return this._SubnetName;
            }
            set {
                this.SetProperty(ref this._SubnetName, value, "SubnetName");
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
