/*
 * Bindable bean for a resource's default print device, with an id, a name, a description and a
 * default print location name. ResourceDefPrintDevice on MResource holds an instance of it.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resource
{

    public class MResourceDefaultPrintDevice : BindableBase, IBean
    {
        /// <summary>
        /// The location is kept only as a name string, not as a reference to a location object.
        /// </summary>
        string _DefaultPrintLocationName;
        string _Description;
        int _Id;
        string _Name;

        public virtual System.String getJavaEntityClassName()
        { return "ch.evvirel.mlogistics.monomot.comm.datatypes.resource.MResourceDefaultPrintDevice"; }

        public string DefaultPrintLocationName
        {
            get { return this._DefaultPrintLocationName; }
            set { SetProperty(ref this._DefaultPrintLocationName, value); }
        }

        public string Description
        {
            get { return this._Description; }
            set { SetProperty(ref this._Description, value); }
        }

        public int Id
        {
            get { return this._Id; }
            set { SetProperty(ref this._Id, value); }
        }

        public string Name
        {
            get { return this._Name; }
            set { SetProperty(ref this._Name, value); }
        }

    }
}
