/*
 * Describes a material that a task requires: quantity and vanstock quantity, a material master
 * object with its id, a pickup location id and name, ownership and user status codes, category
 * strings, serial number, container, tag, comments, attachments and a material position. Most
 * fields go through SetProperty. OwnershipTxt and Aggregated are auto properties that bypass it.
 * Several values come in pairs (object and id, id and name, code and text) that are stored
 * independently, so nothing here keeps each pair consistent.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Communication.Datatypes.Task
{
    public class MTaskRequiredMaterial : BindableBase, IBean
    {
        

       
        /// <summary>
        /// Stored apart from the integer Ownership code and not derived from it, so setting one
        /// leaves the other unchanged.
        /// </summary>
        public string OwnershipTxt { get; set; }
       
        public virtual string getJavaEntityClassName()
        {
            return
                "ch.evvirel.mlogistics.monomot.comm.datatypes.task.MTaskRequiredMaterial";
        }

        /// <summary>
        /// Marked Transient, and it bypasses SetProperty.
        /// </summary>
        [Transient]
        public bool Aggregated { get; set; }

        /// <summary>
        /// Null until a list is assigned.
        /// </summary>
        private List<MAttachment> _Attachments;
        private string _Cat1;
        private string _Cat2;
        private string _Cat3;
        private string _Cat4;
        private string _Cat5;
        private string _Cat6;
        /// <summary>
        /// The category fields run Cat1 to Cat6 and then Cat8; there is no Cat7 member.
        /// </summary>
        private string _Cat8;
        private string _Comments;
        private string _Container;
        private int _DeliveryMode;
        private string _Description;
        private int _Id;
        /// <summary>
        /// MaterialMaster and MaterialMasterId are stored independently, so assigning the object
        /// does not update the id, and the reverse is also true.
        /// </summary>
        private IMaterialMaster _MaterialMaster;
        private int _MaterialMasterId;
        /// <summary>
        /// Ownership and UserStatus are nullable, so null stays distinct from a 0 code.
        /// </summary>
        private int? _Ownership;
        /// <summary>
        /// PickupLocationId and PickupLocationName are set independently and are not checked
        /// against each other.
        /// </summary>
        private int _PickupLocationId;
        private string _PickupLocationName;
        private MMaterialPosition _Position;
        /// <summary>
        /// Quantity and QuantityOnVanstock are separate ints that are not compared or limited here.
        /// </summary>
        private int _Quantity;
        private string _SerialNumber;
        private string _Tag;
        /// <summary>
        /// The task is referenced twice, by the int TaskId and by the string TaskInternaId, and
        /// each is set on its own.
        /// </summary>
        private int _TaskId;
        private string _TaskInternaId;
        private int? _UserStatus;
        private int _QuantityOnVanstock;
        
        
        public List<MAttachment> Attachments { get { return _Attachments; } set { SetProperty(ref _Attachments, value); } }
        public string Cat1 { get { return _Cat1; } set { SetProperty(ref _Cat1, value); } }
        public string Cat2 { get { return _Cat2; } set { SetProperty(ref _Cat2, value); } }
        public string Cat3 { get { return _Cat3; } set { SetProperty(ref _Cat3, value); } }
        public string Cat4 { get { return _Cat4; } set { SetProperty(ref _Cat4, value); } }
        public string Cat5 { get { return _Cat5; } set { SetProperty(ref _Cat5, value); } }
        public string Cat6 { get { return _Cat6; } set { SetProperty(ref _Cat6, value); } }
        public string Cat8 { get { return _Cat8; } set { SetProperty(ref _Cat8, value); } }
        public string Comments { get { return _Comments; } set { SetProperty(ref _Comments, value); } }
        public string Container { get { return _Container; } set { SetProperty(ref _Container, value); } }
        public int DeliveryMode { get { return _DeliveryMode; } set { SetProperty(ref _DeliveryMode, value); } }
        public string Description { get { return _Description; } set { SetProperty(ref _Description, value); } }
        public int Id { get { return _Id; } set { SetProperty(ref _Id, value); } }
        public IMaterialMaster MaterialMaster { get { return _MaterialMaster; } set { SetProperty(ref _MaterialMaster, value); } }
        public int MaterialMasterId { get { return _MaterialMasterId; } set { SetProperty(ref _MaterialMasterId, value); } }
        public int? Ownership { get { return _Ownership; } set { SetProperty(ref _Ownership, value); } }
        public int PickupLocationId { get { return _PickupLocationId; } set { SetProperty(ref _PickupLocationId, value); } }
        public string PickupLocationName { get { return _PickupLocationName; } set { SetProperty(ref _PickupLocationName, value); } }
        public MMaterialPosition Position { get { return _Position; } set { SetProperty(ref _Position, value); } }
        public int Quantity { get { return _Quantity; } set { SetProperty(ref _Quantity, value); } }
        public string SerialNumber { get { return _SerialNumber; } set { SetProperty(ref _SerialNumber, value); } }
        public string Tag { get { return _Tag; } set { SetProperty(ref _Tag, value); } }
        public int TaskId { get { return _TaskId; } set { SetProperty(ref _TaskId, value); } }
        public string TaskInternaId { get { return _TaskInternaId; } set { SetProperty(ref _TaskInternaId, value); } }
        public int? UserStatus { get { return _UserStatus; } set { SetProperty(ref _UserStatus, value); } }
        public int QuantityOnVanstock { get { return _QuantityOnVanstock; } set { SetProperty(ref _QuantityOnVanstock, value); } }
    }
}
