/*
 * Bundles an optional master query, any number of typed sub-queries and client CRC values into one
 * XML request, sends it through the application's communication transport, and splits the XML
 * reply back into per-query results. Callers register sub-requests with AddSubRequest, which keys
 * each one both by QueryID and by a result type, then call Execute or ExecuteSync. ExecuteIntern
 * checks offline state, authentication and the calling thread, sends the output of Serialize, then
 * reads the reply with ParseError, ParseCrc and ParseQueryResult. Results are read afterwards
 * through GetMasterResult, GetQueryList, GetSingle or GetResult, which map a type to its QueryID
 * and then to the stored QueryResult.
 */
using System;
using ch.evvirel.mlogistics.core;
using System.Collections.Generic;
using MOT.Extensions;
using System.Xml.Linq;
using System.Threading;
using EvviRel.AppBase;
using MOT.Sql;
using EvviRel.AppBase.Communication;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Log;

namespace MOT.Query
{
    public class MultipleQueryRequest
    {
        /// <summary>
        /// Set under lockObj once ExecuteIntern passes its first checks, and only ever set to true,
        /// so any later ExecuteIntern call on the same instance throws "A query is already in
        /// execution".
        /// </summary>
        private bool _onExecuting;

        /// <summary>
        /// child requests of multiple queries have to follow master query but before misc query
        /// </summary>
        public QueryRequest MasterRequest { get; set; }
        /// <summary>
        /// Defaults to true in the constructor; when true, Serialize writes a "crcs" element
        /// listing every CrcRequest entry.
        /// </summary>
        public bool ComputeCrc { get; set; }
        /// <summary>
        /// Null until ExecuteIntern parses the reply's MasterQueryResult element.
        /// </summary>
        public QueryResult MasterResult { get; private set; }
        /// <summary>
        /// When true, Serialize writes no username, password, token or profile elements.
        /// </summary>
        public bool IgnoreUserSerialization { get; set; }
        /// <summary>
        /// Keyed by QueryID, so adding a second request with the same QueryID throws an
        /// ArgumentException.
        /// </summary>
        private Dictionary<string, QueryRequest> subRequests
            = new Dictionary<string, QueryRequest>();
        /// <summary>
        /// Id-to-CRC pairs sent to the server; GetMasterResult also copies these ids into
        /// taskIdSet.
        /// </summary>
        public Dictionary<int, long> CrcRequest = new Dictionary<int, long>();
        /// <summary>
        /// Holds one QueryID per result type, so a second registration for the same type throws
        /// even if its QueryID differs.
        /// </summary>
        private Dictionary<Type, string> requestType = new Dictionary<Type, string>();
        /// <summary>
        /// Filled by ParseQueryResult, keyed by each reply's QueryName text.
        /// </summary>
        private Dictionary<string, QueryResult> results = new Dictionary<string, QueryResult>();
        /// <summary>
        /// Ids the reply returned with a value attribute, parsed as long.
        /// </summary>
        public Dictionary<int, long> CrcResponse = new Dictionary<int, long>();
        /// <summary>
        /// Ids the reply returned without a value attribute.
        /// </summary>
        public List<int> Deleted = new List<int>();

        private readonly object lockObj = new object();
        private readonly AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        private List<int> taskIdSet = new List<int>();

        public MultipleQueryRequest()
        {
            ComputeCrc = true;
        }

        ~MultipleQueryRequest()
        {
        }

        /// <summary>
        /// Dictionary.Add throws if the same id is added twice.
        /// </summary>
        public void AddCrc(int id, long crc)
        {
            CrcRequest.Add(id, crc);
        }

        /// <summary>
        /// The two removals are independent: each key is removed only if present, and a missing key
        /// does not throw.
        /// </summary>
        public void RemoveSubRequest<T>(QueryRequest qr)
        {
            subRequests.Remove(qr.QueryID);
            requestType.Remove(typeof(T));
        }

        /// <summary>
        /// Registers the request in both maps; GetResult&lt;T&gt; later uses typeof(T) to find the
        /// QueryID and then the parsed result.
        /// </summary>
        public void AddSubRequest<T>(QueryRequest qr)
        {
            subRequests.Add(qr.QueryID, qr);
            requestType.Add(typeof(T), qr.QueryID);
        }

        /// <summary>
        /// Non-generic overload for callers that know the result type only at run time.
        /// </summary>
        public void AddSubRequest(QueryRequest qr, Type t)
        {
            subRequests.Add(qr.QueryID, qr);
            requestType.Add(t, qr.QueryID);
        }

