/*
 * Bindable bean for a scheduler partition: an id, a name and the list of MRegion objects it
 * contains. Each setter hands its value to the inherited SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Scheduling
{

    public class MSchedulerPartition : BindableBase, IBean
    {
        private int _Id;
        System.String _Name;
        /// <summary>
        /// Starts null until assigned. The regions are held as whole MRegion objects, so their time
        /// zones travel with the partition.
        /// </summary>
        List<MRegion> _Regions;

        public virtual System.String getJavaEntityClassName()
        { return "ch.evvirel.mlogistics.monomot.comm.datatypes.scheduling.MSchedulerPartition"; }

        public int Id
        {
            get { return this._Id; }
            set { SetProperty(ref this._Id, value); }
        }

        public System.String Name
        {
            get { return this._Name; }
            set { SetProperty(ref this._Name, value); }
        }

        public List<MRegion> Regions
        {
            get { return this._Regions; }
            set { SetProperty(ref this._Regions, value); }
        }

    }
}
