// Stand-in for the company's server (not part of the sources): the query service (pub/querySQL).
// Each named query is answered by the store's select of that QueryID (Areas/*.sql), with the
// client's typed parameters, additional clauses, order and record window applied; a multiple query
// answers its master and sub-queries and the crc of each master row.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using EvviRel.AppBase.Utilities;

namespace Server
{
	public static class Queries
	{
		private const int ErrorGeneral = 2;

		/// <summary>The answer to a QueryRequest or MultipleQueryRequest document; null when its session is not valid (401).</summary>
		public static string Answer(Store store, string xml)
		{
			var root = XDocument.Parse(xml).Root;
			var session = Session(store, root);
			if (session == null)
				return null;
			if (root.Name.LocalName == "MultipleQueryRequest")
				return new XDocument(Multiple(store, session, root)).ToString();
			try
			{
				return new XDocument(Result(Run(store, session, root))).ToString();
			}
			catch (Failure f)
			{
				return new XDocument(Error(f.Message)).ToString();
			}
		}

		/// <summary>User and profile of the request's session token; a request without user or token runs for nobody.</summary>
		private static Dictionary<string, object> Session(Store store, XElement request)
		{
			var token = (string)request.Element("token");
			if (token == null && request.Element("username") == null)
				return new Dictionary<string, object> { ["username"] = null, ["profile"] = null };
			return Sessions.Find(store, token);
		}

		private static Table Run(Store store, Dictionary<string, object> session, XElement request)
		{
			var id = (string)request.Element("query");
			if (id == null || !store.Queries.TryGetValue(id, out var sql))
				throw new Failure("Unknown query " + id);
			var values = new Dictionary<string, object>(session);
			foreach (var param in request.Elements("parameters").Elements("param"))
				values[(string)param.Attribute("name")] = Value((string)param.Attribute("type"), param.Value);
			var clauses = request.Elements("additionalClause").Elements("item").Select(i => i.Value.Trim()).Where(c => c.Length > 0)
				.Select(c => c.StartsWith("where ", StringComparison.OrdinalIgnoreCase) ? "and " + c.Substring(6)
					: c.StartsWith("and ", StringComparison.OrdinalIgnoreCase) || c.StartsWith("or ", StringComparison.OrdinalIgnoreCase) ? c : "and " + c);
			var text = "select * from (" + sql + "\n) where 1=1 " + string.Join(" ", clauses);
			var order = string.Join(" ", request.Elements("additionalOrder").Elements("item").Select(i => i.Value)).Trim();
			if (order.StartsWith("order by ", StringComparison.OrdinalIgnoreCase))
				order = order.Substring(9);
			if (order.Length > 0)
				text += " order by " + order;
			var first = ((int?)request.Element("minRecord") ?? 1) - 1;
			var last = (int?)request.Element("maxRecord");
			text += " limit " + (last == null ? -1 : Math.Max(0, last.Value - first)) + " offset " + Math.Max(0, first);
			try
			{
				return store.Select(text, values);
			}
			catch (Exception e)
			{
				throw new Failure("Query " + id + ": " + e.Message);
			}
		}

		/// <summary>A typed parameter as the store keeps it: numbers, dates as UTC text, arrays as their comma list.</summary>
		private static object Value(string type, string text)
		{
			if (text.Length == 0 && type != "string")
				return null;
			switch (type)
			{
				case "int": return long.Parse(text, CultureInfo.InvariantCulture);
				case "decimal": return double.Parse(text, CultureInfo.InvariantCulture);
				case "dateTime": return Store.ToStore(DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal));
				case "byteArray": return Convert.FromBase64String(text);
				default: return text;
			}
		}

		private static XElement Result(Table table, string name = null)
		{
			var result = new XElement("QueryResult");
			if (name != null)
				result.Add(new XElement("QueryName", name));
			result.Add(new XElement("errorCode", 0), new XElement("rowCount", table.Rows.Count));
			result.Add(new XElement("metadata", table.Names.Select((n, i) => new XElement("meta", new XAttribute("colid", i), new XAttribute("type", table.Types[i]), n))));
			result.Add(new XElement("data", table.Rows.Select(r => new XElement("row",
				r.Select((v, i) => v == null ? null : new XElement("col", new XAttribute("colid", i), Table.Text(table.Types[i], v)))))));
			return result;
		}

