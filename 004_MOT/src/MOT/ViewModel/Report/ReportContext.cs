/*
 * Carries what a report screen needs about one report instance: the owning entity, its template,
 * the report itself, its sequence, its source and destination statuses and its task allocation id.
 * Entity and Report are excluded from JSON, so a serialized context keeps only the template and
 * the scalar values. The Set methods for entity, allocation id and sequence also write the value
 * onto the current report, while the other Set methods change only the context.
 */
using Newtonsoft.Json;


using MOT.Communication.Datatypes.Report;

namespace MOT.ViewModel.Report
{
    public class ReportContext
    {
        #region Properties and Indexers
        [JsonIgnore]
        public IReportableEntity Entity { get; private set; }
        public MReportTemplate ReportTemplate { get; private set; }

        [JsonIgnore]
        public MReport Report { get; private set; }
        public int Sequence { get; private set; }
        public int SourceStatus { get; private set; }
        public int DestinationStatus { get; private set; }
        public int TaskAllocId { get; private set; }
        #endregion

        #region Constructors
        public ReportContext()
        {
        }

        public ReportContext(IReportableEntity entity, MReportTemplate reportTemplate, MReport report, int sequence,
                             int srcStatus, int dstStatus, int taskAllocId = 0)
        {
            Entity = entity;
            ReportTemplate = reportTemplate;
            Report = report;
            Sequence = sequence;
            SourceStatus = srcStatus;
            DestinationStatus = dstStatus;
            TaskAllocId = taskAllocId;
        }
        #endregion

        #region Methods
        public void SetEntity(IReportableEntity entity)
        {
            Entity = entity;
            if (Report != null && entity != null)
                Report.EntityID = entity.Id;
        }

        public void SetTaskAllocId(int value)
        {
            TaskAllocId = value;
            if (Report != null)
                Report.TaskAllocId = value;
        }

        public void SetSequence(int value)
        {
            Sequence = value;
            if (Report != null)
                Report.Sequence = value;
        }

        public void SetReport(MReport report)
        {
            Report = report;
        }

        public void SetReportTemplate(MReportTemplate rt)
        {
            ReportTemplate = rt;
        }

        public void SetSourceStatus(int status)
        {
            SourceStatus = status;
        }
        public void SetDestinationStatus(int status)
        {
            DestinationStatus = status;
        }

        /// <summary>
        /// Empties the report's entries, clears its signatures and form, and sets its status back
        /// to NotFullfiled, then detaches it, so a second call does nothing.
        /// </summary>
        public void Clear()
        {
            if (Report == null)
                return;

            Report.Entries.Clear();
            Report.Signature = null;
            Report.Signature2 = null;

            Report.Status = (int)MReport.ReportStatus.NotFullfiled;
            Report.FormReport = null;
            Report = null;
        }

        /// <summary>
        /// Expects Report to be set. Signatures are always cleared. A Deleted report already saved
        /// on the server keeps its Deleted status and is only marked as not saved, while any other
        /// report goes back to NotFullfiled.
        /// </summary>
        public void Confirm()
        {
            Report.Signature = null;    // reset signature too
            Report.Signature2 = null;   // reset signature 2
            if (Report.Status == (int)MReport.ReportStatus.Deleted && Report.SavedOnServer)
            {
                Report.SavedOnServer = false;
                return;
            }

            Report.Status = (int)MReport.ReportStatus.NotFullfiled;
        }
        #endregion
    }
}
