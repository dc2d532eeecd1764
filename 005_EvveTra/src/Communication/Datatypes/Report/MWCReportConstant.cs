using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace EvveTra.Communication.Datatypes.Report
{
    /// <summary>
    /// Lists report type codes as integer constants, grouped by report kind and suffixed by
    /// country. Within the WORKREPORT group every country has the same value, and within the
    /// REJECTREPORT group every country has the same value. The SOR, OCR and SSR groups give each
    /// country its own value. The class carries no instance state, only its Java class name.
    /// </summary>
    public class MWCReportConstant : BindableBase, IBean
    {
        /// <summary> WorkReport-Typ </summary>
        public const int WORKREPORT_CH = 320;
        /// <summary>
        /// Equals WORKREPORT_CH (320), as do the other WORKREPORT codes. A switch on these values
        /// therefore cannot tell the countries apart.
        /// </summary>
        public const int WORKREPORT_DE = 320;
        public const int WORKREPORT_IT = 320;
        public const int WORKREPORT_PL = 320;
        public const int WORKREPORT_FR = 320;
        public const int WORKREPORT_NL = 320;
        public const int WORKREPORT_BE = 320;

        /// <summary> RejectReport-Typ </summary>
        public const int REJECTREPORT_CH = 321;
        /// <summary>
        /// Every REJECTREPORT code is 321, so the suffix carries no distinct value.
        /// </summary>
        public const int REJECTREPORT_DE = 321;
        public const int REJECTREPORT_IT = 321;
        public const int REJECTREPORT_PL = 321;
        public const int REJECTREPORT_FR = 321;
        public const int REJECTREPORT_NL = 321;
        public const int REJECTREPORT_BE = 321;

        /// <summary> SORReport-Typ </summary>
        public const int SOR_BE = 175;
        /// <summary>
        /// SOR codes differ per country: BE 175, NL 185, FR 205, CH 110, DE 195, AT 197.
        /// </summary>
        public const int SOR_NL = 185;
        public const int SOR_FR = 205;
        public const int SOR_CH = 110;
        public const int SOR_DE = 195;
        public const int SOR_AT = 197;

        /// <summary> OCRReport-Typ </summary>
        public const int OCR_DE = 196;
        /// <summary>
        /// OCR codes exist only for DE (196) and AT (198).
        /// </summary>
        public const int OCR_AT = 198;

        /// <summary> Store-Sales-Service-Report Typ </summary>
        public const int SSR_BE = 235;
        /// <summary>
        /// Each SSR code is distinct, but there is no IT or PL entry, unlike the WORKREPORT group.
        /// </summary>
        public const int SSR_NL = 230;
        public const int SSR_FR = 240;
        public const int SSR_CH = 220;
        public const int SSR_DE = 225;
        public const int SSR_AT = 226;

        /// <summary> PEX Exchange Report </summary>
        public const int PEX_EXCHANGE_REPORT = 140;

        /// <summary> PEX Exchange Report Swiss</summary>
        public const int PEX_CH_EXCHANGE_REPORT = 210;
        public virtual string getJavaEntityClassName() { return "ch.evvirel.peltaren.monomot.comm.datatypes.report.MWCReportConstant";
        }



    }
}
