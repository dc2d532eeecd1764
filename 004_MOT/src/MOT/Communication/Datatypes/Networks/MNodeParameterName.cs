/*
 * Gathers string constants named after node parameters, inside a bean that holds no data of its
 * own. Since const values are compiled into the code that uses them, changing a value reaches that
 * code only once it is rebuilt.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Networks
{
    public class MNodeParameterName : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
    {
        #region Java Constructor
        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MNodeParameterName";
        }
        #endregion

        #region Consts
        public const string AUTO_START_PLUG_IN = "AutoStartPlugIn";

        public const string HIDDEN_AUTOMATIC_DECISION_NODE_IDS = "HiddenAutomaticDecisionNodeIds";

        /// <summary>
        /// INCIDENT_FORM_MAX_OCC, INCIDENT_FORM_BOUNDLESS_OCC and INCIDENT_FORM_MIN_OCC are three
        /// separate names. Nothing here ties them together or checks the values stored under them.
        /// </summary>
        public const string INCIDENT_FORM_MAX_OCC = "IncidentFormMaxOcc";

        public const string INCIDENT_FORM_BOUNDLESS_OCC = "IncidentFormBoundlessOcc";

        public const string INCIDENT_FORM_MIN_OCC = "IncidentFormMinOcc";

        public const string INCIDENT_FORM_ROLES = "IncidentFormRoles";

        public const string INCIDENT_INTERROGATION_ID = "IncidentInterrogationId";

        public const string NODE_ESTIMATED_COST_PERC = "NodeEstimatedCostPerc";

        public const string PLUGIN = "PlugIn";

        public const string USE_TEMPLATE_ACTIONS = "UseTemplateActions";

        public const string USE_TEMPLATE_MILESTONE = "UseTemplateMilestone";

        public const string USE_TEMPLATE_NEED_ATT = "UseTemplateNeedAtt";

        public const string USE_TEMPLATE_SCRIPTS = "UseTemplateScripts";

        public const string NODE_SIGNASTURE = "NodeSignature";

        public const string INCIDENT_TEMPLATE_TEXT = "IncidentTemplateText";

        public const string INCIDENT_SHOW_TEMPLATE_TEXT = "IncidentShowTemplateText";

        public const string INCIDENT_HIDE = "IncidentHide";

        public const string INCIDENT_HIDE_SCRIPT = "IncidentHideScript";
        
        public const string INCIDENT_DOC_MANDATORY = "IncidentDocMandatory";

        public const string INCIDENT_UPLOAD_MULTIMEDIA = "IncidentUploadMultimedia";

        public const string INCIDENT_SKETCH_EDITOR = "IncidentSketchEditor";

        /// <summary>
        /// Unlike the other values, this one starts with an underscore, so it must be used exactly
        /// as written.
        /// </summary>
        public const string INCIDENT_NODE_EDITOR_CONFIGURATION = "_IncidentNodeEditorConfiguration";
        #endregion
    }
}
