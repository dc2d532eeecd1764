using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Storage.OM;
using System;

namespace MOT.Communication.Datatypes.Task
{
    /// <summary>
    /// Maintenance item keyed by main group, group and subgroup; Included is stored with the item
    /// but plays no part in matching.
    /// </summary>
    public class MMaintenanceItem : BindableBase, IBean
    {
        private String _Group;
        private Boolean _Included;
        private String _MainGroup;
        private String _SubGroup;

        /// <summary>
        /// Check if the maintenance item matches the material master.  Only maingroup, group and subgroup of the material master <code>mm</code> are regarded
        /// </summary>
        /// <param name="mm"></param>
        /// <returns></returns>
        public Boolean Matches(MMaterialMaster mm)
        {
            // Each level matches when the material value is "*" and this item has a non-null value
            // there, or when both values are equal, with two nulls counting as equal. A wildcard
            // never matches a null level on the item, and "*" on the item itself is compared
            // literally.
            return ("*".Equals(mm.MainGroup) && MainGroup != null || String.Equals(mm.MainGroup, MainGroup)) &&
                   ("*".Equals(mm.Group) && Group != null || String.Equals(mm.Group, Group)) &&
                   ("*".Equals(mm.SubGroup) && SubGroup != null || String.Equals(mm.SubGroup, SubGroup));
        }


        /// <summary>
        /// Check if the maintenance item matches the service master.  Only customer maingroup, group and subgroup of the service master <code>sm</code> are regarded
        /// </summary>
        /// <param name="sm"></param>
        /// <returns></returns>
        public Boolean Matches(ServiceMaster sm)
        {            
            // Same rule as for materials, but checked against the customer groups of the service
            // master, so a service matches through its customer classification.
            return ("*".Equals(sm.CustomerMaingroup) && MainGroup != null || String.Equals(sm.CustomerMaingroup, MainGroup)) &&
                   ("*".Equals(sm.CustomerGroup) && Group != null || String.Equals(sm.CustomerGroup, Group)) &&
                   ("*".Equals(sm.CustomerSubgroup) && SubGroup != null || String.Equals(sm.CustomerSubgroup, SubGroup));
        }


        /// <summary>
        /// The returned name identifies this object's class to the server, so it must stay in step
        /// with the server class when renaming.
        /// </summary>
        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MMaintenanceItem";
        }

        public String Group
        {
            get { return _Group; }
            set { SetProperty(ref _Group, value, "Group"); }

        }

        public Boolean Included
        {
            get { return _Included; }
            set { SetProperty(ref _Included, value, "Included"); }

        }

        public String MainGroup
        {
            get { return _MainGroup; }
            set { SetProperty(ref _MainGroup, value, "MainGroup"); }

        }

        public String SubGroup
        {
            get { return _SubGroup; }
            set { SetProperty(ref _SubGroup, value, "SubGroup"); }

        }


    }

}