        /// <summary>
        /// Matches only by QueryID, so a different request object with the same QueryID counts as
        /// contained.
        /// </summary>
        public bool ContainsSubRequest(QueryRequest qr)
        {
            QueryRequest temp = null;
            subRequests.TryGetValue(qr.QueryID, out temp);

            if (temp != null)
                return true;
            return false;
        }

        /// <summary>
        /// Builds a MultipleQueryRequest root with class and namedQuery="true" attributes, then
        /// adds user data, CRCs, the master request and a SubRequests element holding each
        /// sub-request in turn.
        /// </summary>
        public virtual string Serialize()
        {
            XDocument doc = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes")
                );

            // The empty xmlns attribute keeps the root, and the children added later, out of any
            // namespace.
            var xElement = new XElement("MultipleQueryRequest",
                new XAttribute("xmlns", ""),
                new XAttribute("class", "ch.evvirel.mlogistics.dao.query.QueryRequest"));
            xElement.SetAttributeValue("namedQuery", "true");

            doc.Add(xElement);

            if(!IgnoreUserSerialization) //false in case of file synchronization request for example where no authentication info should be sent with the request
            {
                var userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;

                xElement.Add(new XElement("username", userInfo.Username));
                if (userInfo.Password != null)
                {
                    xElement.Add(new XElement("password", userInfo.Password));
                }

                if (userInfo.SessionToken != null)
                {
                    xElement.Add(new XElement("token", userInfo.SessionToken));
                }
                if (MLApplication.MLInstance.ResourceModel.UserInfo != null)
                {
                    xElement.Add(new XElement("profile", MLApplication.MLInstance.ResourceModel.UserInfo.Profile));
                }
            }


            if (!ComputeCrc)
            {
                XElement crcElement = new XElement("crc", "false");
            }
            else
            {
                // Each CrcRequest pair becomes one child, e.g. id 7 with CRC 123456 gives <crc
                // id="7" value="123456"/>.
                var crcElement = new XElement("crcs");
                xElement.Add(crcElement);

                foreach (KeyValuePair<int, long> crcRequest in CrcRequest)
                {
                    var element = new XElement("crc");
                    element.SetAttributeValue("id", crcRequest.Key);
                    element.SetAttributeValue("value", crcRequest.Value);
                    crcElement.Add(element);
                }
            }

            if (MasterRequest != null)
            {
                XElement masterRequestElement = new XElement("MasterQueryRequest");
                xElement.Add(masterRequestElement);
                // The master request writes its own content into the MasterQueryRequest element.
                MasterRequest.SerializeContent(masterRequestElement);
            }

            var xSubRequests = new XElement("SubRequests");
            xElement.Add(xSubRequests);
            foreach (QueryRequest queryRequest in subRequests.Values)
            {
                // The default is written into the sub-request object itself, so MaxRecord stays
                // 50000 after this call returns.
                if (queryRequest.MaxRecord == null)// == wenn nichts angibt, einfach viele bitte
                    queryRequest.MaxRecord = 50000;
                queryRequest.Serialize(xSubRequests);
            }

            return doc.ToString();
        }

        /// <summary>
        /// Execute and ExecuteSync differ only in the UI-thread check; both return only after the
        /// reply has been parsed.
        /// </summary>
        public virtual void Execute(CancellationToken? ct = null)
        {
            ExecuteIntern(false, ct);
        }

        public virtual void ExecuteSync(CancellationToken? ct = null)
        {
            ExecuteIntern(true, ct);
        }

