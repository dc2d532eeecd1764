/*
 * Holds one scheduler partition item as a bindable bean: its Id, BuId, a region id and name, and a
 * list of MSchedPartItemParameter values, each stored through SetProperty.
 */
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Resourcecalendar
{
    public class MSchedulerPartitionItem : BindableBase, IBean
    {
        private int _BuId;

        private int _Id;

        private List<MSchedPartItemParameter> _Parameters;

        private int _RegionId;

        private string _RegionName;

        public int BuId { get { return _BuId; } set { SetProperty(ref _BuId, value); } }

        public int Id { get { return _Id; } set { SetProperty(ref _Id, value); } }

        /// <summary>
        /// Null until assigned, because the class never creates the list itself, so readers must
        /// allow for a null Parameters.
        /// </summary>
        public List<MSchedPartItemParameter> Parameters { get { return _Parameters; } set { SetProperty(ref _Parameters, value); } }

        public int RegionId { get { return _RegionId; } set { SetProperty(ref _RegionId, value); } }

        public string RegionName { get { return _RegionName; } set { SetProperty(ref _RegionName, value); } }

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.resourcecalendar.MSchedulerPartitionItem";
        }
    }
}
