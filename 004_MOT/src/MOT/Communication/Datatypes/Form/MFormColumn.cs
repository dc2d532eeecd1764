/*
 * Table column definition: a form field that adds a Unique flag and reports its own class name in
 * place of the one MFormField returns.
 */
using EvviRel.AppBase;

namespace MOT.Communication.Datatypes.Form
{
    public class MFormColumn : MFormField
    {
        #region Bean Implementation
        public override string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormColumn";
        }
        private bool _Unique;

        public bool Unique
        {
            get
            {
                return _Unique;
            }
            set
            {
                SetProperty(ref _Unique, value);
            }
        }
        #endregion Bean Implementation
    }
}