        /// <summary>
        /// Checks run in a fixed order: offline mode, communication manager and authentication,
        /// re-entry, UI thread (sync only), then the logged-in user; only then is the request sent.
        /// </summary>
        private void ExecuteIntern(bool sync, CancellationToken? ct)
        {
            // Captured before sending; used for the duration log and passed to
            // NotifySessionExpired on a 401.
            DateTime start = DateTime.Now;

            if (MLApplication.MLInstance.OfflineManager.IsOffline())
            {
                throw new Exception(MApplication.Translate("OfflineMode_NoRequestsAllowed",
                    "Offline mode, message cannot be sent"));
            }

            //check if user has logged in (e.g. not first login scenario which would imply there is no communication manager available yet) 
            if(MLApplication.MLInstance.MainCommunicationManager == null || MLApplication.MLInstance.MainCommunicationManager.Status == MOT.Communication.CommunicationManager.ConnectionStatus.AuthenticationNeeded)
            {
                // SilentException is also used for the logged-out and transport-failure cases
                // below.
                throw new SilentException(MApplication.Translate("Authentication_needed", "Authentication needed"));
            }

            if (_onExecuting)
            {
                throw new Exception("A query is already in execution");
            }

            if (sync)
            {
                if (MLApplication.MLInstance.Platform.IsUIThread())
                {
                    throw new QueryException("QueryName :" + string.Join(", ", subRequests.Keys) +
                        "\nYou cannot call executeSync in the UI thread! ");
                }
            }

            lock (lockObj)
            {
                _onExecuting = true;
            }

            if (MLApplication.MLInstance.ResourceModel.UserInfo == null)
            {
                throw new SilentException("User logged out");
            }

            // MasterRequest must be set before execution: it is read here for logging and below to
            // build MasterResult, although Serialize itself allows it to be null.
            Logger.info("Send query " + MasterRequest.QueryID);
            string result;
            try
            {
                result = MLApplication.MLInstance.CommunicationTransport.ExecuteQuery(Serialize(), ct);                
            }
            catch (CommunicationException e)
            {
                Logger.error(e);

                // A 401 first reports an expired session with the request start time; both paths
                // then rethrow the error wrapped in a SilentException.
                if(e.Code == 401)
                {
                    MLApplication.MLInstance.MainCommunicationManager.NotifySessionExpired(start);
                    
                    throw new SilentException(e);
                }

                throw new SilentException(e);
            }

            // The duration is truncated to whole milliseconds, e.g. 1234.9 ms is logged as 1234.
            Logger.info("Query " + MasterRequest.QueryID + " executed in " + ((int)(DateTime.Now - start).TotalMilliseconds).ToString() + " ms, xmllength: " + result.Length);

            XElement elementRoot;
            XElement masterQueryResultXElement;
            
            try
            {
                // Parse answer into objects
                elementRoot = XDocument.Parse(result).Element("MultipleQueryResult");
                // Element returns null when the document root is not named MultipleQueryResult.
                if (elementRoot == null)
                {
                    throw new QueryException("No Root in Message");
                }
                // Errors are read before anything else, so a reply that carries errorCode or
                // errorMessage stores no CRCs and no results.
                ParseError(elementRoot);

                if(ErrorCode != null || ErrorMessage != null)
                {
                    throw new QueryException("Error " + ErrorCode + ": " + ErrorMessage);
                }

                ParseCrc(elementRoot);

                // The master result sits in a nested QueryResult element, while sub-query results
                // are direct QueryResult children of the root.
                masterQueryResultXElement = elementRoot.Element("MasterQueryResult");
                MasterResult = new QueryResult(MasterRequest, masterQueryResultXElement.Element("QueryResult"));
                foreach (XElement xResult in elementRoot.Elements("QueryResult"))
                {
                    ParseQueryResult(xResult);
                }
            }
            catch (QueryException)
            {
                // A QueryException is logged together with the prefix returned by FirstChars(256),
                // and "(WAF?)" is appended to the log text when that prefix contains "html" in any
                // case; the exception is then rethrown unchanged.
                string firstChars = result.FirstChars(256);
                string hint = firstChars != null && firstChars.ToLower().IndexOf("html") >= 0 ? "(WAF?)" : "";
                Logger.info($"Error parsing result {hint}: {MasterRequest.QueryID}\n\r{firstChars}");
                throw;
            }
            catch (Exception e)
            {
                // Any other parsing failure, such as a missing MasterQueryResult element or an
                // unparsable CRC, is turned into a QueryException that carries the original
                // message and the same prefix.
                string firstChars = result.FirstChars(256);
                string hint = firstChars != null && firstChars.ToLower().IndexOf("html") >= 0 ? "(WAF?)" : "";
                throw new QueryException($"Error parsing result {hint}: {MasterRequest.QueryID}\n\r{e.Message}\n\r{firstChars}");
            }
        }

        /// <summary>
        /// Only sets a property when its element is present and never clears it, so a value left
        /// from an earlier parse remains.
        /// </summary>
        private void ParseError(XElement masterQueryElement)
        {
            var errorCodeElement = masterQueryElement.Element("errorCode");

            if (errorCodeElement != null)
                ErrorCode = errorCodeElement.Value;

            var errorMessageElement = masterQueryElement.Element("errorMessage");

            if (errorMessageElement != null)
                ErrorMessage = errorMessageElement.Value;
        }

