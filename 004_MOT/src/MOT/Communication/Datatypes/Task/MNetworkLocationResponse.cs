/*
 * Wraps a list of MNetworkLocation objects together with a separate DiffCount integer. Nothing
 * here derives DiffCount from the list or checks it against the list's size, so the two are set
 * independently.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using System;
using System.Collections.Generic;

namespace MOT.Communication.Datatypes.Task
{
    public class MNetworkLocationResponse : BindableBase, IBean
    {
        private Int32 _DiffCount;
        private List<MNetworkLocation> _List;

        public virtual String getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MNetworkLocationResponse";
        }

        public Int32 DiffCount
        {
            get { return _DiffCount; }
            set { SetProperty(ref _DiffCount, value, "DiffCount"); }

        }

        public List<MNetworkLocation> List
        {
            get { return _List; }
            set { SetProperty(ref _List, value, "List"); }
        }
    }

}
