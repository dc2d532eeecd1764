using System.Collections.Generic;
using EvviRel.AppBase.Log;
using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report.MetaReport
{
    /// <summary>
    /// This is a special field meta report field:
    /// - The from does not contain any value.
    /// - A button is shown, that on click opens an url in the default browser.
    /// <remarks>
    /// The DefaultValue will be used as address-field and url-value-field.
    /// The url-value should be plain, without parameter.
    /// </remarks>
    /// </summary>
    class UrlMetaReportField : MetaReportFieldBase
    {
        /// <summary>
        /// DefaultValue serves as the URL to open; the field itself holds no value.
        /// </summary>
        public override void DialogActiveOpen()
        {
            MLApplication.MLInstance.Platform.OpenUrlInBrowser(MMetaReportField.DefaultValue);
        }

        protected override void InitData()
        {
            // clicking the field will open the dialog with the delegate to open the browser
            DialogActive = true;
        }
        
        public override string GetFieldValue()
        {
            return null;
        }

        public override bool IsEmpty()
        {
            // Always empty and never saved, so it adds nothing to completeness or to the report.
            return true;
        }

        public override void SaveReportEntries(MReport report)
        {
            // empty - do nothing
        }

        public override void InitializeFromReport(System.Collections.Generic.Dictionary<string, MReportEntry> reportDictionary, System.Collections.Generic.Dictionary<string, object> prefill)
        {
            // empty
        }
    }

}
