/*
 * Represents one delivery line: expected, ordered and received quantities and serial numbers, a
 * material, a stock type, a single position and a collection of per-bin MDeliveryLinePosition
 * entries. One constructor fills it from a query result line. TotalReceivedQuantity and SavedOnMot
 * derive state from the received values, and ToStock turns the received data into an IStock.
 * Stored properties go through SetProperty with their own names; the derived ones have no backing
 * field and are computed on each read.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using System;
using MOT.Sql.warehousing;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Warehousing.Materials;
using System.Linq;



namespace MOT.Communication.Datatypes.Warehousing.Delivery
{
    public class MDeliveryLine : BindableBase , IBean 
    {

        /// <summary>
        /// State is a plain Int32 and its setter does not check it against these values, so any
        /// integer is accepted. A line built by either constructor starts at 0, the value of NONE.
        /// </summary>
        public const int NONE = 0;
        public const int PENDING = 10;
        public const int FULFILLED = 20;
        public const int CANCELLED = 30;
              
        private String _Comment;
        private Boolean _DemandCancelled;
        private Int32 _DemandLineId;
        private String _ExpectedBatchNr;
        private Int32 _ExpectedQuantity;
        private String _ExpectedSN;
        private Nullable<Int32> _ExpectedSplitValue;
        private String _FixedPlaceLayout;
        private Int32 _Id;
        private Int32 _LineNumber;
        /// <summary>
        /// MaterialMaster and MaterialMasterId are stored separately, and setting one never updates
        /// the other.
        /// </summary>
        private IMaterialMaster _MaterialMaster;
        private Int32 _MaterialMasterId;
        private Int32 _OrderedQuantity;
        private MMaterialPosition _Position;
        private ObservableRangeCollection<MDeliveryLinePosition> _Positions;
        private String _ReasonCode;
        private Nullable<Int32> _ReceivedQuantity;
        private String _ReceivedSN;
        private Int32 _State;
        private MStockType _StockType;
        private IDeliveryLineTaskInfo _TaskInfo;

        public MDeliveryLine()
        {
        }

        /// <summary>
        /// Copies eight fields from the query result line. ReceivedQuantity, Positions,
        /// MaterialMaster, Position, StockType and the remaining members keep their defaults, so
        /// right after this SavedOnMot is false and TotalReceivedQuantity is 0.
        /// </summary>
        public MDeliveryLine(MOT.Sql.logistics.delivery.IQrDeliveryNoteLine dl)
        {
            Id = dl.id;
            Comment = dl.comment;
            DemandCancelled = dl.dmdcancelled;
            DemandLineId = dl.demandlineid;
            ExpectedQuantity = dl.expectedqty;
            ExpectedSN = dl.expectedsn;
            LineNumber = dl.linenr;
            MaterialMasterId = dl.material_id;
        }

        /// <summary>
        /// Adds ReceivedQuantity, read as 0 when null, to the sum of Quantity over Positions, read
        /// as 0 when Positions is null. For example, ReceivedQuantity 5 with positions of 2 and 3
        /// gives 10. LINQ's Sum throws OverflowException if the position quantities overflow Int32.
        /// </summary>
        [Transient]
        public int TotalReceivedQuantity
        {
            get {
                return (ReceivedQuantity.HasValue ? ReceivedQuantity.Value : 0) + (Positions == null ? 0 : Positions .Sum(p => p.Quantity));
            }
        }

        /// <summary>
        /// True only when ReceivedQuantity has a value and either equals ExpectedQuantity or a
        /// ReasonCode is present. For example, expected 10 and received 8 gives false without a
        /// reason code and true with one, and a null ReceivedQuantity always gives false. Positions
        /// play no part here.
        /// </summary>
        public bool SavedOnMot
        {
            get
            {
                return ReceivedQuantity.HasValue
                    && (ReceivedQuantity == ExpectedQuantity || !ReasonCode.IsNullOrEmpty());
            }
        }


        /// <summary>
        /// Requires ReceivedQuantity to have a value, since .Value on a null Nullable throws
        /// InvalidOperationException. The stock gets ReceivedQuantity alone, not
        /// TotalReceivedQuantity, and the single Position rather than the per-bin Positions.
        /// </summary>
        public IStock ToStock()
        {
            // The stock object comes from BaseClass.GetInstance for the QrStock type, not from a
            // direct constructor call.
            var s = MOT.Sql.BaseClass.GetInstance<MOT.Sql.warehousing.QrStock>();
            s.MaterialMasterId = MaterialMasterId;
            s.MaterialMaster = MaterialMaster;
            s.Quantity = ReceivedQuantity.Value;
            s.SerialNumber = ReceivedSN;
            s.StockType = StockType;
            s.Position = Position;
            s.StockType = StockType;
            return s;
        }

        public virtual string getJavaEntityClassName() {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.delivery.MDeliveryLine";
        }

    
        public String Comment
        {
            get { return _Comment; }
            set { SetProperty(ref _Comment, value, nameof(Comment)); }
        }

    
        public Boolean DemandCancelled
        {
            get { return _DemandCancelled; }
            set { SetProperty(ref _DemandCancelled, value, nameof(DemandCancelled)); }
        }

    
        public Int32 DemandLineId
        {
            get { return _DemandLineId; }
            set { SetProperty(ref _DemandLineId, value, nameof(DemandLineId)); }
        }

    
        public String ExpectedBatchNr
        {
            get { return _ExpectedBatchNr; }
            set { SetProperty(ref _ExpectedBatchNr, value, nameof(ExpectedBatchNr)); }
        }

    
        public Int32 ExpectedQuantity
        {
            get { return _ExpectedQuantity; }
            set { SetProperty(ref _ExpectedQuantity, value, nameof(ExpectedQuantity)); }
        }

    
        public String ExpectedSN
        {
            get { return _ExpectedSN; }
            set { SetProperty(ref _ExpectedSN, value, nameof(ExpectedSN)); }
        }

    
        public Nullable<Int32> ExpectedSplitValue
        {
            get { return _ExpectedSplitValue; }
            set { SetProperty(ref _ExpectedSplitValue, value, nameof(ExpectedSplitValue)); }
        }

    
        public String FixedPlaceLayout
        {
            get { return _FixedPlaceLayout; }
            set { SetProperty(ref _FixedPlaceLayout, value, nameof(FixedPlaceLayout)); }
        }

    
        public Int32 Id
        {
            get { return _Id; }
            set { SetProperty(ref _Id, value, nameof(Id)); }
        }

    
        public Int32 LineNumber
        {
            get { return _LineNumber; }
            set { SetProperty(ref _LineNumber, value, nameof(LineNumber)); }
        }

    
        public IMaterialMaster MaterialMaster
        {
            get { return _MaterialMaster; }
            set { SetProperty(ref _MaterialMaster, value, nameof(MaterialMaster)); }
        }

    
        public Int32 MaterialMasterId
        {
            get { return _MaterialMasterId; }
            set { SetProperty(ref _MaterialMasterId, value, nameof(MaterialMasterId)); }
        }

    
        public Int32 OrderedQuantity
        {
            get { return _OrderedQuantity; }
            set { SetProperty(ref _OrderedQuantity, value, nameof(OrderedQuantity)); }
        }

    
        public MMaterialPosition Position
        {
            get { return _Position; }
            set { SetProperty(ref _Position, value, nameof(Position)); }
        }

    
        /// <summary>
        /// Replacing the collection goes through SetProperty; TotalReceivedQuantity reads whatever
        /// collection is set at the time it is called.
        /// </summary>
        public ObservableRangeCollection<MDeliveryLinePosition> Positions
        {
            get { return _Positions; }
            set { SetProperty(ref _Positions, value, nameof(Positions)); }
        }

    
        public String ReasonCode
        {
            get { return _ReasonCode; }
            set { SetProperty(ref _ReasonCode, value, nameof(ReasonCode)); }
        }

    
        /// <summary>
        /// A null value is read as 0 by TotalReceivedQuantity and as not saved by SavedOnMot, and
        /// it makes ToStock throw.
        /// </summary>
        public Nullable<Int32> ReceivedQuantity
        {
            get { return _ReceivedQuantity; }
            set { SetProperty(ref _ReceivedQuantity, value, nameof(ReceivedQuantity)); }
        }

    
        public String ReceivedSN
        {
            get { return _ReceivedSN; }
            set { SetProperty(ref _ReceivedSN, value, nameof(ReceivedSN)); }
        }

    
        public Int32 State
        {
            get { return _State; }
            set { SetProperty(ref _State, value, nameof(State)); }
        }

    
        public MStockType StockType
        {
            get { return _StockType; }
            set { SetProperty(ref _StockType, value, nameof(StockType)); }
        }

    
        /// <summary>
        /// Typed as the IDeliveryLineTaskInfo interface, so any implementation, such as
        /// MDeliveryLineTaskInfo, can be assigned.
        /// </summary>
        public IDeliveryLineTaskInfo TaskInfo
        {
            get { return _TaskInfo; }
            set { SetProperty(ref _TaskInfo, value, nameof(TaskInfo)); }
        }

    
    }
}
