namespace MOT.ViewModel.Report
{
    /// <summary>
    /// Decides which signature screen follows each report step; each method returns true when it
    /// opened a view.
    /// </summary>
    public class ReportFlow
    {
        /// <summary>
        /// This method tells the UI how to open a Report that has to be signed 
        /// after Conferm if needed.
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public virtual bool manageConfirmSignature(BaseReportViewModel report)
        {
            // The summary view is shown first when available, so the signature is collected from
            // the summary.
            if (report.SignatureMandatory || report.SignatureAvailable)
            {
                if (report.IsSummaryVisible())
                {
                    report.OpenSummaryView();
                }
                else
                {
                    report.OpenSignatureView();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// This method tells the UI how to open a Report Summary that needs a Signature,
        /// when needed.
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public virtual bool manageSummarySignature(BaseReportViewModel report)
        {
            if (report.SignatureMandatory || report.SignatureAvailable)
            {
                report.OpenSignatureView();
                return true;
            }
            return false;
        }

        /// <summary>
        /// This method tells the UI how to open a Report that is already signed 
        /// and has a 2nd signature.
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public virtual bool manageReportConfirmedSignature(BaseReportViewModel report)
        {
            // The second signature view opens only when it is missing and has not been skipped.
            if (report.SeSignatureMandatory || report.SeSignatureRequired)
            {
                if (report.Report.Signature2 == null && !report.Report.SignatureSkip2)
                {
                    report.OpenSeSignatureView("");
                    return true;
                }
            }
            return false;
        }

        public virtual void Store()
        {
        }
    }
}
