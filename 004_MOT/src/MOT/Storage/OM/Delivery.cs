/*
 * Wraps a delivery (MDelivery) as a bindable row of tbdelivery. The full MDelivery is stored as a
 * blob, alongside Id, DestinationId, Hash and StatusOnMOT columns. DeliveryLines is kept only in
 * memory. fromMDelivery builds the row and its line objects from an MDelivery. ToMDelivery goes
 * the other way and writes the current lines back into the stored MDelivery.
 */
using System;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using System.Xml.Serialization;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using System.Linq;

namespace MOT.Storage.OM
{
    [TableName(Delivery.TableName)]
    [AutoIncrementalId(false)]
    public class Delivery : EvviRel.AppBase.Model.BindableBase
    {
        public const string TableName = "tbdelivery";
        public const int Version = 8;

        private int _Id;
        public int Id
        {
            get { return this._Id;}
            set
            {
                this.SetProperty(ref this._Id, value, "Id");
            }
        }


        public long Hash { get; set; }

        private ObservableRangeCollection<DeliveryLine> _DeliveryLines;

        /// <summary>
        /// Marked Transient, so the lines are not saved with the row. They are filled by
        /// fromMDelivery, and ToMDelivery reads them back.
        /// </summary>
        [Transient]
        public ObservableRangeCollection<DeliveryLine> DeliveryLines
        {
            get { return this._DeliveryLines; }
            set
            {
                this.SetProperty(ref this._DeliveryLines, value, "DeliveryLines");
            }
        }

        private int _destinationId;
        public int DestinationId
        {
            get { return this._destinationId; }
            set
            {
                this.SetProperty(ref this._destinationId, value, "DestinationId");
            }
        }

        private MDelivery _delivery;
        /// <summary>
        /// This setter assigns the field directly and never calls SetProperty, unlike the other
        /// properties.
        /// </summary>
        [BlobSerialized]
        public MDelivery MDelivery
        {
            get { return _delivery; }
            set { _delivery = value; }
        }

        private int _StatusOnMOT;
        public int StatusOnMOT
        {
            get { return this._StatusOnMOT;}
            set
            {
                this.SetProperty(ref this._StatusOnMOT, value, "StatusOnMOT");
            }
        }

        /// <summary>
        /// Lines are added in ascending LineNumber order, and each one is given the delivery's Id.
        /// If md.DeliveryLines is null, DeliveryLines stays null rather than becoming an empty
        /// collection.
        /// </summary>
        public static Delivery fromMDelivery(MDelivery md)
        {
            Delivery d = new Delivery();
            d.Id = md.Id;
            d.DestinationId = md.DestinationId;
            d.MDelivery = md;
            if (md.DeliveryLines != null)
            {
                d.DeliveryLines = new ObservableRangeCollection<DeliveryLine>();
                foreach (MDeliveryLine mdl in md.DeliveryLines.OrderBy(dl => dl.LineNumber))
                {
                    d.DeliveryLines.Add(DeliveryLine.fromMDeliveryLine(d.Id, mdl));
                }
            }
            return d;
        }

        /// <summary>
        /// Returns the same MDelivery instance held in the MDelivery property, with its
        /// DeliveryLines replaced by fresh conversions of the current lines. This needs both
        /// MDelivery and DeliveryLines to be set.
        /// </summary>
        public MDelivery ToMDelivery()
        {
            MDelivery d = MDelivery;
            d.DeliveryLines = new ObservableRangeCollection<MDeliveryLine>(this.DeliveryLines.Select(x => x.ToMDeliveryLine()));
            return d;
        }
    }
}
