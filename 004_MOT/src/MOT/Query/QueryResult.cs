/*
 * Wraps a query answer delivered as XML. Construction reads only the header elements (error code
 * and message, updated count, row count) through ParseXML. Output parameters, aggregates, column
 * metadata and rows are parsed later, by the first getNext, getSize or reset. A cursor then walks
 * the rows: currentRow starts at -1, getNext advances it, and GetRowMap returns the current row's
 * column map. An ErrorCode above RESULT_OK stops that parse, makes getNext return false and makes
 * getSize return -1.
 */
using EvviRel.AppBase.Log;
using MOT.Sql;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using MOT.Query.Types;
using System.Globalization;
using System.Linq;
using EvviRel.AppBase.Communication.Exceptions;

namespace MOT.Query
{
	public class QueryResult: IQueryResult
	{
		/// <summary>
		/// Each code is a distinct power of two; the row methods only test ErrorCode against
		/// RESULT_OK, so any positive code counts as failure.
		/// </summary>
		public const int RESULT_OK = 0;
		public const int ERROR_GENERAL = 2;
		public const int ERROR_TIMEOUT = 4;
		public const int ERROR_MAXROWS = 8;
		public const int ERROR_UNSUPPORTED_DATA_TYPE = 16;
		public const int ERROR_APPLICATION = 32;

		public int ErrorCode { get; set; }
		public string ErrorMessage { get; set; }
		public System.Exception Error { get; set; }
		public XElement RootXElement { get; set; }
		public int UpdatedCount { get; set; }
		public int RowCount { get; set; }
		public bool MaxRowExceeded { get; set; }

		/// <summary>
		/// Column metadata keyed by column id, filled from &lt;metadata&gt; during the lazy parse
		/// and used to type and name each cell.
		/// </summary>
		public Dictionary<int, MetaData> metaData;
		public QueryRequest queryRequest { get; set; }

		/// <summary>
		/// Set once Parse gets past its early checks, so the body runs at most once per result.
		/// </summary>
		protected bool parsed;
		/// <summary>
		/// Index of the current row in data; -1 means before the first row, so getNext must return
		/// true before GetRowMap is called.
		/// </summary>
		protected int currentRow;
		protected Dictionary<String, int> fastAccesIndex;
		protected List<Row> data;
		protected Dictionary<String, Object> OutputParameter;
		public List<AggregateField> AggregateResult;

		/// <summary>
		/// A null element leaves ErrorCode at RESULT_OK with no rows: Parse returns at once, so
		/// getSize gives 0 and getNext gives false.
		/// </summary>
		public QueryResult(QueryRequest queryRequest, XElement RootXElement)
		{
			this.queryRequest = queryRequest;
			this.ErrorCode    = RESULT_OK;
			metaData          = new Dictionary<int, MetaData>();
			fastAccesIndex    = new Dictionary<string, int>();
			OutputParameter   = new Dictionary<string, object>();
			AggregateResult   = new List<AggregateField>();
			data              = new List<Row>();
			parsed            = false;
			currentRow        = -1;
			ParseXML(RootXElement);
		}
		public QueryResult(QueryRequest queryRequest, string xmlResult)
		{
			this.queryRequest = queryRequest;
			this.ErrorCode    = RESULT_OK;
			metaData          = new Dictionary<int, MetaData>();
			fastAccesIndex    = new Dictionary<string, int>();
			OutputParameter   = new Dictionary<string, object>();
			AggregateResult   = new List<AggregateField>();
			data              = new List<Row>();
			parsed            = false;
			currentRow        = -1;
			// A null answer marks the result as a general error; unparsable XML is also marked as a
			// general error, unless the text contains "503".
			if (xmlResult != null)
			{
				try
				{
					XDocument doc = XDocument.Parse(xmlResult);
					// The root must be named QueryResult; otherwise Element returns null and the
					// result behaves as an empty, error-free one.
					ParseXML(doc.Element("QueryResult"));
				}
				catch (Exception e)
				{
					// Only a text containing "503" is rethrown, as a CommunicationException; any
					// other parse failure marks the result as a general error.
					if (xmlResult.Contains("503"))
					{
						throw new CommunicationException("Service temporarily unavailable");
					}
					ErrorCode = ERROR_GENERAL;
					ErrorMessage = e.Message;
					Error = e;
				}
			}
			else
			{
				ErrorCode = ERROR_GENERAL;
			}
		}