		private static XElement Error(string message, string name = null)
		{
			return new XElement("QueryResult", name == null ? null : new XElement("QueryName", name),
				new XElement("errorCode", ErrorGeneral), new XElement("errorMessage", message));
		}

		/// <summary>
		/// The master rows are keyed by master_id (else Id); the crc of a key covers its master row and
		/// the sub-query rows of that master_id. Masters whose crc the client holds unchanged are left
		/// out with their sub-rows; a key the client holds that is gone is answered without a value.
		/// A key that the master query's "&lt;QueryID&gt;.held" select names is not gone (a task that the
		/// technician holds in a list that this query was not asked for).
		/// </summary>
		private static XElement Multiple(Store store, Dictionary<string, object> session, XElement root)
		{
			var answer = new XElement("MultipleQueryResult");
			Table master;
			try
			{
				master = Run(store, session, root.Element("MasterQueryRequest"));
			}
			catch (Failure f)
			{
				answer.Add(new XElement("errorCode", ErrorGeneral), new XElement("errorMessage", f.Message));
				return answer;
			}
			var subs = new List<Tuple<string, Table>>();
			var failed = new List<XElement>();
			foreach (var sub in root.Elements("SubRequests").Elements("QueryRequest"))
				try
				{
					subs.Add(Tuple.Create((string)sub.Element("query"), Run(store, session, sub)));
				}
				catch (Failure f)
				{
					failed.Add(Error(f.Message, (string)sub.Element("query")));
				}
			var known = root.Elements("crcs").Elements("crc").ToDictionary(c => (long)c.Attribute("id"), c => (long)c.Attribute("value"));
			var held = new HashSet<long>(store.Queries.TryGetValue((string)root.Element("MasterQueryRequest").Element("query") + ".held", out var heldSql)
				? store.Select(heldSql, session).Rows.Select(r => Convert.ToInt64(r[0])) : Enumerable.Empty<long>());
			int key = master.Column("master_id") >= 0 ? master.Column("master_id") : master.Column("Id");
			var crcs = new Dictionary<long, long>();
			foreach (var row in master.Rows.Where(r => key >= 0 && r[key] != null))
			{
				var id = Convert.ToInt64(row[key]);
				var text = new StringBuilder(string.Join("|", row));
				foreach (var sub in subs)
				{
					var column = sub.Item2.Column("master_id");
					if (column >= 0)
						foreach (var subRow in sub.Item2.Rows.Where(r => r[column] != null && Convert.ToInt64(r[column]) == id))
							text.Append('\n').Append(string.Join("|", subRow));
				}
				crcs[id] = Store.Crc(text.ToString());
			}
			var changed = new HashSet<long>(crcs.Where(c => !known.TryGetValue(c.Key, out var crc) || crc != c.Value).Select(c => c.Key));
			answer.Add(new XElement("crcs",
				crcs.Select(c => new XElement("crc", new XAttribute("id", c.Key), new XAttribute("value", c.Value))),
				known.Keys.Where(k => !crcs.ContainsKey(k) && !held.Contains(k)).Select(k => new XElement("crc", new XAttribute("id", k)))));
			if (key >= 0)
				master.Rows.RemoveAll(r => r[key] != null && !changed.Contains(Convert.ToInt64(r[key])));
			answer.Add(new XElement("MasterQueryResult", Result(master)), failed);
			foreach (var sub in subs)
			{
				var column = sub.Item2.Column("master_id");
				if (column >= 0 && key >= 0)
					sub.Item2.Rows.RemoveAll(r => r[column] != null && !changed.Contains(Convert.ToInt64(r[column])));
				answer.Add(Result(sub.Item2, sub.Item1));
			}
			return answer;
		}
	}
}
