/*
 * Cleans raw scanner input by stripping a configured prefix and suffix, and reports each result to
 * CountingNotification subscribers as a Scan or Error BarcodeEvent. The prefix and suffix are read
 * from preferences at construction and again whenever UpdateBarcodeScannerConfig is called.
 * ProcessBarcode is the entry point: it calls FilterBarcode and turns that method's exceptions
 * into Error events.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Notifications;
using MOT.Storage;
using System;

namespace MOT.ViewModel.InventoryCounting
{
    public class BarcodeService
    {
        public event InventoryCountingNotification CountingNotification;

        public string ScanPrefix { get; set; }

        public string ScanSuffix { get; set; }

        public IBarCodeFeedback FeedBack { get; set; }

        public BarcodeService()
        {
            UpdateBarcodeScannerConfig();
        }

        /// <summary>
        /// The prefix is checked before the suffix, and a configured marker that is absent throws.
        /// Example with prefix "P" and suffix "#": "P123#" becomes "123", while "123#" throws
        /// "Prefix does not match".
        /// </summary>
        public virtual string FilterBarcode(string barcode)
        {
            if (!string.IsNullOrEmpty(ScanPrefix))
            {
                if (barcode.StartsWith(ScanPrefix))
                {
                    barcode = barcode.Substring(ScanPrefix.Length);
                }
                else
                {
                    throw new Exception("Prefix does not match");
                }
            }

            if (barcode != null)
            {
                if (!string.IsNullOrEmpty(ScanSuffix))
                {
                    if (SuffixMatch(barcode))
                    {
                        barcode = TrimSuffix(barcode);
                    }
                    else
                    {
                        throw new Exception("Suffix does not match");
                    }
                }
            }

            return barcode;
        }

        /// <summary>
        /// Only valid after SuffixMatch returned true; it drops as many trailing characters as the
        /// suffix has.
        /// </summary>
        public virtual string TrimSuffix(string barcode)
        {
            return barcode.Substring(0, barcode.Length - ScanSuffix.Length);
        }

        public bool SuffixMatch(string barcode)
        {
            return !string.IsNullOrEmpty(ScanSuffix) && barcode != null && barcode.EndsWith(ScanSuffix);
        }

        public string ProcessBarcode(string barcode) 
        {
            try
            {
                barcode = FilterBarcode(barcode);
                NotifyCountingEvent(BarcodeEventType.Scan, barcode);
            }
            catch (Exception)
            {
                // The message uses the input unchanged, because barcode is only reassigned when
                // FilterBarcode succeeds; the same unfiltered text is returned.
                NotifyCountingEvent(BarcodeEventType.Error, MApplication.Translate("InvalidBarcode", "Invalid barcode {0}", barcode));
            }
            FeedBack = null;
            return barcode;
        }

        private void NotifyCountingEvent(BarcodeEventType type, string message)
        {
            if (CountingNotification != null)
            {
                var barcodeEvent = new BarcodeEvent()
                {
                    EventType = type,
                    Message = message
                };

                CountingNotification(this, barcodeEvent);
            }
        }

        public void UpdateBarcodeScannerConfig()
        {
            ScanPrefix = MLApplication.MLInstance.Preferences.GetStoredValue("BARCODESCANNER_PREFIX", "");
            ScanSuffix = MLApplication.MLInstance.Preferences.GetStoredValue("BARCODESCANNER_SUFFIX", "#");

            // With both markers empty, a newline becomes the suffix, so input must then end with
            // one. The defaults are no prefix and "#" as the suffix.
            if (string.IsNullOrEmpty(ScanPrefix) && string.IsNullOrEmpty(ScanSuffix)) ScanSuffix = "\n";
        }
    }
}