		/// <summary>
		/// Reads only the header elements; each call replaces RootXElement and resets UpdatedCount
		/// to 0.
		/// </summary>
		public void ParseXML(XElement RootXElement)
		{
			this.RootXElement = RootXElement;
			//parse <errorCode>
			if (RootXElement != null)
			{
				XElement xErrorCode = RootXElement.Element("errorCode");
				if (xErrorCode != null)
				{
					ErrorCode = Deserializer.Int(xErrorCode.Value);
					XElement xErrorMessage = RootXElement.Element("errorMessage");
					if (xErrorMessage != null)
					{
						ErrorMessage = xErrorMessage.Value;
					}
				}
			}
			//parse <updatedCount>
			UpdatedCount = 0;
			if (RootXElement != null)
			{
				XElement xUpdatedCount = RootXElement.Element("updatedCount");
				if (xUpdatedCount != null)
				{
					UpdatedCount = Deserializer.Int(xUpdatedCount.Value);
					Logger.info(ToString(), string.Concat("<", queryRequest.QueryID, "> - " + "DML Query executed. UpdatedRowCount=" + UpdatedCount));
				}
			}
			//parse <rowCount>
			if (RootXElement != null)
			{
				XElement xRowCount = RootXElement.Element("rowCount");
				if (xRowCount != null)
				{
					RowCount = Deserializer.Int(xRowCount.Value);
					Logger.info(ToString(), string.Concat("<", queryRequest.QueryID, "> - " + "Query executed. RowCount=" + RowCount));
				}
			}
			//parse <maxRowExceeded>
			if (RootXElement != null)
			{
				XElement xMaxRowExceeded = RootXElement.Element("maxRowExceeded");
				if (xMaxRowExceeded != null)
				{
					if (Deserializer.Boolean(xMaxRowExceeded.Value))
					{
						Logger.info(string.Concat($" Query {queryRequest.QueryID} EXCEEDED! Result is trunked ({RowCount}). "));
					}
				}
			}
		}

		public override string ToString()
		{
			return base.ToString() + " - " + queryRequest?.ToString();
		}

		/// <summary>
		/// Fills output parameters, aggregates, metadata and rows in that order; metadata must come
		/// first because each cell is typed and named through its column id. With no root or with
		/// an error code it returns without setting parsed. The flag is set before the work, so an
		/// exception part way, such as a duplicated column or an unsupported type, leaves a partly
		/// filled result that is not parsed again.
		/// </summary>
		private void Parse()
		{
			//----------------------------------------
			//check
			if (RootXElement == null)
				return;
			if (ErrorCode > RESULT_OK)
				return;
			if (parsed)
				return;
			parsed = true;
			currentRow = -1;

			//parse <ouputparams>
			XElement xOutParams = RootXElement.Element("ouputparams");
			if (xOutParams != null)
			{
				foreach (XElement parameter in xOutParams.Descendants("o"))
				{
					XAttribute xName = parameter.Attribute("name");
					if (xName != null)
					{
						XAttribute xType = parameter.Attribute("type");
						// An empty value becomes null without reading the type; any other value
						// needs the type attribute.
						object objValue = string.IsNullOrEmpty(parameter.Value) ? null : ParseValue(xType.Value, parameter.Value);
						OutputParameter.Add(xName.Value.ToUpperInvariant(), objValue);
					}
				}
			}
			//----------------------------------------
			//parse <aggregateresult>
			XElement xAggregateResult = RootXElement.Element("aggregateresult");
			if (xAggregateResult != null)
			{
				foreach (XElement aggregation in xAggregateResult.Descendants("agg"))
				{
					XAttribute xName = aggregation.Attribute("name");
					if (xName != null)
					{
						XAttribute xType = aggregation.Attribute("type");
						AggregateField aggField = new AggregateField(xName.Value, xType.Value);
						aggField.FunctionResult = aggregation.Value;
						AggregateResult.Add(aggField);
					}
				}
			}

			//----------------------------------------
			//parse <metadata>
			XElement meta = RootXElement.Element("metadata");
			if (meta != null)
			{
				foreach (XElement metaEl in meta.Descendants("meta"))
				{
					XAttribute xColId = metaEl.Attribute("colid");
					if (xColId != null)
					{
						XAttribute xType = metaEl.Attribute("type");
						if (xType != null)
						{
							MetaData metaData = new MetaData();
							metaData.ColId = Deserializer.Int(xColId.Value);
							metaData.Type  = xType.Value;
							metaData.Name  = metaEl.Value;
							this.metaData[metaData.ColId] = metaData;
							if (fastAccesIndex.ContainsKey(metaData.Name))
							{
								throw new QueryResultException(this, "Column name duplicated");
							}
							fastAccesIndex[metaData.Name.ToUpperInvariant()] = metaData.ColId;
						}
					}
				}
			}

			//----------------------------------------
			//parse <data>
			XElement xdata = RootXElement.Element("data");
			if (xdata != null)
			{
				foreach (XElement row in xdata.Descendants("row"))
				{
					// Each row starts with every known column set to null, so a column missing
					// from a row's XML reads back as null.
					Row dataRow = new Row(metaData.Values);
					data.Add(dataRow);
					foreach (XElement col in row.Descendants("col"))
					{
						XAttribute xColId = col.Attribute("colid");
						if (xColId != null)
						{
							int colId = Deserializer.Int(xColId.Value);
							// A colid absent from the metadata makes this lookup throw
							// KeyNotFoundException.
							MetaData metaField = metaData[colId];
							object fieldValue = ParseValue(metaField.Type, col.Value);
							dataRow[metaField.Name] = fieldValue;
						}
					}

				}
			}
		}

