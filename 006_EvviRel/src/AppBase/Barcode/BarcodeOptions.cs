/*
 * Holds the app-wide set of barcode format names that are accepted, and exposes one boolean flag
 * per format. Instance creates a single shared object on first read. SetAllowedBarcodeFormats
 * replaces the whole list, and each _ALLOWED property then checks whether its own format name is
 * in that list. Until a list is supplied, every flag reads false.
 */
using System.Collections.Generic;

namespace AppBase.Barcode
{
    public class BarcodeOptions
    {
        private static BarcodeOptions Obj = null;

        /// <summary>
        /// The first access creates the object, and every later access returns that same one.
        /// </summary>
        public static BarcodeOptions Instance => Obj = Obj == null ? new BarcodeOptions() : Obj;

        private List<string> m_AllowedBarcodeFormats = new List<string> { };

        public bool RSS_EXPANDED_ALLOWED => _isAllowed("RSS_EXPANDED");
        public bool RSS_14_ALLOWED => _isAllowed("RSS_14");
        public bool QR_CODE_ALLOWED => _isAllowed("QR_CODE");
        public bool PDF_417_ALLOWED => _isAllowed("PDF_417");
        public bool MAXICODE_ALLOWED => _isAllowed("MAXICODE");
        public bool UPC_EAN_EXTENSION_ALLOWED => _isAllowed("UPC_EAN_EXTENSION");
        public bool EAN_8_ALLOWED => _isAllowed("EAN_8");
        public bool EAN_13_ALLOWED => _isAllowed("EAN_13");
        public bool DATA_MATRIX_ALLOWED => _isAllowed("DATA_MATRIX");
        public bool CODE_93_ALLOWED => _isAllowed("CODE_93");
        public bool CODE_39_ALLOWED => _isAllowed("CODE_39");
        public bool CODE_128_ALLOWED => _isAllowed("CODE_128");
        public bool CODABAR_ALLOWED => _isAllowed("CODABAR");
        public bool AZTEC_ALLOWED => _isAllowed("AZTEC");
        public bool UPC_A_ALLOWED => _isAllowed("UPC_A");
        public bool UPC_E_ALLOWED => _isAllowed("UPC_E");
        public bool PARTIAL_ALLOWED => _isAllowed("PARTIAL");
        public bool ISBN_10_ALLOWED => _isAllowed("ISBN_10");
        public bool ISBN_13_ALLOWED => _isAllowed("ISBN_13");
        public bool I_25_ALLOWED => _isAllowed("I_25");
        public bool DATABAR_EXP_ALLOWED => _isAllowed("DATABAR_EXP");
        public bool DATABAR_ALLOWED => _isAllowed("DATABAR");
        public bool ITF_ALLOWED => _isAllowed("ITF");

        private bool _isAllowed(string format)
        {
            // List.Contains compares strings exactly and is case-sensitive, so "qr_code" does not
            // turn on QR_CODE_ALLOWED. A name listed twice has the same effect as listing it once.
            return m_AllowedBarcodeFormats.Contains(format);
        }

        public List<string> GetAllowedBarcodeFormats()
        {
            // Returns the stored list itself, so a caller that adds or removes entries changes
            // what the flags report.
            return m_AllowedBarcodeFormats;
        }

        public void SetAllowedBarcodeFormats(List<string> allowedFormats)
        {
            // Keeps a reference to the caller's list, not a copy. A null argument would make every
            // flag throw on its next read.
            m_AllowedBarcodeFormats = allowedFormats;
        }
    }
}
