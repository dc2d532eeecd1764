/*
 * Maps one line of a delivery between the communication type MDeliveryLine and a row in
 * tbdeliveryline. fromMDeliveryLine builds the row from an incoming line plus the owning
 * delivery's Id. ToMDeliveryLine builds an outgoing line back, resolving the material through the
 * application's MaterialMasterManager. Most persisted properties go through SetProperty for change
 * notification. Setting ReceivedQuantity recomputes the transient ReasonExpected flag against
 * ExpectedQuantity.
 */
using System;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing.Materials;

namespace MOT.Storage.OM
{
    [TableName(TableName)]
    [AutoIncrementalId(false)]
    public class DeliveryLine : BindableBase
    {
        public const string TableName = "tbdeliveryline";
        public const int Version = 9;

        bool _reasonExpected;

        int _DeliveryId;

        /// <summary>
        /// Copies each listed value from mdl and stamps the row with deliveryId. The initializer
        /// sets ExpectedQuantity before ReceivedQuantity, so ReasonExpected is computed against the
        /// incoming expected value; setting them the other way round would compare against the
        /// default of zero. The MaterialMaster constructor throws ArgumentNullException when
        /// mdl.MaterialMaster is null, so the incoming line must carry its material.
        /// </summary>
        public static DeliveryLine fromMDeliveryLine(int deliveryId, MDeliveryLine mdl)
        {
            return new DeliveryLine()
                    {
                        DeliveryId = deliveryId,
                        LineNumber = mdl.LineNumber,
                        ExpectedQuantity = mdl.ExpectedQuantity,
                        ExpectedSN = mdl.ExpectedSN,
                        ExpectedBatchNr = mdl.ExpectedBatchNr,
                        ExpectedSplitValue = mdl.ExpectedSplitValue,
                        Id = mdl.Id,
                        ReasonCode = mdl.ReasonCode,
                        ReceivedQuantity = mdl.ReceivedQuantity,
                        ReceivedSN = mdl.ReceivedSN,
                        MaterialMasterId = mdl.MaterialMasterId,
                        MaterialMaster = new MaterialMaster(mdl.MaterialMaster),
                        TaskInfo = mdl.TaskInfo,
                        StockType = mdl.StockType
                    };

        }
     
        /// <summary>
        /// Looks the material up by MaterialMasterId through MaterialMasterManager instead of using
        /// the cached MaterialMaster property, so the result reflects the manager's current data;
        /// MaterialMaster ends up null when the lookup yields null. Positions always starts as a
        /// new, empty collection.
        /// </summary>
        internal MDeliveryLine ToMDeliveryLine()
        {
            IMaterialMaster mm = (MLApplication.MLInstance.MaterialMasterManager.FindByMaterialId(MaterialMasterId))?.Value;
            return new MDeliveryLine()
            {
                LineNumber = LineNumber,
                ExpectedQuantity = ExpectedQuantity,
                ExpectedSN = ExpectedSN,
                ExpectedSplitValue = ExpectedSplitValue,
                Id = Id,
                ReasonCode = ReasonCode,
                ReceivedQuantity = ReceivedQuantity,
                ReceivedSN = ReceivedSN,
                MaterialMasterId = MaterialMasterId,
                MaterialMaster = mm,
                Positions = new EvviRel.AppBase.Utils.ObservableRangeCollection<MDeliveryLinePosition>(),
                TaskInfo = TaskInfo,
                StockType = StockType,
                ExpectedBatchNr = this.ExpectedBatchNr
            };
        }

        /// <summary>
        /// Derived flag that is not stored in the table. Within this class only the
        /// ReceivedQuantity setter writes it, so it reflects the quantities as of the last
        /// ReceivedQuantity assignment.
        /// </summary>
        [Transient]
        public bool ReasonExpected
        {
            get
            {
                return _reasonExpected;
            }

            set
            {
                SetProperty(ref _reasonExpected, value);
            }
        }

        [ForeignKey("tbdelivery", "Id")]
        public int DeliveryId
        {
            get
            {
                return _DeliveryId;
            }

            set
            {
                SetProperty(ref _DeliveryId, value);
            }
        }

        int _LineNumber;
        public int LineNumber
        {
            get
            {
                return _LineNumber;
            }

            set
            {
                SetProperty(ref _LineNumber, value);
            }
        }

        int _ExpectedQuantity;
        public int ExpectedQuantity
        {
            get
            {
                return _ExpectedQuantity;
            }

            set
            {
                SetProperty(ref _ExpectedQuantity, value);
            }
        }

        string _ExpectedSN;
        public string ExpectedSN
        {
            get
            {
                return _ExpectedSN;
            }

            set
            {
                SetProperty(ref _ExpectedSN, value);
            }
        }

        /// <summary>
        /// Plain auto-property, so unlike its neighbours it raises no change notification when set.
        /// </summary>
        public string ExpectedBatchNr { get; set; }

        int? _ExpectedSplitValue;
        public int? ExpectedSplitValue
        {
            get
            {
                return _ExpectedSplitValue;
            }

            set
            {
                SetProperty(ref _ExpectedSplitValue, value);
            }
        }

        int _Id;
        public int Id
        {
            get
            {
                return _Id;
            }

            set
            {
                SetProperty(ref _Id, value);
            }
        }

        string _reasonCode;
        public string ReasonCode
        {
            get
            {
                return _reasonCode;
            }

            set
            {
                SetProperty(ref _reasonCode, value);
            }
        }

        MStockType _stockType;
        [BlobSerialized]
        public MStockType StockType
        {
            get
            {
                return _stockType;
            }

            set
            {
                SetProperty(ref _stockType, value);
            }
        }

        int? _ReceivedQuantity;
        public int? ReceivedQuantity
        {
            get
            {
                return _ReceivedQuantity;
            }

            set
            {
                SetProperty(ref _ReceivedQuantity, value);

                // A reason is expected when nothing was received or the count differs from the
                // expected one. Example: expected 10 and received 8 gives true, received 10 gives
                // false, and null gives true. Changing ExpectedQuantity afterwards does not
                // recompute the flag.
                if (_ReceivedQuantity != null && _ReceivedQuantity.Value != _ExpectedQuantity ||
                   _ReceivedQuantity == null)
                {
                    this.ReasonExpected = true;
                }
                else
                {
                    this.ReasonExpected = false;
                }
            }
        }

        string _ReceivedSN;
        public string ReceivedSN
        {
            get
            {
                return _ReceivedSN;
            }

            set
            {
                SetProperty(ref _ReceivedSN, value);
            }
        }

        IDeliveryLineTaskInfo _TaskInfo;

        
        [BlobSerialized]
        public IDeliveryLineTaskInfo TaskInfo
        {
            get
            {
                return _TaskInfo;
            }

            set
            {
                SetProperty(ref _TaskInfo, value);
            }
        }

        int _MaterialMasterId;
        /// <summary>
        /// Links to the material master table and names MaterialMaster as the child property for
        /// the related row.
        /// </summary>
        [ForeignKey("matmastdb.tbmaterialmaster", referencedPropertyName: "Id", childPropertyName: "MaterialMaster", false)]
        public int MaterialMasterId
        {
            get
            {
                return _MaterialMasterId;
            }

            set
            {
                SetProperty(ref _MaterialMasterId, value);
            }
        }

        /// <summary>
        /// This is only a cached instance. It may be changed between ReLoads!
        /// </summary>
        [Transient]
        public MaterialMaster MaterialMaster { get; set; } // only a cached infomartion.

    }

}
