/*
 * Holds plug-in name strings as constants, inside a bean that carries no data of its own.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Networks
{
    public class MPlugInNames : EvviRel.AppBase.Model.BindableBase, EvviRel.AppBase.Xml.IBean
    {
        #region Java Constructor
        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.networks.MPlugInNames";
        }
        #endregion

        #region Consts
        public const string PLUGIN_MATERIAL = "Material Dialog";

        /// <summary>
        /// This value is the text before the dot in each of the other On Demand Data constants,
        /// which read as main name, then dot, then sub-name.
        /// </summary>
        public const string PLUGIN_ODD_MAIN = "On Demand Data";

        public const string PLUGIN_ODD = "On Demand Data.NA Line State Diagnosis";

        public const string PLUGIN_ODD_TMD = "On Demand Data.TDM Remote Measure";

        public const string PLUGIN_ODD_ICA = "On Demand Data.NA ICA Analysis";

        public const string PLUGIN_ODD_PROFILE_CHANGE = "On Demand Data.Profile Change";

        public const string PLUGIN_ODD_ICA_RESYNC = "On Demand Data.NA ICA Analysis + Resync";
        #endregion
    }
}
