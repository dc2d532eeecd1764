using EvveTra.Communication.Datatypes.Report;

namespace LordaTia
{
    /// <summary>
    /// Report template types (MReportTemplate.ReportType) that the view and view model factories
    /// give their own screens; the codes are those of <see cref="MWCReportConstant"/>.
    /// </summary>
    public enum ReportType
    {
        NORMALREPORT = 10,
        SARCH = MWCReportConstant.SOR_CH,
        PEXEXCHANGE = MWCReportConstant.PEX_EXCHANGE_REPORT,
        SARBE = MWCReportConstant.SOR_BE,
        SARNL = MWCReportConstant.SOR_NL,
        SARDE = MWCReportConstant.SOR_DE,
        OCRDE = MWCReportConstant.OCR_DE,
        SARAT = MWCReportConstant.SOR_AT,
        OCRAT = MWCReportConstant.OCR_AT,
        SARFR = MWCReportConstant.SOR_FR,
        PEXCH = MWCReportConstant.PEX_CH_EXCHANGE_REPORT,
        /// <summary>
        /// The work report, one code for every country; it carries the Sirias codes
        /// (MServicePartnerReportConstants.F_SIRIAS_*).
        /// </summary>
        SiriasReport = MWCReportConstant.WORKREPORT_CH
    }
}
