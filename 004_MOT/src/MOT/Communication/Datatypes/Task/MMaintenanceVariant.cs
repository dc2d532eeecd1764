/*
 * Carries a maintenance variant: a description plus a list of MMaintenanceItem entries, each with
 * its own group keys and Included flag. The class holds these as plain properties routed through
 * SetProperty and runs no logic of its own.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Task
{
    public class MMaintenanceVariant : BindableBase, IBean
    {
        private String _Description;
        private List<MMaintenanceItem> _Items;

        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MMaintenanceVariant";
        }

        public String Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value, "Description"); }

        }

        public List<MMaintenanceItem> Items
        {
            get { return _Items; }
            set { SetProperty(ref _Items, value, "Items"); }

        }


    }

}
