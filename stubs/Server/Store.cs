// Stand-in for the company's server (not part of the sources): its data store. A SQLite database
// in memory, built at start from the seed part of each Areas/*.sql; the blocks after a line
// "-- query <QueryID>" are the selects that answer the named queries of that area.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Server
{
	public sealed class Store : IDisposable
	{
		/// <summary>The areas in the order their seeds build on each other; other files come after them.</summary>
		private static readonly string[] Areas = { "login.sql", "tasks.sql", "logistics.sql", "time.sql", "user.sql", "workflow.sql", "customer.sql" };

		private static readonly Regex QueryLine = new Regex(@"^--\s*query\s+(\S+)\s*$", RegexOptions.Multiline);
		private readonly SqliteConnection db;

		/// <summary>The select of each QueryID, with @parameters named as the client sends them.</summary>
		public readonly Dictionary<string, string> Queries = new Dictionary<string, string>();

		public Store()
		{
			EvviRel.IOS.Database.SqlCipherProvider.Init();
			db = new SqliteConnection("Data Source=:memory:");
			db.Open();
			var assembly = typeof(Store).Assembly;
			foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".sql")).OrderBy(n => Array.IndexOf(Areas, n) & int.MaxValue).ThenBy(n => n))
			{
				string text;
				using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
					text = reader.ReadToEnd();
				var blocks = QueryLine.Split(text);
				Execute(blocks[0]);
				for (int i = 1; i + 1 < blocks.Length; i += 2)
				{
					if (Queries.ContainsKey(blocks[i]))
						throw new InvalidOperationException("Query " + blocks[i] + " is defined twice (" + name + ")");
					Queries[blocks[i]] = blocks[i + 1].Trim().TrimEnd(';');
				}
			}
		}

		/// <summary>Waits for a statement that a request is running on another thread, which shares the connection.</summary>
		public void Dispose()
		{
			lock (db)
				db.Dispose();
		}

		/// <summary>Runs a statement with the named values of <paramref name="values"/> (an anonymous object or a dictionary).</summary>
		public int Execute(string sql, object values = null)
		{
			lock (db)
				using (var command = Command(sql, values))
					return command.ExecuteNonQuery();
		}

		public object Scalar(string sql, object values = null)
		{
			lock (db)
				using (var command = Command(sql, values))
				{
					var value = command.ExecuteScalar();
					return value is DBNull ? null : value;
				}
		}

		public Table Select(string sql, object values = null)
		{
			lock (db)
				using (var command = Command(sql, values))
				using (var reader = command.ExecuteReader())
				{
					var table = new Table(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray());
					var declared = new string[reader.FieldCount];
					while (reader.Read())
					{
						if (table.Rows.Count == 0)
							for (int i = 0; i < declared.Length; i++)
								declared[i] = reader.GetDataTypeName(i).ToUpperInvariant();
						var row = new object[reader.FieldCount];
						for (int i = 0; i < row.Length; i++)
							row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
						table.Rows.Add(row);
					}
					for (int i = 0; i < declared.Length; i++)
						table.Types[i] = Table.TypeOf(declared[i], table.Rows.Select(r => r[i]).Where(v => v != null));
					return table;
				}
		}

		/// <summary>Rows of a select as dictionaries, for the commands that read the store.</summary>
		public List<Dictionary<string, object>> Rows(string sql, object values = null)
		{
			return Select(sql, values).Maps();
		}

		private SqliteCommand Command(string sql, object values)
		{
			var command = db.CreateCommand();
			command.CommandText = sql;
			foreach (var pair in Values(values))
				command.Parameters.AddWithValue("@" + pair.Key, ToStore(pair.Value));
			return command;
		}

		private static IEnumerable<KeyValuePair<string, object>> Values(object values)
		{
			if (values == null)
				return Enumerable.Empty<KeyValuePair<string, object>>();
			if (values is IDictionary<string, object> map)
				return map;
			return values.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(values)));
		}

		/// <summary>Dates are kept as text "yyyy-MM-dd HH:mm:ss" in UTC, booleans as 0 and 1.</summary>
		public static object ToStore(object value)
		{
			switch (value)
			{
				case null: return DBNull.Value;
				case DateTime date: return date.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				case bool flag: return flag ? 1 : 0;
				case decimal number: return (double)number;
				case Enum code: return Convert.ToInt64(code);
				default: return value;
			}
		}

		/// <summary>The CRC-32 of a text (UTF-8): the hash that the stand-in's answers give their rows.</summary>
		public static long Crc(string text)
		{
			var hasher = new EvviRel.AppBase.Utilities.Crc32Hasher();
			hasher.Update(System.Text.Encoding.UTF8.GetBytes(text));
			return (long)hasher.Value;
		}

		public static DateTime? Date(object stored)
		{
			if (stored == null)
				return null;
			return DateTime.SpecifyKind(DateTime.Parse(Convert.ToString(stored, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture), DateTimeKind.Utc).ToLocalTime();
		}
	}

	/// <summary>Rows of a select, with the query result's column types (int, decimal, dateTime, string, byteArray).</summary>
	public sealed class Table
	{
		private static readonly Regex DateText = new Regex(@"^\d{4}-\d{2}-\d{2}[ T]\d{2}:\d{2}(:\d{2})?(\.\d+)?Z?$");

		public readonly string[] Names;
		public readonly string[] Types;
		public readonly List<object[]> Rows = new List<object[]>();

		public Table(string[] names)
		{
			Names = names;
			Types = new string[names.Length];
		}

		public int Column(string name)
		{
			return Array.FindIndex(Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
		}

		public List<Dictionary<string, object>> Maps()
		{
			return Rows.Select(r => Names.Select((n, i) => new { n, v = r[i] }).GroupBy(p => p.n, StringComparer.OrdinalIgnoreCase)
				.ToDictionary(g => g.Key, g => g.First().v, StringComparer.OrdinalIgnoreCase)).ToList();
		}

		/// <summary>
		/// The declared type where the column is a table's column (DATETIME, DECIMAL ...), else the
		/// values: whole numbers int, other numbers decimal, text of a date dateTime.
		/// </summary>
		public static string TypeOf(string declared, IEnumerable<object> values)
		{
			declared = declared ?? "";
			if (declared.Contains("DATE") || declared.Contains("TIME"))
				return "dateTime";
			if (declared.Contains("DEC") || declared.Contains("NUM") || declared.Contains("DOUB") || declared.Contains("FLOA") || declared == "REAL" && values.Any(v => !(v is long)))
				return "decimal";
			var list = values.ToList();
			if (list.Count == 0)
				return declared.Contains("INT") || declared.Contains("BOOL") ? "int" : "string";
			if (list.All(v => v is long))
				return "int";
			if (list.All(v => v is long || v is double))
				return "decimal";
			if (list.All(v => v is byte[]))
				return "byteArray";
			if (list.All(v => v is string s && DateText.IsMatch(s)))
				return "dateTime";
			return "string";
		}

		/// <summary>A value as the query result's text of its column type.</summary>
		public static string Text(string type, object value)
		{
			switch (type)
			{
				case "dateTime":
					return Store.Date(value).Value.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'", CultureInfo.InvariantCulture);
				case "byteArray":
					return Convert.ToBase64String((byte[])value);
				default:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}
	}
}
