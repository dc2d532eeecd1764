/*
 * Entities keep their values in one case-insensitive name-to-value map rather than in fields. The
 * static parse helpers walk a QueryResult's cursor and build one entity per row by copying the row
 * map. SetField raises a property change only for a new or differing value. The attached converter
 * writes an entity as a JSON object of its map entries; reading JSON is not supported.
 */
using System;
using System.Collections.Generic;
using MOT.Query;
using EvviRel.AppBase.Model;
using System.Collections;
using EvviRel.AppBase.Serialization;
using Newtonsoft.Json;
using System.Linq;
using System.Reflection;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Db;
using ch.evvirel.mlogistics.core;
using EvviRel.AppBase.Log;

namespace MOT.Sql
{

	public class BaseClassJSonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return true;
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// BaseClass values are written from FieldMap; any other object is written from its public
		/// properties, read by reflection.
		/// </summary>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value == null)
			{
				serializer.Serialize(writer, null);
			}
			else
			{
				BaseClass baseClass = value as BaseClass;
				if (baseClass != null)
				{
					writer.WriteStartObject();
					foreach (var e in baseClass.FieldMap.ToArray())
					{
						writer.WritePropertyName(e.Key);
						serializer.Serialize(writer, e.Value);
					}
					writer.WriteEndObject();
				}
				else
				{
					PropertyInfo[] properties = value.GetType().GetProperties();
					writer.WriteStartObject();
					foreach (var e in properties)
					{
						writer.WritePropertyName(e.Name);
						serializer.Serialize(writer, e.GetValue(value, null));
					}
					writer.WriteEndObject();
				}
			}
		}
	}


	[JsonConverter(typeof(BaseClassJSonConverter))]
	public abstract class BaseClass : BindableBase, IFieldMap
	{
		/// <summary>
		/// OrdinalIgnoreCase makes "NAME" and "name" the same key for GetField, SetField and the
		/// setter.
		/// </summary>
		private Dictionary<String, Object> _FieldMap = new Dictionary<String, object>(StringComparer.OrdinalIgnoreCase);
		public const int NumRecordFetch = 300;

		public virtual string UniqueId()
		{
			return null;
		}

		[Transient(DBTransient = true, CommTransient = false)]
		public Dictionary<String, Object> FieldMap
		{
			get { return _FieldMap; }
			set { SetFieldMap(value); }
		}

		/// <summary>
		/// Copies the given map into a new case-insensitive dictionary, so the entity no longer
		/// shares the caller's instance, such as the row map from GetRowMap. The copy throws when
		/// two keys differ only in case; the catch then collects each colliding key, logs them and
		/// throws ArgumentException: {"Id":1,"ID":2} reports Key: ID.
		/// </summary>
		public void SetFieldMap(Dictionary<string, object> value)
		{
			try
			{
				value  = new Dictionary<string, object>(value, StringComparer.OrdinalIgnoreCase);
			}
			catch (Exception ex)
			{
				string str = $"Error:\n\r{ex.Message}\n\rQuery: {this.GetType()}";
				var dict = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				foreach (KeyValuePair<string, object> keyValuePair in value.OrEmptyIfNull())
				{
					object val;
					if (!dict.TryGetValue(keyValuePair.Key, out val))
					{
						dict.Add(keyValuePair.Key, keyValuePair.Value);
					}
					else
					{
						str += $"\n\rKey: {keyValuePair.Key}";
					}
				}
				Logger.error(str);
				throw new ArgumentException(str);
			}
			_FieldMap = value;
		}

		public Object GetField(String fieldName)
		{
			Object value = null;
			if (FieldMap.TryGetValue(fieldName, out value) == false)
			{
				return null;
			}
			return value;
		}

		public void SetField(String fieldName, Object value)
		{
			// Decided before the write: a new key or a value unequal by Object.Equals raises the
			// event, so setting "Name" to "x" twice raises it once.
			var InvokePropertyChanged = !FieldMap.ContainsKey(fieldName) || !Object.Equals(FieldMap[fieldName], value);
			FieldMap[fieldName] = value;
			if (InvokePropertyChanged)
				OnPropertyChanged(fieldName);

		}

		protected virtual void Initialize(Dictionary<String, Object> fieldMap)
		{
			FieldMap = fieldMap;
		}

		/// <summary>
		/// Reads the current row, so getNext must have returned true first.
		/// </summary>
		public static T ParseResult<T>(QueryResult queryResult) where T : BaseClass, new()
		{
			T bc = new T();
			bc.Initialize(queryResult.GetRowMap());
			return bc;
		}

		public static T ParseSingleResult<T>(QueryResult queryResult) where T : BaseClass, new()
		{
			// On an error getSize is -1 and getNext is false, so an error and an empty result both
			// return null.
			if (queryResult.getSize() > 1)
				throw new Exception("Not single result");
			if (queryResult.getNext())
				return ParseResult<T>(queryResult);
			return null;
		}

		/// <summary>
		/// Starts from the cursor's current position, so rows already passed are skipped, and it
		/// rewinds with reset at the end. A result with an error gives an empty list.
		/// </summary>
		public static QueryList<T> ParseResultList<T>(QueryResult queryResult) where T : BaseClass, new()
		{
			if (queryResult == null)
			{
				return null;
			}
			QueryList<T> result = new QueryList<T>();
			result.DBRowCount = queryResult.RowCount;
			while (queryResult.getNext())
			{
				result.Add(ParseResult<T>(queryResult));
			}
			queryResult.reset();
			return result;
		}

		public static T GetInstance<T>() where T : BaseClass, new()
		{
			T instance = new T();
			//create dictionary
			Dictionary<String, Object> dictionary = new Dictionary<string, object>();
			//fill fields with nulls
			foreach (var pi in instance.GetType().GetProperties())
			{
				if (pi.CanWrite && !"FieldMap".Equals(pi.Name))
				{
					Object val = null;
					Type t = pi.PropertyType;
					// The numeric types listed here get zero and bool gets false; every other
					// type, including decimal, DateTime and nullable types, gets null.
					if (t == typeof(int) || t == typeof(UInt32) || t == typeof(long) || t == typeof(float) || t == typeof(double) || t == typeof(Int64))
					{
						val = Activator.CreateInstance(t);
					}
					else if (t == typeof(Boolean))
					{
						val = false;
					}
					dictionary[pi.Name] = val;
				}
			}
			//initialize it
			instance.Initialize(dictionary);
			return instance;
		}

		public virtual BaseClass Clone()
		{
			// Needs a public parameterless constructor, else returns null; the clone shares each
			// value object, and writing straight into the map fires no property-change events.
			ConstructorInfo contructor = GetType().GetConstructor(new Type[] { });
			if (contructor != null)
			{
				BaseClass newObject = (BaseClass)contructor.Invoke(new object[] { });
				foreach (KeyValuePair<String, Object> val in FieldMap)
				{
					newObject.FieldMap[val.Key] = val.Value;
				}
				return newObject;
			}
			return null;

		}

		public bool CompareValues(BaseClass other, bool ignoreEmptyString = true)
		{
			var myType = GetType();
			var otherType = other.GetType();
			// Counts are compared first; then each key of this map is looked up in the other with
			// the indexer, which throws if the key is missing.
			if (FieldMap.Count != other.FieldMap.Count)
			{
				return false;
			}
			foreach (KeyValuePair<string, object> keyValuePair in FieldMap)
			{
				object obj = keyValuePair.Value;
				object f2 = other.FieldMap[keyValuePair.Key];
				if (ignoreEmptyString && obj is string && string.IsNullOrEmpty((string)obj))
					obj = null;
				if (ignoreEmptyString && f2 is string && string.IsNullOrEmpty((string)f2))
					f2 = null;

				if (EqualsNullSave(obj, f2) == false)
				{
					return false;
				}
			}
			return true;
		}

		public static bool EqualsNullSave(object o1, object o2)
		{
			// Boxed values are distinct references, so two boxed 5s fail this test and reach
			// Equals at the end.
			if (o1 == o2)
			{
				return true;
			}
			if (o1 == null && o2 == null)
			{
				return true;
			}
			if (o1 == null || o2 == null)
			{
				return false;
			}
			if (o1 is DateTime && o2 is DateTime)
			{
				return DateTimeAreEquals((DateTime)o1, (DateTime)o2);
			}
			if (o1 is IList<string> && o2 is IList<string>)
			{
				var l1 = (IList<string>)o1;
				var l2 = (IList<string>)o2;
				if (l1.Count != l2.Count)
				{
					return false;
				}
				for (int i = 0; i < l1.Count; i++)
				{
					if (!l1[i].Equals(l2[i]))
					{
						return false;
					}
				}
				return true;
			}
			return o1.Equals(o2);
		}

		/// <summary>
		/// DateTime.Equals compares ticks and ignores Kind, so converting first makes a Utc value
		/// and the Local value for the same instant equal.
		/// </summary>
		public static bool DateTimeAreEquals(DateTime dt1, DateTime dt2)
		{
			dt1 = dt1.ToUniversalTime();
			dt2 = dt2.ToUniversalTime();
			return (dt1.Equals(dt2));
		}
	}

	public abstract class BaseClassDML
    {
        protected abstract string getQueryName();
    }
}
