/*
 * Counts received goods for one delivery from barcode scans. At construction the delivery's lines
 * are indexed by material key and by expected serial number. ProcessBarcode then looks up each
 * scan: a serial-number match marks that line received, a material-key match raises the quantity
 * on the first unfinished line, and anything else is reported as an error through
 * CountingNotification. The indexes are built only once, so lines added to the delivery afterwards
 * are not found.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Log;
using MOT.Communication;
using MOT.ViewModel.InventoryCounting;

using Com = MOT.Communication;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage.OM;

namespace MOT.ViewModel.Delivery
{
    /// <summary>
    /// Carries the outcome of one scan, its type and a message text for the user.
    /// </summary>
    public class DeliveryCountingEvent : EventArgs
    {
        public DeliveryEventType EventType { get; set; }
        public string Message { get; set; }
    }

    public delegate void DeliveryCountingNotification(object ignore, DeliveryCountingEvent e);

    public class DeliveryCountingService
    {
        /// <summary>
        /// Raised only through NotifyCountingEvent.
        /// </summary>
        public event DeliveryCountingNotification CountingNotification;                        

        public MDelivery Delivery { get; private set; }

        // Used to find all delivery lines associated to a particular material key.
        public Dictionary<string, List<MDeliveryLine>> _MatKeyToDeliveryLine = new Dictionary<string, List<MDeliveryLine>>();

        // Used to find a delivery line having a particular expected serial number.
        public Dictionary<string, MDeliveryLine> _SNToDeliveryLine = new Dictionary<string, MDeliveryLine>();

        public DeliveryCountingService(MDelivery d)
        {
            Delivery = d;
            InizializeDictionaries();
        }

        private void InizializeDictionaries()
        {
            // With no lines, both indexes stay empty and every barcode is reported as unexpected.
            if (Delivery.DeliveryLines == null)
                return;

            foreach (var line in Delivery.DeliveryLines) {
                // Lines without a material master are left out of both indexes. Lines sharing a
                // key are kept in delivery order.
                if (line.MaterialMaster != null)
                {
                    List<MDeliveryLine> list;
                    if (!_MatKeyToDeliveryLine.TryGetValue(line.MaterialMaster.MaterialKey, out list))
                    {
                        list = new List<MDeliveryLine>();
                        _MatKeyToDeliveryLine.Add(line.MaterialMaster.MaterialKey, list);
                    }
                    list.Add(line);
                    // If two lines expect the same serial number, the later line replaces the
                    // earlier one.
                    if (line.MaterialMaster.SerialNumberManaged && !string.IsNullOrEmpty(line.ExpectedSN))
                        _SNToDeliveryLine[line.ExpectedSN] = line;
                }
            }
        }        

        public void ProcessBarcode(string barcode)
        {
            // Only one trailing '#' is removed, for example "ABC#" becomes "ABC".
            if (barcode.EndsWith("#"))
                barcode = barcode.Substring(0, barcode.Length-1);

            Logger.info("*********  " + barcode);

            // Serial numbers are checked first, so a barcode that is both a serial number and a
            // material key counts as a serial number.
            if (_SNToDeliveryLine.ContainsKey(barcode))
            {
                _ProcessExactSerialNumber(barcode);
                return;
            }
            if (_MatKeyToDeliveryLine.ContainsKey(barcode))
            {
                _ProcessMaterialKey(barcode, true);
                return;
            }
            NotifyCountingEvent(DeliveryEventType.Error, "Unexpected barcode: " + barcode);
        }

        private void _ProcessMaterialKey(string materialKey, bool createNewIfNeeded)
        {
            // The caller has already checked that the key exists. Only the first line's flag is
            // consulted.
            var lines = _MatKeyToDeliveryLine[materialKey];
            // We expect either all lines to be SN managed, or none of them.
            if (! lines[0].MaterialMaster.SerialNumberManaged)
            {
                // Example: a line expecting 2 goes from no value to 1 and then to 2, and the third
                // scan moves on to the next line. A line with no value is set to 1 whatever
                // quantity it expects.
                foreach (var line in lines)
                {
                    if (!line.ReceivedQuantity.HasValue)
                    {
                        line.ReceivedQuantity = 1;
                        NotifyCountingEvent(DeliveryEventType.Info, "Line updated.");
                        return;
                    }
                    else if (line.ReceivedQuantity < line.ExpectedQuantity)
                    {
                        line.ReceivedQuantity++;
                        NotifyCountingEvent(DeliveryEventType.Info, "Line updated.");
                        return;
                    }
                }
                NotifyCountingEvent(DeliveryEventType.Error, "All lines for this material already completed!\nCreate a new line if you have additional items of this material.");
                return;
            }
            NotifyCountingEvent(DeliveryEventType.Error, "For this material you must scan the Serial Number!");
        }

        /// <summary>
        /// No notification is raised here, and scanning the same serial number again writes the
        /// same values.
        /// </summary>
        private void _ProcessExactSerialNumber(string sn)
        {
            var line = _SNToDeliveryLine[sn];
            if (line == null)
                return;
            line.ReceivedQuantity = 1;
            line.ReceivedSN = sn;
        }

        /// <summary>
        /// The first pass returns a line without serial numbers that expects exactly 1 and has
        /// received nothing yet. It also drops lines with serial numbers from the copy. The second
        /// pass returns the first remaining line still below its expected quantity, or null.
        /// </summary>
        private DeliveryLine _FindAPendingDeliveryLine(List<DeliveryLine> list)
        {
            List<DeliveryLine> newList = new List<DeliveryLine>(list);
            foreach (var item in list)
            {
                if (string.IsNullOrEmpty(item.ExpectedSN) && string.IsNullOrEmpty(item.ReceivedSN))
                {
                    if (!item.ReceivedQuantity.HasValue && item.ExpectedQuantity == 1)
                        return item;
                }
                else
                    newList.Remove(item);
            }

            foreach (var item in newList)
            {
                if (string.IsNullOrEmpty(item.ExpectedSN) && string.IsNullOrEmpty(item.ReceivedSN) &&
                    (!item.ReceivedQuantity.HasValue || item.ReceivedQuantity < item.ExpectedQuantity))
                    return item;
            }

            return null;
        }

        private void NotifyCountingEvent(DeliveryEventType type, string message)
        {
            // Without subscribers the message is dropped instead of throwing.
            if (CountingNotification == null)
                return;
            CountingNotification(this, new DeliveryCountingEvent() { EventType = type, Message = message });
        }
    }
}