        /// <summary>
        /// A missing crcs element leaves both collections unchanged. For example, &lt;crc
        /// id="5"/&gt; adds 5 to Deleted and &lt;crc id="5" value="42"/&gt; sets CrcResponse[5] to
        /// 42. A missing or non-numeric id makes int.Parse throw, and a repeated id throws in
        /// CrcResponse.Add.
        /// </summary>
        private void ParseCrc(XElement masterQueryElement)
        {
            var crcs = masterQueryElement.Element("crcs");

            if (crcs == null)
                return;


            foreach (var crcXElement in crcs.Elements("crc"))
            {
                int id = int.Parse(crcXElement.Attribute("id").Value);

                var crcAttribute = crcXElement.Attribute("value");
                if (crcAttribute == null)
                {
                    Deleted.Add(id);

                    continue;
                }

                string crc = crcAttribute.Value;
                CrcResponse.Add(id, long.Parse(crc));
            }
        }


        /// <summary>
        /// Finds the sub-request by the QueryName text, stores the result under that name (a
        /// repeated name throws), then checks error bits in priority order: application, then
        /// timeout, then any other non-zero code. For example, a code with both the application and
        /// timeout bits set shows only the application message. Every error path shows a message
        /// and calls notifyError; a zero code calls notifyOk.
        /// </summary>
        public void ParseQueryResult(XElement RootXElement)
        {
            XElement nameElement = RootXElement.Element("QueryName");

            QueryRequest request = null;
            if (!subRequests.TryGetValue(nameElement.Value, out request))
            {
                Logger.error("Query request " + nameElement + " not found!");
            }

            var result = new QueryResult(request, RootXElement);
            results.Add(nameElement.Value, result);

            if ((result.ErrorCode & QueryResult.ERROR_APPLICATION) != 0)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Application Error", "Application Error"), result.ErrorMessage, MessageType.Error);
                request.notifyError(result);
            }
            else if ((result.ErrorCode & QueryResult.ERROR_TIMEOUT) != 0)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Timeout Error", "Timeout Error"),
           MApplication.Translate("SetFilter", "Request timed out! \nPlease retry setting some filters."), MessageType.Error);
                request.notifyError(result);
            }
            else if (result.ErrorCode != 0)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Server Error", "Server Error"),
                    "QueryName :" + result.queryRequest.QueryID + "\nErrorCode: " + result.ErrorCode + "\nErrorMessage: " + result.ErrorMessage, MessageType.Error);
                request.notifyError(result);
            }
            else
            {
                request.notifyOk(result);
            }
        }
        
        /// <summary>
        /// Requires a completed execution, since MasterResult is null before that. Each parsed
        /// item's master_id field and every CrcRequest id are appended to taskIdSet on each call.
        /// </summary>
        public QueryList<T> GetMasterResult<T>() where T : BaseClass, new()
        {
            QueryList<T> result = MasterResult.ParseResultList<T>();

            foreach (T tmp in result)
            {
                taskIdSet.Add(Deserializer.Int(tmp.GetField("master_id")));
            }

            foreach (int taskId in CrcRequest.Keys)
            {
                taskIdSet.Add(taskId);
            }

            return result;
        }

        /// <summary>
        /// Returns an empty list, not null, when T was never registered or the reply had no result
        /// for it.
        /// </summary>
        public QueryList<T> GetQueryList<T>() where T : BaseClass, new()
        {
            QueryResult result = GetResult<T>();
            if (result == null)
            {
                return new QueryList<T>();
            }

            return result.ParseResultList<T>();
        }

        /// <summary>
        /// Unlike GetQueryList, it has no empty fallback, so T must be registered and have a stored
        /// result.
        /// </summary>
        public T GetSingle<T>(List<string> whereClause = null, List<string> orderByClause = null, Dictionary<string, object> additionalParameter = null, bool retrieveCount = false) where T : BaseClass, new()
        {
            return GetResult<T>().ParseSingleResult<T>();
        }

        /// <summary>
        /// Lookup takes two steps: type to QueryID through requestType, then QueryID to result
        /// through GetResult(string); a miss at either step gives null.
        /// </summary>
        public QueryResult GetResult<T>() where T : BaseClass, new()
        {
            string queryID = null;
            if (!requestType.TryGetValue(typeof(T), out queryID))
            {
                return null;
            }

            return GetResult(queryID);
        }

        public QueryResult GetResult(string queryId)
        {
            QueryResult result = null;
            if (!results.TryGetValue(queryId, out result))
            {
                return null;
            }

            return result;
        }
    }

    public class MultipleQueryRequestCRC
    {
        public int Id { get; set; }
        public string Crc { get; set; }
    }
}
