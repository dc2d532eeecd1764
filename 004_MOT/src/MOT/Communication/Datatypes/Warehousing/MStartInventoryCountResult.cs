/*
 * Bean that pairs a list of MInventoryCount entries with an integer inventory task id. Both
 * setters go through BindableBase.SetProperty, and getJavaEntityClassName returns the same fixed
 * Java-style class name for every instance.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing
{
    public class MStartInventoryCountResult : BindableBase, IBean{

        public virtual string getJavaEntityClassName(){
	        return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.MStartInventoryCountResult";
        }
        /// <summary>
        /// Null until a caller assigns it; nothing in this class creates the list.
        /// </summary>
        private List<MInventoryCount> _ExpectedInventoryCount;
        private int _InventoryTaskId;
        
        public List<MInventoryCount> ExpectedInventoryCount
        {
            get { return _ExpectedInventoryCount; }
            set { SetProperty(ref _ExpectedInventoryCount, value); }
        }

        public int InventoryTaskId
        {
            get { return _InventoryTaskId; }
            set { SetProperty(ref _InventoryTaskId, value); }
        }

    }
}
