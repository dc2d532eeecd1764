/*
 * Describes a service that a task requires: description, duration, quantity, an external
 * reference, a service master object with its id, and the owning TaskId. All values are bindable
 * through SetProperty, and nothing links the object to its id.
 */
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Warehousing;

namespace MOT.Communication.Datatypes.Task
 {
    public class MTaskRequiredService : BindableBase, IBean
    {
      
        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskRequiredService";
        }
        private string _Description;
        /// <summary>
        /// Duration is a non-nullable int here, so a missing duration reads as 0, unlike the
        /// nullable Duration on MTaskPosition.
        /// </summary>
        private int _Duration;
        private string _ExternalRef;
        private int _Id;
        private int _Quantity;
        /// <summary>
        /// ServiceMaster and ServiceMasterId are set independently, so assigning one leaves the
        /// other as it was.
        /// </summary>
        private MServiceMaster _ServiceMaster;
        private int _ServiceMasterId;
        private int _TaskId;
        public string Description { get { return _Description; } set { SetProperty(ref _Description, value); } }
        public int Duration { get { return _Duration; } set { SetProperty(ref _Duration, value); } }
        public string ExternalRef { get { return _ExternalRef; } set { SetProperty(ref _ExternalRef, value); } }
        public int Id { get { return _Id; } set { SetProperty(ref _Id, value); } }
        public int Quantity { get { return _Quantity; } set { SetProperty(ref _Quantity, value); } }
        public MServiceMaster ServiceMaster { get { return _ServiceMaster; } set { SetProperty(ref _ServiceMaster, value); } }
        public int ServiceMasterId { get { return _ServiceMasterId; } set { SetProperty(ref _ServiceMasterId, value); } }
        public int TaskId { get { return _TaskId; } set { SetProperty(ref _TaskId, value); } }
    }
}