		/// <summary>
		/// Turns a cell's text into a value by its metadata type name; any name not handled below
		/// throws QueryResultException.
		/// </summary>
		private object ParseValue(string type, String value)
		{
			if ("string".Equals(type))
			{
				return value;
			}
			else if ("blob".Equals(type))
			{
				return value;
			}
			else if ("byteArray".Equals(type))
			{
				return Convert.FromBase64String(value);
			}
			else if ("int".Equals(type))
			{
				// int.MaxValue has 10 digits, so text of 10 or more characters is read as long:
				// "123456789" gives an int, while "1000000000" gives a long.
				if (value.Length >= int.MaxValue.ToString().Length)
				{
					return Deserializer.Long(value);
				}
				return Deserializer.Int(value);
			}
			else if ("decimal".Equals(type))
			{
				// NumberStyles.Any with the invariant culture accepts thousands separators, so
				// "1,234.5" gives 1234.5.
				return decimal.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture);
			}
			else if ("dateTime".Equals(type))
			{
				return Deserializer.DateTime(value);
			}
			else if ("T_INTARRAY".Equals(type))
			{
				return Deserializer.IntArray(value);
			}
			else if ("TMP_FTXARRAY".Equals(type))
			{
				TMP_FTXARRAY ftarray = new TMP_FTXARRAY();
				// Both " AND " and commas separate terms: "Foo AND bar" becomes "Foo,bar", and
				// TMP_FTXARRAY.Add then stores "Foo*" and "*bar*".
				value = value.Replace(" AND ", ",");
				string[] lueArray = value.Split(',');
				foreach (string cp in lueArray)
				{
					ftarray.Add(cp);
				}
				return ftarray;
			}
			else
			{
				throw new QueryResultException(this, "Unsupported type:" + type);
			}
		}

		/// <summary>
		/// With two rows, calls move currentRow from -1 to 0 and then 1; the third call returns
		/// false and leaves it at 1.
		/// </summary>
		public bool getNext()
		{
			if (!parsed)
			{
				Parse();
			}

			if (ErrorCode > RESULT_OK)
			{
				return false;
			}

			if (currentRow >= data.Count - 1)
			{
				return false;
			}
			currentRow++;
			return true;
		}

		/// <summary>
		/// Returns -1 on error so callers can tell it apart from an empty result of 0 rows.
		/// </summary>
		public int getSize()
		{
			if (!parsed)
			{
				Parse();
			}
			if (ErrorCode > RESULT_OK)
			{
				return -1;
			}
			return data.Count;
		}

		/// <summary>
		/// Rewinds to before the first row without parsing again, so the rows can be walked once
		/// more.
		/// </summary>
		public void reset()
		{
			if (!parsed)
			{
				Parse();
			}
			currentRow = -1;
		}

		/// <summary>
		/// Helps to diagnose the result of a query.
		/// </summary>
		/// <returns>Debug trace: <QueryName> - ErrorCode: <ErrorCode> - Errormessage: <ErrorMessage></returns>
		public string Trace()
		{
			return "QueryName :" + queryRequest.QueryID + " - ErrorCode: " + ErrorCode + " - ErrorMessage: " + ErrorMessage;
		}

		public bool IsResultOk()
		{
			return ErrorCode == RESULT_OK;
		}

		/// <summary>
		/// Returns the row's own dictionary, not a copy; with currentRow at -1, before getNext or
		/// after reset, the index is out of range and List throws.
		/// </summary>
		public Dictionary<string, Object> GetRowMap()
		{
			return data[currentRow].Data;
		}
	}
}
