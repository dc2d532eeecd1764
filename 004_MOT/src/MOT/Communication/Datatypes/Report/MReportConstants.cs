/*
 * Holds report constants only: two integer class ids and string names for reason codes, choices,
 * e-mail sending, signatures and attachments, with no instance state.
 */
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes.Form;
using MOT.Communication.Datatypes.Form.Store;

namespace MOT.Communication.Datatypes.Report
{
    public class MReportConstants : BindableBase, IBean
    {
        public const int TASK_REPORT_CID = 10063;

        public const int ENTITY_REPORT_CID = 11040;

        /// <summary>
        /// NORMAL_REASON_CODE and CHOICE_CODE are both "CODE", and NORMAL_NOTICE and CHOICE_NOTICE
        /// are both "NOTICE". A comparison with one of a pair therefore also matches the other.
        /// </summary>
        public const string NORMAL_REASON_CODE = "CODE";

        public const string NORMAL_REASON_TEXT = "CODE_TEXT";

        public const string NORMAL_NOTICE = "NOTICE";

        public const string CHOICE_CATEGORY = "CHOICE";

        public const string CHOICE_CODE = "CODE";

        public const string CHOICE_TEXT = "TEXT";

        public const string CHOICE_NOTICE = "NOTICE";

        public const string CHOICE_CHECKED = "CHECKED";

        public const string SEND_EMAIL = "SEND_EMAIL";

        public const string SEND_EMAIL_ADDRESS = "EMAIL_ADDRESS";

        public const string SIGNATURE_TYPE = "SIGNATURE_TYPE";

        public const string SIGNER_NAME = "SIGNER";

        public const string ATTACHMENT_CAT = "ATTACHMENT_CAT";

        public const string ATTACHMENT_ID = "ATTACHMENT_ID";

        public const string ATTACHMENT_FILENAME = "ATTACHMENT_FILENAME";

        public const string ATTACHMENT_THUMBNAIL = "ATTACHMENT_THUMBNAIL";

        public virtual string getJavaEntityClassName()
        {
            return "ch.evvirel.mlogistics.monomot.comm.datatypes.report.MReportConstants";
        }
    }
}
