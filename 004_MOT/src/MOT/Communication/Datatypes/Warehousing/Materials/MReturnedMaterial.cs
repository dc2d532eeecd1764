/*
 * Records one returned material: which material master it is, as both an id and an IMaterialMaster
 * object, and how many. It also holds identifying numbers (serial, batch, split value, barcode), a
 * state and reason code, category strings and a destination storage location. Every property
 * writes through SetProperty. The class holds no logic, so keeping related fields consistent rests
 * on the code that fills it.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Warehousing.Materials
{
    /// <summary>
    /// Material that a technician returns from a task, with the reason and the state it is in.
    /// </summary>
    public class MReturnedMaterial : BindableBase, IBean
    {
        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.materials.MReturnedMaterial";
        }

        private int _Id;

        public int Id
        {
            get => _Id;
            set => SetProperty(ref _Id, value);
        }

        /// <summary>
        /// Nullable: null means the return is not tied to any task.
        /// </summary>
        private int? _TaskId;

        public int? TaskId
        {
            get => _TaskId;
            set => SetProperty(ref _TaskId, value);
        }

        private int _MaterialMasterId;

        public int MaterialMasterId
        {
            get => _MaterialMasterId;
            set => SetProperty(ref _MaterialMasterId, value);
        }

        /// <summary>
        /// Typed as the interface, so it can hold a local row or an MMaterialMaster. It is
        /// independent of MaterialMasterId, and neither is updated from the other.
        /// </summary>
        private IMaterialMaster _MaterialMaster;

        public IMaterialMaster MaterialMaster
        {
            get => _MaterialMaster;
            set => SetProperty(ref _MaterialMaster, value);
        }

        /// <summary>
        /// A plain int with no check, so zero or negative quantities are stored as given.
        /// </summary>
        private int _Quantity;

        public int Quantity
        {
            get => _Quantity;
            set => SetProperty(ref _Quantity, value);
        }

        private string _SerialNr;

        public string SerialNr
        {
            get => _SerialNr;
            set => SetProperty(ref _SerialNr, value);
        }

        private string _BatchNumber;

        public string BatchNumber
        {
            get => _BatchNumber;
            set => SetProperty(ref _BatchNumber, value);
        }

        private string _SplitValue;

        public string SplitValue
        {
            get => _SplitValue;
            set => SetProperty(ref _SplitValue, value);
        }

        /// <summary>
        /// EquipmentState and ReasonCode are nullable int codes; null means no value was chosen,
        /// which is distinct from 0.
        /// </summary>
        private int? _EquipmentState;

        public int? EquipmentState
        {
            get => _EquipmentState;
            set => SetProperty(ref _EquipmentState, value);
        }

        private int? _ReasonCode;

        public int? ReasonCode
        {
            get => _ReasonCode;
            set => SetProperty(ref _ReasonCode, value);
        }

        private string _BarCode;

        public string BarCode
        {
            get => _BarCode;
            set => SetProperty(ref _BarCode, value);
        }

        private string _ErrorDescription;

        public string ErrorDescription
        {
            get => _ErrorDescription;
            set => SetProperty(ref _ErrorDescription, value);
        }

        /// <summary>
        /// Only a stored flag; this class itself does not refuse writes when it is true.
        /// </summary>
        private bool _Readonly;

        public bool Readonly
        {
            get => _Readonly;
            set => SetProperty(ref _Readonly, value);
        }

        /// <summary>
        /// Category strings exist for 1, 2 and 4 only; there is no Cat3 property.
        /// </summary>
        private string _Cat1;

        public string Cat1
        {
            get => _Cat1;
            set => SetProperty(ref _Cat1, value);
        }

        private string _Cat2;

        public string Cat2
        {
            get => _Cat2;
            set => SetProperty(ref _Cat2, value);
        }

        private string _Cat4;

        public string Cat4
        {
            get => _Cat4;
            set => SetProperty(ref _Cat4, value);
        }

        private bool _InventoryRelevant;

        public bool InventoryRelevant
        {
            get => _InventoryRelevant;
            set => SetProperty(ref _InventoryRelevant, value);
        }

        /// <summary>
        /// A non-nullable int, so an unset destination reads as 0.
        /// </summary>
        private int _DestStorageLocationId;

        public int DestStorageLocationId
        {
            get => _DestStorageLocationId;
            set => SetProperty(ref _DestStorageLocationId, value);
        }
    }
}
