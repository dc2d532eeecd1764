/*
 * Matches scanned barcodes against a delivery's lines and records received quantities and serial
 * numbers. The constructor builds two lookups once from the delivery lines: material key to lines,
 * and expected serial number to line. ProcessBarcode tries an exact expected serial number first,
 * then a material key, then a serial number for a pending serial-managed key, and otherwise
 * reports an error. Scanning a serial-managed key stores that key's lines in
 * temporaryDeliveryLines and sets _pendingSNManagedCount, expecting a serial number next. If a
 * material key arrives instead, ResetTemporaryDeliveryLines counts the earlier scan without a
 * serial number. Results reach listeners through CountingNotification.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using MOT.Storage.OM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MOT.ViewModel.Delivery
{
    public class TmpDeliveryCountingService
    {
        public Storage.OM.Delivery Delivery { get; private set; }
        public event DeliveryCountingNotification CountingNotification;

        //MaterialKey == MDeliveryLine
        public Dictionary<string, List<DeliveryLine>> _MatKeyToDeliveryLine = new Dictionary<string, List<DeliveryLine>>();
        /// <summary>
        /// Holds only lines of serial-managed materials with a non-empty ExpectedSN; if two lines
        /// share an ExpectedSN, the later line wins.
        /// </summary>
        public Dictionary<string, DeliveryLine> _SNToDeliveryLine = new Dictionary<string, DeliveryLine>();

        /// <summary>
        /// The lines of the last serial-managed material key scanned; while set, unknown barcodes
        /// are treated as serial numbers for those lines.
        /// </summary>
        private List<DeliveryLine> temporaryDeliveryLines; //Receive x DeliveryLines with a MaterialKey and x SerialNumber

        /// <summary>
        /// True from a serial-managed key scan until a serial number or the next key scan consumes
        /// it.
        /// </summary>
        private bool _pendingSNManagedCount;
        

        public TmpDeliveryCountingService(Storage.OM.Delivery d)
        {
            Delivery = d;
            InizializeDictionaries();
        }

        private void InizializeDictionaries()
        {
            foreach (Storage.OM.DeliveryLine dl in Delivery.DeliveryLines)
            {
                List<DeliveryLine> deliveryLines;
                // Lines are grouped by material key in delivery order, so each list has at least
                // one line and its first entry is the first line for that key.
                if (!_MatKeyToDeliveryLine.TryGetValue(dl.MaterialMaster.MaterialKey, out deliveryLines))
                {
                    deliveryLines = new List<DeliveryLine>();
                    _MatKeyToDeliveryLine.Add(dl.MaterialMaster.MaterialKey,deliveryLines);
                }
                deliveryLines.Add(dl);
                if (dl.MaterialMaster.SerialNumberManaged && !string.IsNullOrEmpty(dl.ExpectedSN))
                {
                    _SNToDeliveryLine[dl.ExpectedSN] = dl;
                }
            }
        }

        public void ProcessBarcode(string barcode)
        {
            
            // Only one trailing '#' is removed, so "ABC#" becomes "ABC".
            if (barcode.EndsWith("#"))//Remove TerminatorChar
                barcode = barcode.Substring(0, barcode.Length - 1);

            Logger.info("*********  " + barcode);

            // SN Options first then MaterialKey = SD barcode and SN can be the same thing
            if (_SNToDeliveryLine.ContainsKey(barcode))
            {
                _ProcessExactSerialNumber(barcode);
            }
            else if (_MatKeyToDeliveryLine.ContainsKey(barcode))
            {
                _ProcessMaterialKey(barcode, true);
            }
            else if (temporaryDeliveryLines != null)
            {
                _ProcessSerialNumber(barcode);
            }
            else
            {
                NotifyCountingEvent(DeliveryEventType.Error, "Unexpected barcode: " + barcode);
            }

            // The lines collection is refreshed after every scan, including rejected ones.
            Delivery.DeliveryLines.NotifyCollectionChanged();

        }

        private void _ProcessMaterialKey(string materialKey, bool createNewIfNeeded)
        {
            // Settles any pending serial-managed scan before this key is handled.
            ResetTemporaryDeliveryLines();

            List<DeliveryLine> lines = _MatKeyToDeliveryLine[materialKey];
            // The whole group is treated by its first line's flag, since all lines share the
            // material key.
            if (!lines[0].MaterialMaster.SerialNumberManaged)
            {

                // increment the first line still short of its expected quantity (else the first line)
                DeliveryLine dl = lines.FirstOrDefault(l => l.ReceivedQuantity == null || l.ReceivedQuantity < l.ExpectedQuantity) ?? lines.FirstOrDefault();
                if (dl!=null)
                {
                    if (dl.ReceivedQuantity == null)
                    {
                        dl.ReceivedQuantity = 1;
                    }
                    else if (dl.ReceivedQuantity != dl.ExpectedQuantity)
                    {
                        dl.ReceivedQuantity++;
                    }
                    else
                    {
                        NotifyCountingEvent(DeliveryEventType.Error, "All expected lines for product key " + materialKey + " are completed.");
                        return;
                    }

                    NotifyCountingEvent(DeliveryEventType.Info, "Line updated.");
                    return;
                }


            }
            else
            {
                // The counting is deferred: the lines are kept and the next scan decides whether a
                // serial number follows.
                if (_FindAPendingDeliveryLine(lines) != null)
                {
                    temporaryDeliveryLines = lines;
                    NotifyCountingEvent(DeliveryEventType.Info,"Wait for another MaterialKey or one of following serial numbers: "+TraceExpectedSerialNumbers());
                    _pendingSNManagedCount = true;
                    return;
                }
                else
                {
                    // All lines are complete, mark if more QTY can be added....
                    NotifyCountingEvent(DeliveryEventType.Error, "Do not know how to handle product key "+materialKey+".\nAll expected lines are compleded.\nMay be a new line should be created?");
                }
            }
        }

        private void _ProcessSerialNumber(string sn)
        {
            // A serial number consumes the pending key scan, so ResetTemporaryDeliveryLines will
            // not count it again.
            _pendingSNManagedCount = false;

            if (temporaryDeliveryLines == null)
            {
                NotifyCountingEvent(DeliveryEventType.Error, "Unexpected SN: " + sn);
                return;
            }

            //Search for SN
            DeliveryLine dl = _FindMatchingSNDeliveryLine(sn);
            if (dl != null)
            {
                // temporaryDeliveryLines stays set, so further serial numbers for the same key can
                // follow without rescanning it.
                dl.ReceivedQuantity = 1;
                dl.ReceivedSN = sn;
                NotifyCountingEvent(DeliveryEventType.Info, "Line updated. Wait for another MaterialKey or one of following serial numbers: " + TraceExpectedSerialNumbers());
                return;
            }

            //If not found, search for any not completed line
            dl = _FindAPendingDeliveryLine(temporaryDeliveryLines);
            if(dl != null)
            {
                // One unit is split off: a line expecting 3 becomes 2, and a new line with
                // received quantity 1 carries the serial number.
                if (dl.ExpectedQuantity > 1)
                {
                    DeliveryLine dl1 = new DeliveryLine();
                    dl1.MaterialMasterId = dl.MaterialMasterId;
                    dl1.MaterialMaster = dl.MaterialMaster;
                    dl1.ReceivedQuantity = 1;
                    dl1.ReceivedSN = sn;
                    Delivery.DeliveryLines.Add(dl1);
                    dl.ExpectedQuantity--;
                }
                else if (dl.ReceivedSN == null)
                {
                    dl.ReceivedSN = sn;
                    dl.ReceivedQuantity = 1;
                }
            }
            else
            {
                NotifyCountingEvent(DeliveryEventType.Error, "Not able to find a suitable DeliveryLine for barcode " + sn);
                return;
            }


        }

        private void _ProcessExactSerialNumber(string sn)
        {
            // temporaryDeliveryLines is left unchanged here; only the pending flag is cleared.
            _pendingSNManagedCount = false;
            DeliveryLine dl = _SNToDeliveryLine[sn];
            if (dl == null)
                return;
            dl.ReceivedQuantity = 1;
            dl.ReceivedSN = sn;
        }
       

        private void ResetTemporaryDeliveryLines()
        {
            //Null exit mode..Continue to wait for SN?
            if (temporaryDeliveryLines != null && _pendingSNManagedCount)
            {
                // Because of a MDeliveryLine with SerialNumberManaged = true and Quantity > 1
                DeliveryLine dl = _FindAPendingDeliveryLine(temporaryDeliveryLines);
                if (dl != null)
                {
                    temporaryDeliveryLines = null;
                    if (dl.ReceivedQuantity == null)
                    {
                        dl.ReceivedQuantity = 1;
                        _pendingSNManagedCount = false;
                        return;
                    }
                    else if (dl.ReceivedQuantity < dl.ExpectedQuantity)
                    {
                        // With 1 of 3 received, a second key scan raises the count to 2 and clears
                        // the pending state.
                        dl.ReceivedQuantity++;
                        _pendingSNManagedCount = false;
                    }
                    return;
                }
                else
                {
                    // After this error the state is cleared below, as it is when nothing was
                    // pending.
                    NotifyCountingEvent(DeliveryEventType.Error, "Unknown status: I expected to received one of following SN: " + TraceExpectedSerialNumbers());
                }
               
            }
            temporaryDeliveryLines = null;
            _pendingSNManagedCount = false;
        }

        private DeliveryLine _FindAPendingDeliveryLine(List<DeliveryLine> list)
        {
            // Won't touch another list
            List<DeliveryLine> lines = new List<DeliveryLine>(list);

            //Loop for all DeliveryLine waiting for a barcode
            foreach (DeliveryLine dl in list)
            {
                //Skip if DeliveryLine has a serial number in any sence
                if (!String.IsNullOrEmpty(dl.ExpectedSN) || !string.IsNullOrEmpty(dl.ReceivedSN))
                {
                    lines.Remove(dl);
                    continue;
                }

                // Untouched single-unit lines win first: with A expecting 3 having received 1, and
                // B expecting 1 having received nothing, B is returned even though A comes first.
                if (dl.ReceivedQuantity == null && dl.ExpectedQuantity== 1)
                {
                    return dl;
                }
            }

            // Second pass: the first remaining line without any serial number that still lacks
            // units.
            foreach (DeliveryLine dl in lines)
            {
                if (string.IsNullOrEmpty(dl.ExpectedSN) && string.IsNullOrEmpty(dl.ReceivedSN))
                {
                    if(dl.ReceivedQuantity == null || dl.ReceivedQuantity < dl.ExpectedQuantity)
                    {
                        return dl;
                    }

                }
            }

            return null;
        }

        private DeliveryLine _FindMatchingSNDeliveryLine(string sn)
        {
            // Callers reach this only while temporaryDeliveryLines is set.
            foreach (DeliveryLine dl in temporaryDeliveryLines)
            {
                if (dl.ExpectedSN == sn)
                {
                    return dl;
                }
            }
            return null;
        }


        private string TraceExpectedSerialNumbers()
        {
            StringBuilder sb = new StringBuilder();
            // While waiting for a key's serial numbers, only that key's unreceived expected
            // numbers are listed; otherwise every known expected number is, as "[a,b]" or "[]"
            // when none.
            if (temporaryDeliveryLines != null)
            {
                foreach (DeliveryLine dl in temporaryDeliveryLines)
                {
                    if (!string.IsNullOrEmpty(dl.ExpectedSN) && dl.ReceivedSN == null)
                    {
                        if (sb.Length > 0)
                            sb.Append(",");
                        sb.Append(dl.ExpectedSN);
                    }
                }
            }
            else
            {
                foreach (string dl in _SNToDeliveryLine.Keys)
                {
                    if (sb.Length > 0)
                        sb.Append(",");
                    sb.Append(dl);
                }
            }
            

            return "[" + sb + "]";
        }


        private void NotifyCountingEvent(DeliveryEventType type, string message)
        {
            // With no subscribers the message is dropped.
            if (CountingNotification == null)
                return;
            CountingNotification(this, new DeliveryCountingEvent() { EventType = type, Message = message });
        }
    }

   
}
