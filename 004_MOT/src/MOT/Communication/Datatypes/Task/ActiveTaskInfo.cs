/*
 * Holds a task id and a map of MNetwork objects keyed by nullable integers. Both properties are
 * assigned through the base class's SetProperty under their own names, and getJavaEntityClassName
 * returns a fixed dotted class name.
 */
using MOT.Communication.Datatypes.Networks;
using EvviRel.AppBase.Model;
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Task
{
    public class ActiveTaskInfo : BindableBase , IBean 
    {
        /// <summary>
        /// Although the key type is nullable, Dictionary rejects a null key.
        /// </summary>
        private Dictionary<Nullable<Int32>, MNetwork> _Networks;
        private Int32 _TaskId;


        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.task.ActiveTaskInfo";
        }
    
        public Dictionary<Nullable<Int32>, MNetwork> Networks
        {
            get { return _Networks; }
            set { SetProperty(ref _Networks, value, nameof(Networks)); }
        }

    
        public Int32 TaskId
        {
            get { return _TaskId; }
            set { SetProperty(ref _TaskId, value, nameof(TaskId)); }
        }

    }
}
