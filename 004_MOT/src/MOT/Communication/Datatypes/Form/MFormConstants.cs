/*
 * Names the script types as string constants. MForm.GetScript matches only the FormInit text,
 * which it writes as a literal rather than through SCRIPT_TYPE_FORM_INIT.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Form
{
    public class MFormConstants : BindableBase, IBean
    {
        #region Bean Implementation
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormConstants";
        }
        #endregion Bean Implementation

        public const string SCRIPT_TYPE_FORM_INIT = "FormInit";
        public const string SCRIPT_TYPE_ROW_INIT = "RowInit";
        public const string SCRIPT_TYPE_NEW_ROW_INIT = "NewRowInit";
        public const string SCRIPT_TYPE_NEW_VALUE = "NewValue";
        public const string SCRIPT_TYPE_ON_CHANGE = "OnChange";
        public const string SCRIPT_TYPE_VALIDATION = "Validation";
    }
}
