/*
 * Bindable bean for a scheduling region: an id, a name and a list of time zone strings.
 * MSchedulerPartition holds a list of these regions.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Scheduling
{

    public class MRegion : BindableBase, IBean
    {
        int _Id;
        string _Name;
        /// <summary>
        /// Starts null. The time zone strings are neither parsed nor checked here.
        /// </summary>
        List<string> _TimeZones;

        public virtual System.String getJavaEntityClassName()
        { return "ch.evvirel.mlogistics.monomot.comm.datatypes.scheduling.MRegion"; }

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

        public List<string> TimeZones
        {
            get { return this._TimeZones; }
            set { SetProperty(ref this._TimeZones, value); }
        }

    }
}
