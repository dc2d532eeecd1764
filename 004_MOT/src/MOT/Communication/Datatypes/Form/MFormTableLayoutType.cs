/*
 * Holds the two layout names GRID and SIMPLE as constants on an otherwise empty bindable bean that
 * reports its Java class name.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Form
{
    public class MFormTableLayoutType : BindableBase, IBean
    {
        public const string GRID = "GRID";
        public const string SIMPLE = "SIMPLE";
        public MFormTableLayoutType()
        {
        }
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.form.MFormTableLayoutType";
        }
    }
}
