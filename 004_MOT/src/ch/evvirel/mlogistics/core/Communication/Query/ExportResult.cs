/*
 * Parses the XML reply to an export request into an error code, an optional error message and a
 * temporary attachment id. The constructor starts from RESULT_OK and switches to ERROR_GENERAL
 * only when no XML is given. Otherwise it reads whichever of the errorCode, errorMessage and
 * tempAttachmentId elements exist under the ExportResult root.
 */
using MOT.Query;
using System;
using ch.evvirel.mlogistics.core.Communication.Query;
using MOT;
using System.Xml.Linq;

namespace ch.evvirel.mlogistics.core.Communication.Query
{
    public class ExportResult : IQueryResult
    {
        public const int RESULT_OK = 0;
        public const int ERROR_GENERAL = 2;
        public const int ERROR_TIMEOUT = 4;
        public const int ERROR_MAXROWS = 8;
        public const int ERROR_UNSUPPORTED_DATA_TYPE = 16;

        public int ErrorCode { get; set; }
        public String ErrorMessage { get; set; }
        public Exception Error { get; set; }
        public XElement RootXElement { get; set; }

        public int TempAttachmentId
        {
            get;
            set;
        }

        public QueryRequest queryRequest
        {
            get;
            set;
        }

        public ExportResult(QueryRequest queryRequest, String xmlResult)
        {
            this.queryRequest = queryRequest;

            this.ErrorCode = RESULT_OK;

            if (xmlResult != null)
            {
                // Malformed XML makes XDocument.Parse throw, and that exception leaves the
                // constructor.
                XDocument doc = XDocument.Parse(xmlResult);

                XElement rootEl = doc.Element("ExportResult");
                this.RootXElement = rootEl;
                // A missing ExportResult root leaves ErrorCode at RESULT_OK and the id at -1.
                if (rootEl != null)
                {
                    XElement errorCodeEl = rootEl.Element("errorCode");
                    if (errorCodeEl != null)
                    {
                        this.ErrorCode = MOT.Query.Deserializer.Int(errorCodeEl.Value);
                        // The message is read only together with an errorCode element, so a
                        // message without a code is ignored.
                        XElement errorMessageEl = rootEl.Element("errorMessage");
                        if (errorMessageEl != null)
                        {
                            this.ErrorMessage = errorMessageEl.Value;
                        }
                    }
                }

                // -1 marks a reply that has no tempAttachmentId element.
                TempAttachmentId = -1;

                if (rootEl != null)
                {
                    XElement tempAttachmentIdEl = rootEl.Element("tempAttachmentId");
                    if (tempAttachmentIdEl != null)
                    {
                        TempAttachmentId = MOT.Query.Deserializer.Int(tempAttachmentIdEl.Value);
                        EvviRel.AppBase.Log.Logger.info(this.ToString(), "Export executed. TempAttachmentId=" + TempAttachmentId);
                        return;
                    }
                }
            }
            else
            {
                this.ErrorCode = ERROR_GENERAL;
            }
        }

        public String Trace()
        {
            // Needs queryRequest to be set; the constructor stores whatever request it is given.
            return "QueryName :" + this.queryRequest.QueryID + " - ErrorCode: " + this.ErrorCode + " - ErrorMessage: " + this.ErrorMessage;
        }

    }
}
