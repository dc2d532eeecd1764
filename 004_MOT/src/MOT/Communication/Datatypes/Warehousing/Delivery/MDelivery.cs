/*
 * MDelivery is a bindable record for a delivery note. It can be filled from an IQrDeliveryNote or
 * built empty and filled through its properties. It also gives a few read-only views: a short
 * delivery id taken from ExternalId, and a task id and common key taken from the first delivery
 * line. Every stored property except LocallyFinished goes through BindableBase.SetProperty.
 * getJavaEntityClassName supplies the entity name used when the object is serialized for the Java
 * side.
 */
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Warehousing.Materials;
using MOT.Storage.OM;
using System;
using EvviRel.AppBase.Model;
using MOT.Sql.logistics.delivery;

namespace MOT.Communication.Datatypes.Warehousing.Delivery
{
    public class MDelivery : BindableBase, IBean
    {
        /// <summary>
        /// Known delivery-note state codes, in ascending order along the flow, with cancelled set
        /// apart at 90. State is a plain int, so nothing limits it to these values.
        /// </summary>
        public const int DELIVERY_NOTE_STATE_CREATED = 0;
        public const int DELIVERY_NOTE_STATE_PICKED = 10;
        public const int DELIVERY_NOTE_STATE_SENT = 20;
        public const int DELIVERY_NOTE_STATE_ARRIVED = 25;
        public const int DELIVERY_NOTE_STATE_RECEIVED = 30;
        public const int DELIVERY_NOTE_STATE_CANCELLED = 90;

        private String _Barcode;
        private ObservableRangeCollection<MDeliveryLine> _DeliveryLines;
        private String _DestStorageLocName;
        private int _DestinationId;
        private DateTime? _ExpectedDeliveryDate;
        private String _ExternalId;
        private String _ExternalId2;
        private int _Id;
        private bool _ReadOnly;
        private String _Reference;
        private int _SourceId;
        private String _SourceStoragaLocName;
        private int _State;
        private string _VanExternalId;
        private string _VanLicPlateNr;

        public MDelivery() { }
        /// <summary>
        /// Copies the note's fields one to one, and the source location name lands in
        /// SourceStoragaLocName. Reference, ReadOnly, VanExternalId and VanLicPlateNr are not set
        /// here.
        /// </summary>
        public MDelivery(IQrDeliveryNote delivery)
        {
            Id = delivery.id;
            Barcode = delivery.barcode;
            DestinationId = delivery.deststlocid;
            DestStorageLocName = delivery.deststlocname;
            ExpectedDeliveryDate = delivery.expecteddeliverydate;
            ExternalId = delivery.externalid;
            ExternalId2 = delivery.externalid2;
            SourceId = delivery.srcstlocid;
            SourceStoragaLocName = delivery.srcstlocname;
            State = delivery.state;

            // Starts with an empty, non-null line list, so TaskId is null and CommonKey is "--"
            // until lines are added. The parameterless constructor leaves DeliveryLines null
            // instead, and both getters guard against that.
            DeliveryLines = new ObservableRangeCollection<MDeliveryLine>();
        }

        /// <summary>
        /// Returns the part of ExternalId before its first dash, so "4711-03" gives "4711". With no
        /// dash, or a dash at position 0, the whole ExternalId is returned, so "-03" stays "-03". A
        /// null or empty ExternalId gives "--", and so does any exception raised while cutting.
        /// </summary>
        public string CustomDeliveryId
        {
            get
            {
                string response = "--";
                if (!String.IsNullOrEmpty(ExternalId))
                {
                    response = ExternalId;
                    try {
                        int pos = response.IndexOf('-');
                        if (pos> 0)
                        {
                            response = response.Substring(0, pos);
                        }
                    } catch (Exception)
                    {
                        response = "--";
                    }

                }
                return response;
            }
        }

        /// <summary>
        /// Reads the task id from the first delivery line only. It is null when there are no lines
        /// or when that line has no TaskInfo.
        /// </summary>
        public int? TaskId {
            get {
                int? response = null;
                if (DeliveryLines != null && DeliveryLines.Count > 0)
                {
                    response = DeliveryLines[0].TaskInfo?.TaskId;
                }
                return response;
            }
        }
        /// <summary>
        /// Gives "--" only when there are no lines. When the first line exists but its TaskInfo is
        /// null, the conditional access returns null instead of "--".
        /// </summary>
        public string CommonKey
        {
            get
            {
                string response = "--";
                if (DeliveryLines != null && DeliveryLines.Count > 0)
                {
                    response = DeliveryLines[0].TaskInfo?.CommonKey;
                }
                return response;
            }
        }
        /// <summary>
        /// A plain auto-property that bypasses SetProperty, unlike the other stored values.
        /// </summary>
        public bool LocallyFinished { get; set; }

        //Info for java serialization 
        public virtual String getJavaEntityClassName()
        {
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.warehousing.delivery.MDelivery";
        }
        //Info for java serialization (end) 

        public string Barcode { get { return _Barcode; } set { SetProperty(ref _Barcode, value); } }
        /// <summary>
        /// Replacing the whole collection goes through SetProperty. Adding or removing lines inside
        /// it does not touch this setter.
        /// </summary>
        public ObservableRangeCollection<MDeliveryLine> DeliveryLines { get { return _DeliveryLines; } set { SetProperty(ref _DeliveryLines, value); } }
        public string DestStorageLocName { get { return _DestStorageLocName; } set { SetProperty(ref _DestStorageLocName, value); } }
        public int DestinationId { get { return _DestinationId; } set { SetProperty(ref _DestinationId, value); } }
        public DateTime? ExpectedDeliveryDate { get { return _ExpectedDeliveryDate; } set { SetProperty(ref _ExpectedDeliveryDate, value); } }
        public string ExternalId { get { return _ExternalId; } set { SetProperty(ref _ExternalId, value); } }
        public string ExternalId2 { get { return _ExternalId2; } set { SetProperty(ref _ExternalId2, value); } }
        public int Id { get { return _Id; } set { SetProperty(ref _Id, value); } }
        public bool ReadOnly { get { return _ReadOnly; } set { SetProperty(ref _ReadOnly, value); } }
        public string Reference { get { return _Reference; } set { SetProperty(ref _Reference, value); } }
        public int SourceId { get { return _SourceId; } set { SetProperty(ref _SourceId, value); } }
        public string SourceStoragaLocName { get { return _SourceStoragaLocName; } set { SetProperty(ref _SourceStoragaLocName, value); } }
        public int State { get { return _State; } set { SetProperty(ref _State, value); } }
        public string VanExternalId { get { return _VanExternalId; } set { SetProperty(ref _VanExternalId, value); } }
        public string VanLicPlateNr { get { return _VanLicPlateNr; } set { SetProperty(ref _VanLicPlateNr, value); } }



    }
}
