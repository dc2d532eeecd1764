/*
 * Builds one named database query request, sends it as XML through the application's communication
 * transport, and hands the parsed result to subscribers of onResult. Callers fill Parameters
 * through the typed AddParameter overloads, which record a declared type in NullParameterTypes for
 * every null value, because a null carries no runtime type that serialization could use. execute
 * and executeSync both run ExecuteIntern, which checks offline and login state, serializes with
 * SerializeContent and addParameter, calls the transport, and sorts the reply by error bits before
 * notifying. The _onExecuting flag, guarded by lockObj, blocks a second execution of the same
 * instance while one is running.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Log;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Query.Types;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace MOT.Query
{
	/// <summary>
	/// Holds the query name, paging and count options, extra where/order fragments, aggregates and
	/// typed parameters; the same instance must not run two executions at once.
	/// </summary>
	public class QueryRequest
	{
		/// <summary>
		/// Maximum length of one additionalOrder item; longer order text is split into several
		/// items at word boundaries.
		/// </summary>
		private const int ORDER_BY_CLAUSE_LENGTH_LIMIT = 64;
		/// <summary>
		/// Bit tested with a bitwise AND against the result's ErrorCode; when set, an application
		/// error message is shown, and this check runs before the timeout check.
		/// </summary>
		private const int APP_ERROR = 32;
		/// <summary>
		/// Bit tested the same way after APP_ERROR; it only decides the outcome when the APP_ERROR
		/// bit is clear.
		/// </summary>
		private const int TIMEOUT_ERROR = 4;
		/// <summary>
		/// True from just before logging until the result has been dispatched; ExecuteIntern throws
		/// while it is set.
		/// </summary>
		private bool _onExecuting = false;

		/// <summary>
		/// Raised for both success and error results, so handlers must check the result's error
		/// code themselves.
		/// </summary>
		public event QueryExecutionCompletedEventHandler onResult;

		#region Properties

		public string QueryID { get; set; }

		/// <summary>
		/// Sent unchanged as the sqlVersion element; the default 0 is sent as well, because no null
		/// check applies.
		/// </summary>
		public int SqlVersion { get; set; } 

		/// <summary>
		/// This and the other nullable options below are written to the request only when they have
		/// a value, so null leaves the server default.
		/// </summary>
		public int? Timeout { get; set; }

		/// <summary>
		/// Keys are parameter names; a null value needs a matching NullParameterTypes entry or
		/// serialization throws.
		/// </summary>
		public Dictionary<string, object> Parameters { get; set; }
		
		/// <summary>
		/// Created lazily by the AddParameter overloads on the first null value; it stays null if
		/// every value is non-null.
		/// </summary>
		public Dictionary<string, Type> NullParameterTypes { get; set; }

		public List<AggregateField> Aggregates { get; set; }

		/// <summary>
		/// Public field that starts as an empty list; an empty list still writes an empty
		/// additionalClause element, and only null omits it.
		/// </summary>
		public List<string> AdditionalClause = new List<string>();

		/// <summary>
		/// Joined with spaces and re-split into items of at most the order length limit during
		/// serialization; a single word longer than the limit stays whole.
		/// </summary>
		public List<string> AdditionalOrder = new List<string>();

		public int? MinRecord { get; set; }

		public int? MaxRecord { get; set; }

		public bool? RetrieveCount { get; set; }

		public bool? BlobToFile { get; set; }

		public bool SilentMode { get; set; }

		public bool IgnoreUserSerialization { get; set; }

		public bool? GenerateIDParameter { get; set; }

		#endregion Properties

		/// <summary>
		/// Guards only writes to _onExecuting; the transport call itself runs outside this lock.
		/// </summary>
		private readonly object lockObj = new object();          //Object used to lock the Query for concurrence
		private readonly AutoResetEvent autoResetEvent = new AutoResetEvent(false);

		/// <summary>
		/// Parameters and Aggregates start empty, so AddParameter and MergeParameters can be called
		/// right away.
		/// </summary>
		public QueryRequest()
		{
			Parameters = new Dictionary<string, object>();
			Aggregates = new List<AggregateField>();
		}

		/// <summary>
		/// Disposes the wait handle when the garbage collector finalizes the request.
		/// </summary>
		~QueryRequest()
		{
			if (autoResetEvent != null)               // AutoResetEvent is disposable
				autoResetEvent.Dispose();
		}

		/// <summary>
		/// Marks this request so that the "generateIDParameter" flag is sent with the query.
		/// </summary>
		/// <returns>This query request with the IDParameter activated.</returns>
		public QueryRequest ActivateIDParameter()
		{
			// Returns the same instance, so the call can be chained after construction.
			this.GenerateIDParameter = true;
			return this;
		}

		/// <summary>
		/// merge addParams in Parameters 
		/// </summary>
		public void MergeParameters(Dictionary<String, Object> addParams)
		{
			// A null argument is ignored, leaving Parameters unchanged.
			if (addParams == null)
				return;

			// Uses Dictionary.Add, so a name that already exists throws; null values merged here
			// get no NullParameterTypes entry and make a later serialization throw.
			foreach (var addParameter in addParams)
				Parameters.Add(addParameter.Key, addParameter.Value);
		}

		#region Execute Methods

		/// <summary>
		/// Casts with as, so an IQueryResult that is not a QueryResult reaches handlers as null.
		/// </summary>
		public virtual void notifyOk(IQueryResult result)
		{
			// With no subscribers the result is only returned by ExecuteIntern.
			if (onResult == null)
			{
				return;
			}

			onResult(result as QueryResult);
		}

		/// <summary>
		/// Same dispatch as notifyOk; the two methods are kept separate so subclasses can override
		/// the error path alone.
		/// </summary>
		public virtual void notifyError(IQueryResult result)
		{
			if (onResult != null)
			{
				onResult(result as QueryResult);
			}
		}

		#endregion Execute Methods

		/// <summary>
		/// Used both before serializing and before logging a parameter; a type outside this set
		/// makes addParameter throw a QueryException.
		/// </summary>
		private bool isSupportedType(Type paramType)
		{
			if (paramType == null)
				return false;

			// For value types and arrays IsAssignableFrom matches only the exact type, while for
			// the class types listed it also accepts subclasses.
			if (!(typeof(DateTime).IsAssignableFrom(paramType)
				|| typeof(string).IsAssignableFrom(paramType)
				|| typeof(int).IsAssignableFrom(paramType)
				|| typeof(long).IsAssignableFrom(paramType)
				|| typeof(bool).IsAssignableFrom(paramType)
				|| typeof(double).IsAssignableFrom(paramType)
				|| typeof(byte[]).IsAssignableFrom(paramType)
				|| typeof(Blob).IsAssignableFrom(paramType)
				|| typeof(string[]).IsAssignableFrom(paramType)
				|| typeof(int[]).IsAssignableFrom(paramType)
				|| typeof(long[]).IsAssignableFrom(paramType)
				|| typeof(OracleObjectType).IsAssignableFrom(paramType)
				|| typeof(OracleObjectArray).IsAssignableFrom(paramType)
				|| typeof(T_INTARRAY).IsAssignableFrom(paramType)
				|| typeof(T_STRINGARRAY).IsAssignableFrom(paramType)
				|| typeof(TMP_INTARRAY).IsAssignableFrom(paramType)
				|| typeof(TMP_STRINGARRAY).IsAssignableFrom(paramType)
				|| typeof(TMP_FTXARRAY).IsAssignableFrom(paramType)
				|| typeof(T_CLOBARRAY).IsAssignableFrom(paramType)
				|| typeof(decimal).IsAssignableFrom(paramType)
				))
				return false;

			return true;
		}

		/// <summary>
		/// Returns the request as a standalone XML string whose root QueryRequest element carries
		/// the class and namedQuery attributes expected by the receiver.
		/// </summary>
		public virtual string Serialize()
		{
			XDocument document = new XDocument(
						new XDeclaration("1.0", "utf-8", "yes"), new object[] { });

			XElement element = new XElement("QueryRequest", new XAttribute("xmlns", ""),
						new XAttribute("class", "ch.evvirel.mlogistics.dao.query.QueryRequest"));

			// Marks the request as a named query, so the query element below holds a query name
			// instead of SQL text.
			element.SetAttributeValue("namedQuery", "true");

			document.Add(element);

			SerializeContent(element);

			// This string is what ExecuteIntern logs by length and passes to the transport.
			return document.ToString();
		}

		/// <summary>
		/// Builds the same QueryRequest element as Serialize() but appends it as a child of the
		/// given element instead of creating a document.
		/// </summary>
		public virtual void Serialize(XElement element)
		{
			XElement entity = new XElement("QueryRequest", new XAttribute("xmlns", ""),
						new XAttribute("class", "ch.evvirel.mlogistics.dao.query.QueryRequest"));

			entity.SetAttributeValue("namedQuery", "true");

			element.Add(entity);
			
			SerializeContent(entity);
		}

		/// <summary>
		/// Writes credentials, options, query name, where and order items, parameters and
		/// aggregates into the given element, in that order.
		/// </summary>
		public virtual void SerializeContent(XElement entity)
		{
			MUserInfo userInfo;

			//Serializiing username and password only if manually setted and not expecting it from response
			if (!IgnoreUserSerialization)
			{
				// When user serialization is on and no user is logged in, the method returns here
				// and writes no query element, options or parameters at all.
				userInfo = MLApplication.MLInstance.ResourceModel.UserInfo;
				if (userInfo == null)
					return;

				entity.Add(new XElement("username", userInfo.Username));

				if (userInfo.Password != null)
					entity.Add(new XElement("password", userInfo.Password));

				// Reads the user info again from the resource model rather than using the local
				// copy; it was already checked as not null above.
				if (MLApplication.MLInstance.ResourceModel.UserInfo != null)
				{
					entity.Add(new XElement("profile", MLApplication.MLInstance.ResourceModel.UserInfo.Profile));
				}

				if (userInfo.SessionToken != null)
				{
					entity.Add(new XElement("token", userInfo.SessionToken));
				}
			}

			// Each option element is added only when its nullable value is set; for example a
			// MaxRecord of 100 becomes a maxRecord element with text 100.
			if (BlobToFile != null)
				entity.Add(new XElement("blobToFile", BlobToFile));

			if (Timeout != null)
				entity.Add(new XElement("timeout", Timeout));

			if (MinRecord != null)
				entity.Add(new XElement("minRecord", MinRecord));

			if (MaxRecord != null)
				entity.Add(new XElement("maxRecord", MaxRecord));

			if (RetrieveCount != null)
				entity.Add(new XElement("retrieveCount", RetrieveCount));

			if (GenerateIDParameter != null)
				entity.Add(new XElement("generateIDParameter", GenerateIDParameter));

			// Written after the credentials and options; when QueryID is null, LINQ to XML writes
			// an empty query element.
			entity.Add(new XElement("query", QueryID));

			entity.Add(new XElement("sqlVersion", SqlVersion));

			if (AdditionalClause != null)
			{
				var addClause = new XElement("additionalClause");
				entity.Add(addClause);

				foreach (string q in AdditionalClause)
				{
					addClause.Add(new XElement("item", q));
				}
			}

			if (AdditionalOrder != null)
			{
				var addOrder = new XElement("additionalOrder");
				entity.Add(addOrder);

				// Every expression is followed by one space, so the joined text always ends with a
				// space; for example ["a ASC", "b DESC"] becomes "a ASC b DESC ".
				string totalOrderByClause = "";
				foreach (string expression in AdditionalOrder)
				{
					totalOrderByClause += expression + " ";
				}

				// Text of at most 64 characters comes back as one item; longer text is split into
				// word-bounded chunks, one item each.
				var expressionsWithLimitedLength = sanitizeOrderByClauseLength(totalOrderByClause);
				foreach (var expression in expressionsWithLimitedLength)
				{
					addOrder.Add(new XElement("item", expression));
				}
			}

			if (Parameters != null)
			{
				var parameters = new XElement("parameters");
				entity.Add(parameters);

				// Parameters are written in the dictionary's enumeration order.
				foreach (string param in Parameters.Keys)
				{
					var value = Parameters[param];
					Type nullParamType = null;

					// A null value has no runtime type, so its type must come from
					// NullParameterTypes; otherwise the loop throws before writing this parameter.
					if (value == null)
					{
						if (NullParameterTypes == null || !NullParameterTypes.TryGetValue(param, out nullParamType))     // can't find it!
							throw new Exception("You must use q.AddParameter() instead of q.Parameters.Add() for parameter " + param);
					}

					// nullParamType stays null for non-null values, so addParameter takes the type
					// from the value itself.
					addParameter(parameters, param, value, nullParamType);
				}
			}

			// Unlike the lists above, the aggregate element is skipped entirely when the list is
			// empty.
			if (Aggregates != null && Aggregates.Count > 0)
			{
				var xmlAggregate = new XElement("aggregate");
				entity.Add(xmlAggregate);

				foreach (AggregateField field in Aggregates)
				{
					// Each aggregate becomes an agg element whose name attribute holds the field
					// and whose type attribute holds the function type.
					var xmlAgg = new XElement("agg", new XAttribute("name", field.FieldName));
					xmlAgg.Add(new XAttribute("type", field.FunctionType));

					xmlAggregate.Add(xmlAgg);
				}
			}
		}

		/// <summary>
		/// Packs space-separated words into chunks, starting a new chunk when adding the next word
		/// would go past the limit.
		/// </summary>
		private List<string> sanitizeOrderByClauseLength(string expression)
		{
			// Text within the limit is returned as it is, including its trailing space.
			if (expression.Length <= ORDER_BY_CLAUSE_LENGTH_LIMIT)
				return new List<string>() { expression };

			var newExpressions = new List<string>();

			// The trailing space yields a last empty word, which appends one more space to the
			// final chunk.
			var words = expression.Split(' ').ToList();
			// Starting from an empty string makes the first chunk begin with a space. Example with
			// two 40-character expressions: the joined text is 82 characters long; the first word
			// gives a 41-character chunk, the second would reach 82, so the chunk is closed and
			// the second word starts a new one, which ends with a space from the empty last word;
			// the result is " w1" and "w2 ".
			string newExpression = "";
			foreach (var word in words)
			{
				if ((newExpression + " " + word).Length > ORDER_BY_CLAUSE_LENGTH_LIMIT)
				{
					newExpressions.Add(newExpression);
					// A chunk started here has no leading space; a single word longer than the
					// limit stays whole and may exceed it.
					newExpression = word;
				}
				else
				{
					newExpression += " " + word;
				}
			}
			// Adds the last chunk, which is never empty because the final word is always appended
			// to it.
			newExpressions.Add(newExpression);

			return newExpressions;
		}

		/// <summary>
		/// Appends one param element whose type attribute and text encode the value; a null value
		/// uses paramType and usually gives empty text.
		/// </summary>
		protected virtual void addParameter(XElement parametersElement, String paramName, Object param, Type paramType = null)
		{
			// Both null means the caller added a null without declaring its type, so the wire type
			// cannot be decided.
			if (param == null && paramType == null)
				throw new QueryException(this, "null param and null paramType! " + parametersElement.Name + " paramName:" + paramName + ". Use the null parameter-safe method for adding query parameters!");

			// When a value is present and no type was passed, the runtime type is used; a declared
			// type is kept as given when a value is present.
			if (param != null && paramType == null)
			{
				paramType = param.GetType();
			}

			if (!isSupportedType(paramType))
				throw new QueryException(this, "Unsupported param type: " + paramType + " for param " + paramName);

			// The branches below are tested in order and the first matching type wins, so a
			// subclass of a listed class type takes its base class's branch.
			XElement paramElement = new XElement("param", new XAttribute("name", paramName));

			if (typeof(DateTime).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "dateTime"));
				paramElement.Add(param != null ? Serializer.dateTime((DateTime)param) : "");
			}
			else if (typeof(String).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "string"));
				// A null string adds no content, because LINQ to XML ignores a null argument to
				// Add, so the element is left empty.
				paramElement.Add(param);
			}
			else if (typeof(int).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "int"));
				paramElement.Add(param != null ? Serializer.Int((int)param) : "");
			}
			else if (typeof(bool).IsAssignableFrom(paramType))
			{
				// Booleans go out with the int type; true is sent as 1 and false as 0.
				paramElement.Add(new XAttribute("type", "int"));
				paramElement.Add(param != null ? Serializer.Int((bool)param ? 1 : 0) : "");
			}
			else if (typeof(int[]).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "intArray"));
				paramElement.Add(param != null ? Serializer.intArray((int[])param) : "");
			}
			else if (typeof(long[]).IsAssignableFrom(paramType))
			{
				// long[] uses the same intArray wire type as int[], but its values are formatted
				// by Serializer.longArray.
				paramElement.Add(new XAttribute("type", "intArray"));
				paramElement.Add(param != null ? Serializer.longArray((long[])param) : "");
			}
			else if (typeof(string[]).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "stringArray"));
				paramElement.Add(param != null ? Serializer.stringArray((string[])param) : "");
			}
			else if (typeof(byte[]).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "byteArray"));
				// Bytes are sent as Base64 text inside the element.
				paramElement.Add(param != null ? Convert.ToBase64String((byte[])param) : "");
			}
			else if (typeof(Blob).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "blob"));
				// A Blob is sent by its guid only; the content is not included.
				paramElement.Add(param != null ? ((Blob)param).guid : "");
			}
			else if (typeof(OracleObjectType).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "object_type"));
				// A null object value still needs a type description, which Serialize_NullType
				// builds from the declared paramType.
				if (param != null)
					paramElement.Add(((OracleObjectType)param).Serialize());
				else
					paramElement.Add(OracleObjectType.Serialize_NullType(paramType));
			}
			else if (typeof(OracleObjectArray).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "object_array"));
				if (param != null)
				{
					OracleObjectArray oracleObjectArray = (OracleObjectArray)param;
					// The array's element type name goes into an attribute, followed by one
					// serialized child for each element in the list.
					paramElement.Add(new XAttribute("oracle_name", oracleObjectArray.GetOracleObjectType()));
					foreach (OracleObjectType oracleObjectType in oracleObjectArray.oracleObjectTypeList)
						paramElement.Add(oracleObjectType.Serialize());
				}
				else
				{
					// For a null array the static helper writes directly into paramElement using
					// the declared type.
					OracleObjectArray.Serialize_NullType(paramElement, paramType);
				}
			}
			else if (typeof(double).IsAssignableFrom(paramType))
			{
				// Double and decimal both go out as "decimal". Double goes through the Serializer,
				// while decimal uses its ToString with the invariant culture.
				paramElement.Add(new XAttribute("type", "decimal"));
				paramElement.Add(param != null ? Serializer.Double((double)param) : "");
			}
			else if (typeof(T_INTARRAY).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "T_INTARRAY"));
				paramElement.Add(param != null ? Serializer.intArray(((T_INTARRAY)param).Data) : "");
			}
			else if (typeof(TMP_INTARRAY).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "TMP_INTARRAY"));
				paramElement.Add(param != null ? Serializer.intArray(((TMP_INTARRAY)param).Data) : "");
			}
			else if (typeof(TMP_STRINGARRAY).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "TMP_STRINGARRAY"));
				paramElement.Add(param != null ? Serializer.stringArray(((TMP_STRINGARRAY)param).Data) : "");
			}
			else if (typeof(TMP_FTXARRAY).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "TMP_FTXARRAY"));
				// The value is written as it is, with no Serializer formatting.
				paramElement.Add(param != null ? ((TMP_FTXARRAY)param).Value : "");
			}
			else if (typeof(T_STRINGARRAY).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "T_STRINGARRAY"));
				paramElement.Add(param != null ? Serializer.stringArray(((T_STRINGARRAY)param).Data) : "");
			}
			else if (typeof(T_CLOBARRAY).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "T_CLOBARRAY"));
				paramElement.Add(param != null ? Serializer.stringArray(((T_CLOBARRAY)param).Data) : "");
			}
			else if (typeof(decimal).IsAssignableFrom(paramType))
			{
				paramElement.Add(new XAttribute("type", "decimal"));
				// The invariant culture keeps a period as the decimal separator; for example
				// 1234.5m is written as 1234.5 whatever the device culture.
				paramElement.Add(param != null ? ((decimal)param).ToString(CultureInfo.InvariantCulture) : "");
			}
			else
			{
				// long passes isSupportedType but matches none of the branches above, so a long
				// value reaches this branch and is sent with type string through ToString.
				Logger.info(ToString(), "Unknown parameter type " + paramType + " for paramName " + paramName);
				paramElement.Add(new XAttribute("type", "string"));
				paramElement.Add(param != null ? param.ToString() : "");
			}

			parametersElement.Add(paramElement);
		}

		/// <summary>
		/// Passing false only lifts the UI-thread check; the call still waits for the transport and
		/// delivers the result through onResult before it returns.
		/// </summary>
		public virtual void execute (CancellationToken? ct = null)
		{
			ExecuteIntern (false, ct);
		}

		public virtual QueryResult executeSync (CancellationToken? ct = null)
		{
			// Casts with as, so a subclass whose QueryResultBuilder returns another IQueryResult
			// type gets null here.
			return ExecuteIntern (true, ct) as QueryResult;
		}

		/// <summary>
		/// Runs the checks, sends the serialized request, builds the result and dispatches it,
		/// clearing _onExecuting on every path that leaves the method.
		/// </summary>
		protected IQueryResult ExecuteIntern (bool sync, CancellationToken? ct)
		{
            // check sanity before executing a query
            if (MLApplication.MLInstance.OfflineManager.IsOffline())
            {
                // These checks run before _onExecuting is set, so failing them leaves the request
                // free to execute later.
                throw new Exception(MApplication.Translate("OfflineMode_NoRequestsAllowed", "Offline mode, message cannot be sent"));
            }
            
            if (MLApplication.MLInstance.MainCommunicationManager == null || MLApplication.MLInstance.MainCommunicationManager.Status == CommunicationManager.ConnectionStatus.AuthenticationNeeded)
            {
                throw new SilentException(MApplication.Translate("Authentication_needed", "Authentication needed"));
            }

			// Also throws when execute is called from an onResult handler of the same instance,
			// because the flag is cleared only after the handlers have run.
			if (_onExecuting)
            {
                throw new Exception("A query is already in execution");
            }

			// executeSync blocks until the server replies, so it is refused on the UI thread.
			if (sync && MLApplication.MLInstance.Platform.IsUIThread ()) {
				throw new QueryException (this, "You cannot call executeSync in the UI thread! ");
			}

			lock (lockObj)
			{
				_onExecuting = true;
			}

			IQueryResult result = null;

			Log(sync);

			// Start time for the duration log line and the time passed to NotifySessionExpired.
			DateTime now = DateTime.Now;

			try
			{
                // Repeats the authentication check inside the try, where the catch below clears
                // the flag when it fails.
                if (MLApplication.MLInstance.MainCommunicationManager == null || MLApplication.MLInstance.MainCommunicationManager.Status == CommunicationManager.ConnectionStatus.AuthenticationNeeded)
                {
                    throw new SilentException(MApplication.Translate("Authentication_needed", "Authentication needed"));
                }

				string stringToLog = Serialize();
				Logger.info("Send query " + QueryID + ", xmllength: " + stringToLog.Length);

				// Blocks until the transport returns the response XML; the optional token is
				// passed on so the caller can cancel the wait.
				string resultXML = MLApplication.MLInstance.CommunicationTransport.ExecuteQuery(stringToLog, ct);
				Logger.info("Query " + QueryID + " executed in " + ((int)(DateTime.Now - now).TotalMilliseconds) + " ms, xmllength: " + resultXML.Length);

				// Subclasses override QueryResultBuilder to parse the response into their own
				// result type.
				result = this.QueryResultBuilder(resultXML);
			}
            catch (CommunicationException cex)
            {
                // The flag is cleared before the exception is rethrown, so a failed send does not
                // block the next execution.
                lock (lockObj)
                {
                    _onExecuting = false;
                }

                // Status 401 tells the communication manager the session expired, giving it the
                // time the send began; every communication error is rethrown as a SilentException.
                if (cex.Code == 401)
                {
                    MLApplication.MLInstance.MainCommunicationManager.NotifySessionExpired(now);
                    throw new SilentException(cex);
                }

                throw new SilentException(cex);

            }
            catch (Exception)
            {
                // Any other failure, including serialization errors for untyped null parameters,
                // clears the flag and rethrows unchanged.
                lock (lockObj)
                {
                    _onExecuting = false;
                }
                throw;
            }
			
            // The outer try has completed, so result is set here and _onExecuting is still true
            // while messages and handlers run.
            try
            {
            // The APP_ERROR bit is checked first, so a code with both bits, such as 36, is
            // reported as an application error and not a timeout.
            if ((result.ErrorCode & APP_ERROR) != 0)
            {
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Application Error", "Application Error"), result.ErrorMessage, MessageType.Error);
                notifyError(result);				
            }
			
			else if ((result.ErrorCode & TIMEOUT_ERROR) != 0)
            {
				// Reached for a code such as 4, where the timeout bit is set and the APP_ERROR bit
				// is clear.
				MLApplication.MLInstance.ShowMessage(MApplication.Translate("Timeout Error", "Timeout Error"), MApplication.Translate("SetFilter", "Request timed out! \nPlease retry setting some filters."), MessageType.Error);
				notifyError(result);

			}
            else if (result.ErrorCode != 0)
            {
                // Any other non-zero code, such as 1, gets a generic message with the query name,
                // error code and server message.
                MLApplication.MLInstance.ShowMessage(MApplication.Translate("Server Error", "Server Error"), "QueryName :" + result.queryRequest.QueryID + "\nErrorCode: " + result.ErrorCode + "\nErrorMessage: " + result.ErrorMessage, MessageType.Error);

                notifyError(result);
			}
			else
			{
				// Only an ErrorCode of exactly 0 counts as success.
				notifyOk(result);
			}
			}
			finally
			{
			// Runs after dispatch even if a handler throws, so the request can be executed again.
			lock (lockObj)
			{
				_onExecuting = false;
			}
			}

			// Returned for the async path as well, where execute discards it.
			return result;
		}

		/// <summary>
		/// Extension point for subclasses that need a specialised result built from the response
		/// XML.
		/// </summary>
		protected virtual IQueryResult QueryResultBuilder (String resultXML)
		{
			return new QueryResult(this, resultXML);
		}

		/// <summary>
		/// Writes one info log entry with the options, each parameter and the where and order
		/// fragments, marked with the sync flag.
		/// </summary>
		protected void Log(bool sync)
		{
			string result = "";

			result += "ID=" + QueryID;
			result += "\nTimeout" + Timeout;
			result += "\nMinRecord" + MinRecord;
			result += "\nmaxRecord" + MaxRecord;
			result += "\nRetrieveCount" + RetrieveCount;

			if (Parameters != null)
			{
				result += "\nparameters:\n";

				// Follows the same lookup as SerializeContent but never throws; problems are
				// written into the log text.
				foreach (String param in Parameters.Keys)
				{
					Object p = Parameters[param];
					Type nullParamType = null;

					if (p == null)
					{
						// Without a type dictionary the warning is appended, and logParameter then
						// also appends a both-null message for the same parameter.
						if (NullParameterTypes == null)
							logParameter(ref result, param, "null !!!You must use q.AddParameter() instead of q.Parameters.Add()!!!");
						else
							NullParameterTypes.TryGetValue(param, out nullParamType);
					}

					// Entries are appended with no separator between parameters.
					logParameter(ref result, param, p, nullParamType);
				}
			}

			if (AdditionalClause != null)
			{
				result += "\nwhere:\n";
				// Each where fragment is appended on its own line; an empty list leaves only the
				// heading.
				result = AdditionalClause.Aggregate(result, (current, s) => current + (s + "\n"));
			}

			if (AdditionalOrder != null)
			{
				result += "\norder:\n";
				// Order fragments are logged as they are, before the space joining and splitting
				// that serialization applies.
				result = AdditionalOrder.Aggregate(result, (current, s) => current + (s + "\n"));
			}

			Logger.info(ToString(), "[Sync:" + sync + "] " + result);
		}

		/// <summary>
		/// Mirrors addParameter's type mapping for the log, appending to the text passed by
		/// reference instead of building XML.
		/// </summary>
		private void logParameter(ref string result, String paramName, Object param, Type paramType = null)
		{
			// Both null means no type could be resolved, so only a note is logged.
			if (param == null && paramType == null)
			{
				result += paramName + ": value and type are both null";
				return;
			}

			if (param != null && paramType == null)
			{
				paramType = param.GetType();
			}
			else if (param != null && param.GetType() != paramType)
			{
				// Reports a value whose runtime type differs from the declared type, then formats
				// it using the declared type.
				result += paramName + ": type of param " + param.GetType() + " and paramType " + paramType + " disagree";
			}

			// Unsupported types are noted in the log instead of throwing as addParameter does.
			if (!isSupportedType(paramType))
			{
				result += paramName + " type:" + paramType + " is unsupported:";
				return;
			}

			string paramTypeString;
			Object paramValue;

			if (typeof(DateTime).IsAssignableFrom(paramType))
			{
				paramTypeString = "dateTime";
				paramValue = param != null ? Serializer.dateTime((DateTime)param) : "";
			}
			else if (typeof(string).IsAssignableFrom(paramType))
			{
				paramTypeString = "string";
				paramValue = param;
			}
			else if (typeof(int).IsAssignableFrom(paramType))
			{
				paramTypeString = "int";
				paramValue = param != null ? Serializer.Int((int)param) : "";
			}
			else if (typeof(bool).IsAssignableFrom(paramType))
			{
				paramTypeString = "int";
				paramValue = param != null ? Serializer.Int((bool)param ? 1 : 0) : "";
			}
			else if (typeof(int[]).IsAssignableFrom(paramType))
			{
				paramTypeString = "intArray";
				paramValue = param != null ? Serializer.intArray((int[])param) : "";
			}
			else if (typeof(string[]).IsAssignableFrom(paramType))
			{
				paramTypeString = "stringArray";
				paramValue = param != null ? Serializer.stringArray((string[])param) : "";
			}
			else if (typeof(byte[]).IsAssignableFrom(paramType))
			{
				paramTypeString = "byteArray";
				paramValue = param != null ? Convert.ToBase64String((byte[])param) : "";
			}
			else if (typeof(Blob).IsAssignableFrom(paramType))
			{
				paramTypeString = "blob";
				paramValue = param != null ? ((Blob)param).guid : "";
			}
			else if (typeof(OracleObjectType).IsAssignableFrom(paramType))
			{
				paramTypeString = "object_type";
				// Only the first-level serialization is logged; a null object logs as empty
				// instead of its type description.
				if (param != null)
					paramValue = ((OracleObjectType)param).Serialize();
				else
					paramValue = "";
			}
			else if (typeof(double).IsAssignableFrom(paramType))
			{
				paramTypeString = "decimal";
				paramValue = param != null ? Serializer.Double((double)param) : "";
			}
			else if (typeof(T_INTARRAY).IsAssignableFrom(paramType))
			{
				paramTypeString = "T_INTARRAY";
				paramValue = param != null ? Serializer.intArray(((T_INTARRAY)param).Data) : "";
			}
			else if (typeof(TMP_INTARRAY).IsAssignableFrom(paramType))
			{
				paramTypeString = "TMP_INTARRAY";
				paramValue = param != null ? Serializer.intArray(((TMP_INTARRAY)param).Data) : "";
			}
			else if (typeof(TMP_STRINGARRAY).IsAssignableFrom(paramType))
			{
				paramTypeString = "TMP_STRINGARRAY";
				paramValue = param != null ? Serializer.stringArray(((TMP_STRINGARRAY)param).Data) : "";
			}
			else if (typeof(TMP_FTXARRAY).IsAssignableFrom(paramType))
			{
				paramTypeString = "TMP_FTXARRAY";
				paramValue = param != null ? ((TMP_FTXARRAY)param).Value : "";
			}
			else if (typeof(T_STRINGARRAY).IsAssignableFrom(paramType))
			{
				paramTypeString = "T_STRINGARRAY";
				paramValue = param != null ? Serializer.stringArray(((T_STRINGARRAY)param).Data) : "";
			}
			else
			{
				// long, long[], object arrays, T_CLOBARRAY and decimal have no branch here, so
				// they are logged as string through ToString, unlike their wire form.
				paramTypeString = "string";
				paramValue = param != null ? param.ToString() : "";
			}

			// A null value is logged as an empty string after the v: marker.
			result += paramName + " t:" + paramTypeString + " v:" + (paramValue != null ? paramValue.ToString() : null);
		}

		#region AddParameter Functions

		/// <summary>
		/// Each overload adds the value first, so a repeated name throws ArgumentException before
		/// any null type is recorded.
		/// </summary>
		public void AddParameter(String paramName, DateTime? param)
		{
			Parameters.Add (paramName, param);
			// A null value records its declared type, so serialization can write a dateTime
			// element with empty text.
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(DateTime));
			}
		}

		public void AddParameter(String paramName, String param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(String));
			}
		}

		public void AddParameter(string paramName, int? param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(int));
			}
		}

		public void AddParameter(String paramName, long? param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				// A null long therefore goes out with the int type and empty text.
				NullParameterTypes.Add (paramName, typeof(int)); // the serializer ignores the type when the value is null
			}
		}

		/// <summary>
		/// Null never reaches Parameters for int[]: it is replaced by an array holding only -1, so
		/// no NullParameterTypes entry is needed.
		/// </summary>
		public void AddParameter(string paramName, int[] param)
		{
			if (param != null)
				Parameters.Add(paramName, param);
			else
				Parameters.Add(paramName, new int[] { -1 });	// null-safe parameter
		}

		/// <summary>
		/// A null string array is recorded as string[] and serialized as an empty stringArray
		/// element.
		/// </summary>
		public void AddParameter(String paramName, String[] param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(String[]));
			}
		}

		public void AddParameter(String paramName, byte[] param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(byte[]));
			}
		}

		public void AddParameter(String paramName, bool? param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(bool));
			}
		}

		// This doesn't need to be nullable, blob paramType is completely standard when param is null
		public void AddParameter(String paramName, Blob param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(Blob)); 
			}
		}

		/// <summary>
		/// A null object value needs its concrete type, which serialization uses to describe the
		/// null; the argument is ignored when the value is set.
		/// </summary>
		public void AddParameter(string paramName, OracleObjectType param, Type oracleObjectType = null)
		{
			// The value is stored before the type arguments are checked, so an invalid call leaves
			// the name in Parameters with no type entry.
			Parameters.Add(paramName, param);
			if (param == null) {
				if (oracleObjectType == null)
					throw new ArgumentException("AddParameter: oracleObjectType must be not null when param is null");
				
				// The type must derive from OracleObjectType, or addParameter would pick a
				// different branch or reject it.
				if (!typeof(OracleObjectType).IsAssignableFrom(oracleObjectType))
					throw new ArgumentException("AddParameter: oracleObjectType must be a subtype of OracleObjectType, while it is a " + oracleObjectType);
				
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type>();

				NullParameterTypes.Add(paramName, oracleObjectType);
			}
		}

		/// <summary>
		/// Same rules as the object overload, but the declared type must derive from
		/// OracleObjectArray.
		/// </summary>
		public void AddParameter(string paramName, OracleObjectArray param, Type oracleObjectArrayType = null)
		{
			Parameters.Add(paramName, param);
			if (param == null)
			{
				if (oracleObjectArrayType == null)
					throw new ArgumentException("AddParameter: oracleObjectArrayType must be not null when param is null");

				if (!typeof(OracleObjectArray).IsAssignableFrom(oracleObjectArrayType))
					throw new ArgumentException("AddParameter: oracleObjectArrayType must be a subtype of OracleObjectArray, while it is a " + oracleObjectArrayType);

				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type>();

				NullParameterTypes.Add(paramName, oracleObjectArrayType);
			}
		}

		/// <summary>
		/// A null double is recorded as double, so it is serialized with the decimal type and empty
		/// text.
		/// </summary>
		public void AddParameter(String paramName, double? param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(double));
			}
		}

		// Prefer the string[] or int[] overloads over the T_ array types

		public void AddParameter(String paramName, T_INTARRAY param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(T_INTARRAY));
			}
		}

		public void AddParameter(String paramName, TMP_INTARRAY param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(TMP_INTARRAY));
			}
		}

		public void AddParameter(String paramName, TMP_STRINGARRAY param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(TMP_STRINGARRAY));
			}
		}

		public void AddParameter(String paramName, TMP_FTXARRAY param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(TMP_FTXARRAY));
			}
		}

		public void AddParameter(String paramName, T_STRINGARRAY param)
		{
			Parameters.Add (paramName, param);
			if (param == null) {
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type> ();

				NullParameterTypes.Add (paramName, typeof(T_STRINGARRAY));
			}
		}

		/// <summary>
		/// Decimal values go out with the decimal type, formatted with the invariant culture.
		/// </summary>
		public void AddParameter(String paramName, decimal? param)
		{
			Parameters.Add(paramName, param);
			if (param == null)
			{
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type>();

				NullParameterTypes.Add(paramName, typeof(decimal));
			}
		}

		// This is a special case and it should be used only to pass a null type like this new AddParameter(paramName, null);

		public void AddParameter(String paramName, object param)
		{
			// A non-null object of any type is accepted here and checked only at serialization,
			// where an unsupported type throws a QueryException.
			Parameters.Add(paramName, param);
			if (param == null)
			{
				if (NullParameterTypes == null)
					NullParameterTypes = new Dictionary<string, Type>();

				// A null passed through this overload is typed as string, so it serializes as an
				// empty string parameter.
				NullParameterTypes.Add(paramName, typeof(String));
			}
		}

		#endregion

		public override string ToString()
		{
			// Also serves as the source tag for this class's log entries.
			return "QueryRequest: " + QueryID;
		}
	}
}
