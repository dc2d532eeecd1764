/*
 * Maps entity classes to database tables by reflection, and moves values between rows and objects
 * in both directions. Reads go through ExecuteQuery or InstantiateFromCursor into BindFromCursor,
 * which uses ReadCol and then ConvertToProperType to set each property. Writes pair a Create*Sql
 * builder with its Bind* method, and both must walk the same column mappings in the same order so
 * that each "@n" placeholder gets the right value. All of them take column and property metadata
 * from EntityTableMetadataCache, whose ColumnMapping lists Col2PropMapping fills. DateTime values
 * are stored as Java epoch milliseconds, and blob-serialized columns are wrapped in
 * SerializableWrapper.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Serialization;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Text;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	///  Clasa ce contine metode utilitare utilizate in lucrul cu baza de date
	/// </summary>
	public static class DBUtils
	{
		
		/// <summary>
		/// Metoda care returneaza numele tabelei pentru entitatea specificata
		/// </summary>
		public static string EntityTableName(Type t)
		{
			if(t == null) throw new ArgumentNullException(nameof(t));
			
			// Walks up the inheritance chain, so the nearest class that declares
			// TableNameAttribute itself wins; null means no class in the chain has one.
			do
			{
				var result = t.GetCustomAttributes(typeof(TableNameAttribute),false).FirstOrDefault();
				if(result != null) return (result as TableNameAttribute).TableName;
				t = t.GetBaseType();
			}
			while(t != null);
			return null;
		}
		
		public static bool EntityAutoIncId(Type t)
		{
            if (t == null) throw new ArgumentNullException(nameof(t));

            // Inherited attributes are included here, unlike the table name lookup, and the first
            // AutoIncrementalIdAttribute found decides the result.
            object[] attributes = t.GetCustomAttributes(true);

            for (int i = 0; i < attributes.Length; i++)
            {
                var item = attributes[i];
                if (item is AutoIncrementalIdAttribute)
                {
                    return (item as AutoIncrementalIdAttribute).Autoinc;
                }
            }

            // A type with no such attribute on itself or any base is treated as an error, not as
            // false.
            throw new DatabaseException($"Missing AutoIncrementalId attribute on {t.FullName}");
        }
		
		/// <summary>
		/// Metoda autiliara pentru executa o sql, transformand fiecare linie intr-o noua instanta a tipului specificat
		/// </summary>
		public static List<Object> ExecuteQuery(Type t, string sql, IDatabase db)
		{
			if(db == null) throw new ArgumentNullException(nameof(db));
			

			var rez = new List<Object>();
			
			IMCursor c = null;
			try
			{
				c = db.ExecuteQuery(sql);
				// A null cursor yields an empty list rather than an error.
				if (c == null) return rez;
				
				// Each row becomes a new instance of t; the finally block closes the cursor even
				// if mapping a row throws.
				while(c.Next())
				{
					var row = InstantiateFromCursor(t, c);
					rez.Add(row);
				}
			}
			finally
			{
				if (c != null)
					c.Close();
			}
			return rez;
		}
		
				
		/// <summary>
		/// Maps only the cursor's current row and does not advance it, so the caller calls Next
		/// first.
		/// </summary>
		public static T InstantiateFromCursor<T>(IMCursor c) where T:new()
		{
			if(c == null) throw new  ArgumentNullException(nameof(c));
			var et = EntityTableMetadataCache.Get(typeof(T));
            // Creates the metadata's EntityType, not T directly, and casts the result to T.
            T obj = (T)Activator.CreateInstance(et.EntityType);
            BindFromCursor(c, obj, et);
            return obj;
		}
		
		/// <summary>
		/// Metoda ajutatoare pentru conversia valorei putand fi long, string or DateTime la DateTime (Miliseconds)
		/// </summary>
		private static DateTime ConvertToTimestamp(object a)
		{
			// long and numeric string inputs are read as Java epoch milliseconds; a non-numeric
			// string makes long.Parse throw, and any other type gives DateTime.MinValue.
			if(a is long)
				return DateTimeUtils.FromJavaMillis((long)a);
			if(a is string)
				return DateTimeUtils.FromJavaMillis(long.Parse((string)a));
			if(a is DateTime)
				return (DateTime)a;
			return DateTime.MinValue;
		}
		
		/// <summary>
		/// Metoda ce converteste proprietatea CLR la un  tip specific
		/// </summary>
		public static object ConvertToProperType (object srcValue, Type type)
		{
			if (type == null)
				throw new ArgumentNullException (nameof (type));

			object convertedValue;

			// The branches are tried in order, so exact type matches and Nullable<T> matches (for
			// example, int 5 into int?) pass through before any conversion.
			if (srcValue == null) {
				convertedValue = null;
			} else if (srcValue.GetType ().Equals (type)) {
				convertedValue = srcValue;
			} else if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof (Nullable<>) && srcValue.GetType ().Equals (type.GetGenericArguments () [0])) {
				convertedValue = srcValue;
			} else if (type.Equals (typeof (DateTime))) {
				convertedValue = ConvertToTimestamp (srcValue);
			} else if (type.IsEnum) {
				try {
					// The value goes through Convert.ToInt32 before Enum.ToObject; an
					// ArgumentException is logged and gives null, not an exception.
					convertedValue = Enum.ToObject (type, Convert.ToInt32 (srcValue));
				} catch (ArgumentException e) {
					Logger.warn (e.ToString ());
					convertedValue = null;
				}
			} else if (type == typeof (uint)) {
				try {
					// uint targets are converted to int first and then cast to uint.
					convertedValue = (uint)(int)Convert.ChangeType (srcValue, typeof (int));
				} catch (Exception e) {
					Logger.error ("Exception on ConvertToProperType in DBUtils: SourceType: " + srcValue.GetType ().Name + " DestinationType: " + type.Name);
					Logger.error (e);
					throw;
				}
			} else if (type.IsPrimitive) {
				try {
					// Primitive conversion failures are logged with the source and target type
					// names and then rethrown.
					convertedValue = Convert.ChangeType (srcValue, type);
				} catch (Exception e) {
					Logger.error ("Exception on ConvertToProperType in DBUtils: SourceType: " + srcValue.GetType ().Name + " DestinationType: " + type.Name);
					Logger.error (e);
					throw;
				}
			} else if (type.IsArray) {
				// The array branch expects the source to be a List<object>; each element is
				// converted recursively to the array's element type.
				List<object> srcArray = (List<object>)srcValue;
				int arrSize = srcArray.Count;

				Array dstArray = Array.CreateInstance (type.GetElementType (), arrSize);
				object temp;
				for (int i = 0; i != arrSize; ++i) {
					temp = ConvertToProperType (srcArray [i], type.GetElementType ());
					dstArray.SetValue (temp, i);
				}

				convertedValue = dstArray;
			} else if (type.Name == typeof(ObservableRangeCollection<>).Name) {
				Type elementType = typeof (object);

				foreach (var interf in type.GetInterfaces()) {
					if (interf.IsGenericType == false) {
						continue;
					}

					if (interf.GetGenericTypeDefinition() == typeof(IList<>)) {
						elementType = type.GetGenericArguments ()[0];
						break;
					}
				}

				IList result = (IList)Activator.CreateInstance (Type.GetType (type.FullName));

				foreach (var item in (IList)srcValue) {
					result.Add (ConvertToProperType(item, elementType));
				}

				convertedValue = result;
			} else if (typeof (IList).IsAssignableFrom (type)) {
				Type elementType = typeof (object);

				foreach (var interf in type.GetInterfaces()) {
					if (interf.IsGenericType == false) {
						continue;
					}

					if (interf.GetGenericTypeDefinition() == typeof(IList<>)) {
						elementType = type.GetGenericArguments ()[0];
						break;
					}
				}

				// Other IList targets always receive a List<> of the element type, not an instance
				// of the requested type itself.
				IList result = (IList)Activator.CreateInstance (typeof (List<>).MakeGenericType (new[]{elementType}));

				foreach (var item in (IList)srcValue) {
					result.Add (ConvertToProperType(item, elementType));
				}

				convertedValue = result;
			} else if (typeof (IDictionary).IsAssignableFrom (type)) {
				// Needs a default constructor, and the source must be a Dictionary<string,
				// object>. With element type object, a value such as 7 reaches the final else and
				// is added unchanged.
				var dict = type.GetDefaultConstructor ().Invoke (null);

				Type elementType = type.HasElementType ? type.GetElementType () : typeof (object);

				foreach (var item in (Dictionary<String, object>)srcValue) {
					((IDictionary)dict).Add(item.Key, ConvertToProperType(item.Value, elementType));
				}

				convertedValue = dict;
			} else {
				// Unmatched generic types become null; any other unmatched type passes the source
				// value through as is.
				if (type.IsGenericType)
					convertedValue = null;
				else
					convertedValue = srcValue;
			}

			return convertedValue;
		}
		
		/// <summary>
		/// useExtendedColumnName null accepts either the plain or the extended column name; true or
		/// false requires that exact form. Mappings whose column is absent from the cursor are
		/// skipped, so those properties keep their constructor values.
		/// </summary>
		private static void BindFromCursor<T>(IMCursor c, T obj, EntityTableMetadata et, bool? useExtendedColumnName = null) where T:new()
		{
			foreach(var cm in et.ColumnMapping){
				if(useExtendedColumnName.HasValue) {
					if (useExtendedColumnName == false && c.GetColumnIndex(cm.ColumnName) < 0)
						continue;
					else if (useExtendedColumnName == true && c.GetColumnIndex(cm.ExtendedColumnName) < 0)
						continue;
				}
				else if (c.GetColumnIndex(cm.ColumnName) < 0 && c.GetColumnIndex(cm.ExtendedColumnName) < 0)
					continue;
				// Reads the raw column value and then fits it to the property type, so ReadCol's
				// int for a byte property becomes a byte.
				object obValue = ReadCol(c, cm, useExtendedColumnName);
				obValue = ConvertToProperType(obValue, cm.ClassProp.PropertyType);
				cm.ClassProp.SetValue(obj, obValue, null);
				
				var fkInfo = cm.FkInfo;
				if(fkInfo == null) continue;
				if(fkInfo.StorageProp == null) continue;
				
				// For a foreign key with a storage property, a fresh related entity is created,
				// assigned, and filled from the same row using extended column names only.
				Type t2 = fkInfo.StorageProp.PropertyType;
				var et2 = EntityTableMetadataCache.Get(t2);
				
				object obj2 = Activator.CreateInstance(t2);
				fkInfo.StorageProp.SetValue(obj, obj2, null);
				
				BindFromCursor(c, obj2, et2, true);
			}
			// Transient mappings are read the same way but never follow foreign keys.
			if(et.TransientColumnMapping != null) {
				foreach(var cm in et.TransientColumnMapping){
					if(useExtendedColumnName.HasValue) {
						if (useExtendedColumnName == false && c.GetColumnIndex(cm.ColumnName) < 0)
							continue;
						else if (useExtendedColumnName == true && c.GetColumnIndex(cm.ExtendedColumnName) < 0)
							continue;
					}
					else if (c.GetColumnIndex(cm.ColumnName) < 0 && c.GetColumnIndex(cm.ExtendedColumnName) < 0)
						continue;
					object obValue = ReadCol(c, cm, useExtendedColumnName);
					obValue = ConvertToProperType(obValue, cm.ClassProp.PropertyType);
					cm.ClassProp.SetValue(obj, obValue, null);
				}
			}
		}

		public static object InstantiateFromCursor(Type t, IMCursor c)
		{
			if(c == null) throw new  ArgumentNullException(nameof(c));
			var et = EntityTableMetadataCache.Get(t);
            // Unlike the generic overload, this creates t itself rather than the metadata's
            // EntityType.
            var obj = Activator.CreateInstance(t);
            BindFromCursor(c, obj, et);
            return obj;
		}

        /// <summary>
        /// Metoda ce citeste valoarea unei coloane si returneaza un obiect CLR d etipul colonei
        /// </summary>
        public static object ReadCol(IMCursor c, ColumnMapping cm, bool? useExtendedColumnName)
		{
			if(c == null) throw new  ArgumentNullException(nameof(c));
			if(cm == null) throw new  ArgumentNullException(nameof(cm));
			var t = cm.ClassProp.PropertyType;

            int ord = -1;

            // With no mode given, the plain column name is tried before the extended one.
            if (!useExtendedColumnName.HasValue)
            {
                ord = c.GetColumnIndex(cm.ColumnName);
                if (ord < 0)
                {
                    ord = c.GetColumnIndex(cm.ExtendedColumnName);
                }
            }
            else
            {
                ord = useExtendedColumnName.Value ? c.GetColumnIndex(cm.ExtendedColumnName) : c.GetColumnIndex(cm.ColumnName);
            }

            // A SQL NULL returns null before any type dispatch, so Nullable properties are never
            // read through the typed getters for null cells.
            if (c.IsNull(ord))
				return null;

			// Blob-serialized columns are deserialized, and the SerializableWrapper that
			// BindParameter writes is unwrapped to its content.
			if (cm.BlobSerialized) {
                using (var ms = new MemoryStream(c.GetBlob(ord)))
                {
                    var des = new BinaryDeserialization();
                    object val = des.Deserialize(ms, null);
                    if (val is SerializableWrapper)
                    {
                        return ((SerializableWrapper)val).content;
                    }
                    else
                    {
                        return val;
                    }
                }
			} else {
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                // Nullable types are unwrapped, so an int? property is read like int.
                Type tt = Nullable.GetUnderlyingType(t);
                if (tt != null)
                {
                    t = tt;
                }

                if (t == typeof(byte[])) // array of bytes
                {
                    return c.GetBlob(ord);
                }
                else if ((t == typeof(byte)) || (t == typeof(ushort)) || (t == typeof(sbyte)) ||
                        (t == typeof(short)) || (t == typeof(int)))
                {
                    // Narrow integer types are read as int and then narrowed by
                    // Convert.ChangeType.
                    return Convert.ChangeType(c.GetInt(ord), t, culture);
                }
                else if ((t == typeof(uint)) || (t == typeof(long)))
                {
                    return Convert.ChangeType(c.GetLong(ord), t, culture);
                }
                else if ((t == typeof(float)) || (t == typeof(double)) || (t == typeof(decimal)))
                {
                    return Convert.ChangeType(c.GetDouble(ord), t, culture);
                }
                else if (t == typeof(string))
                {
                    return Convert.ChangeType(c.GetString(ord), t, culture);
                }
                else if (t == typeof(bool))
                {
                    // bool is stored as an integer; Convert.ChangeType maps 0 to false and any
                    // other value, for example 1, to true.
                    return Convert.ChangeType(c.GetInt(ord), t, culture);
                }
                else if (t == typeof(DateTime))
                {
                    // DateTime is read as Java epoch milliseconds, the same format BindParameter
                    // writes.
                    return Convert.ChangeType(DateTimeUtils.FromJavaMillis(c.GetLong(ord)), t, culture);
                }

                throw new System.NotSupportedException("Don't know how to read " + t);
            }
		}

        /// <summary>
        /// Metoda ce bind o proprietate la o instructiune de staement, convertind proprietatea la un DBType compatibil cu sqlite
        /// </summary>
        public static void BindParameter(object e, int index, IMCompiledStatement c, ColumnMapping cm)
		{
			if(c == null) throw new  ArgumentNullException(nameof(c));
			if(cm == null) throw new  ArgumentNullException(nameof(cm));

			var t = cm.ClassProp.PropertyType;

			object obVal = null;
			try {
				// PropIndex, when set, is passed as the single indexer argument.
				obVal = cm.ClassProp.GetValue(e, cm.PropIndex.HasValue ? new object[]{cm.PropIndex.Value} : null);
			} catch (Exception) {
				// The exception is rethrown unless e's type is assignable from the property's
				// declaring type; otherwise obVal stays null and NULL is bound.
				if(!e.GetType().IsAssignableFrom(cm.ClassProp.DeclaringType)) throw;
			}
			
			// Parameters are named "@0", "@1" and so on, matching the placeholders the Create*Sql
			// methods generate.
			string paramName = "@" + index.ToString();
			if(obVal == null) {
				c.BindNull(paramName);
				return;
			}



            // Blob-serialized values are wrapped and binary-serialized for the Db destination; a
            // failure inside BindBlob is logged and not rethrown.
            if (cm.BlobSerialized)
            {
                using (MemoryStream s = new MemoryStream())
                {
                    var wrapper = new SerializableWrapper()
                    {
                        content = obVal,
                    };

                    BinarySerialization ser = new BinarySerialization();
                    ser.Serialize(s, wrapper, null, SerlializationDestination.Db);
                    byte[] bytes = s.ToArray();

                    try
                    {
                        c.BindBlob(paramName, bytes);
                    }
                    catch (Exception e2)
                    {
                        Logger.error(e2);
                    }
                }

                return;
            }

            // Nullable types are unwrapped after the null check, so a non-null int? binds as int.
            var utype = Nullable.GetUnderlyingType(t);

            if (utype != null)
            {
                t = utype;
            }

            if (t == typeof(byte[]))
            {
                c.BindBlob(paramName, (byte[])obVal);
                return;
            }

			if((t == typeof(byte)) || (t == typeof(ushort)) || (t == typeof(sbyte)) ||
				(t == typeof(short)) || (t == typeof(int)))
			{
                // Narrow integers are widened to int; bool is bound the same way, so true binds as
                // 1.
                c.BindInt(paramName, (int)Convert.ChangeType(obVal, typeof(int)));
				return;
			}
			
			if((t == typeof(uint)) || (t == typeof(long)))
			{
                // uint goes into a long, which holds its full range.
                c.BindLong(paramName, (long)Convert.ChangeType(obVal, typeof(long)));
				return;
			}
			
			if((t == typeof(float)) || (t == typeof(double)) || (t == typeof(decimal)))
			{
                // decimal is bound as double.
                c.BindDouble(paramName, (double)Convert.ChangeType(obVal, typeof(double)));
				return;
			}
			
			if(t == typeof(string))
			{
                c.BindString(paramName, (string)Convert.ChangeType(obVal, typeof(string)));
				return;
			}
			
			if(t == typeof(bool))
			{
                c.BindInt(paramName, (int)Convert.ChangeType(obVal, typeof(int)));
				return;
			}
			
			if(t == typeof(DateTime))
			{
                // DateTime is written as Java epoch milliseconds, so ReadCol reads it back.
                c.BindLong(paramName, ((DateTime)obVal).ToJavaMillis());
				return;
			}

			throw new NotSupportedException("No se como bind el parametro de tipo " + t);
		}
		
		public static string CreateInsertSql(Type t, bool onConflictIgnore = false)
		{
			EntityTableMetadata em = EntityTableMetadataCache.Get(t);
			var tableName = em.TableName;
			if(tableName == null) throw new Exception($"CreateInsertSql() is missing table name for entity {t.FullName}");

            // With an auto-increment Id, Id columns are left out. For example, columns Id, Name,
            // Age on table T give "INSERT INTO T (Name, Age) VALUES (@0, @1)", and
            // onConflictIgnore makes it INSERT OR IGNORE.
            var cols = em.ColumnMapping.Where(a => !em.AutoincrementalId || !a.IsId()).ToArray();

            string colsToIgnore = onConflictIgnore ? " OR IGNORE" : "";
			
			return $"INSERT{colsToIgnore} INTO {tableName} ({string.Join(", ", cols.Select(a => a.ColumnName))}) VALUES ({string.Join(", ", Enumerable.Range(0, cols.Length).Select(a => $"@{a}"))})";
		}
		
		public static void BindInsertSql(object e, BaseCompiledStatement cs)
		{
			if(e == null) throw new ArgumentNullException(nameof(e));
			if(cs == null) throw new ArgumentNullException(nameof(cs));
			
			var m = cs.TableMetadata;
            int paramIndex = 0;
			// Uses the same filter and order as CreateInsertSql, so paramIndex n lands on
			// placeholder @n.
			foreach(var clm in m.ColumnMapping.Where(a => !m.AutoincrementalId || !a.IsId()))
			{
				BindParameter(e, paramIndex, cs.NativeCs, clm);
                paramIndex++;
			}
		}
		
		public static string CreateInsertOrReplaceSql(Type t)
		{
			EntityTableMetadata em = EntityTableMetadataCache.Get(t);
			var tableName = em.TableName;
			if(tableName == null) throw new Exception($"CreateInsertOrReplaceSql() is missing table name for entity {t.FullName}");
			
			if(em.AutoincrementalId)	throw new Exception($"Require autoincremented Id, but not declared for {t.FullName}");
			
			// Every mapped column, Id included, gets a placeholder in mapping order.
			return $"INSERT OR REPLACE INTO {tableName} ({string.Join(", ", em.ColumnMapping.Select(a => $"{a.ColumnName}"))}) VALUES ({string.Join(", ", Enumerable.Range(0, em.ColumnMapping.Count).Select(a => $"@{a}"))})";
			
		}
		
		public static void BindInsertOrReplaceSql(object e, IMCompiledStatement cs, EntityTableMetadata m)
		{
			if(e == null) throw new ArgumentNullException(nameof(e));
			if(cs == null) throw new ArgumentNullException(nameof(cs));
			
			// Same guard as CreateInsertOrReplaceSql; then each column binds at its position in
			// ColumnMapping.
			if(m.AutoincrementalId)	throw new Exception($"Require autoincremented Id, but not declared for {e.GetType().FullName}");
			
			int i = 0;
			foreach(var clm in m.ColumnMapping)
			{
				BindParameter(e, i, cs, clm);
				i++;
			}
		}
		
		public static string CreateUpdateSql(Type t)
		{
			EntityTableMetadata em = EntityTableMetadataCache.Get(t);
			var tableName = em.TableName;
			if(tableName == null) throw new Exception($"CreateInsertSql() is missing table name for entity {t.FullName}");
			
			var map = em.ColumnMapping.Where(a => !a.IsId()).ToArray();
			// Non-Id columns take @0..@n-1 and the Id takes @n. For example, Id, Name, Age give
			// "UPDATE T SET Name=@0, Age=@1 WHERE Id = @2"; the WHERE clause always names a column
			// called Id.
			return $"UPDATE {tableName} SET {string.Join(", ", em.ColumnMapping.Where(a => !a.IsId()).Select((a, i) => $"{a.ColumnName}=@{i}"))} WHERE Id = @{map.Length}";
		}
		
		public static void BindUpdateSql(object o, BaseCompiledStatement cs)
		{
			if(o == null) throw new ArgumentNullException(nameof(o));
			if(cs == null) throw new  ArgumentNullException(nameof(cs));
			
			var m = cs.TableMetadata;
			var i = 0;
			IMCompiledStatement ncs = cs.NativeCs;
			// Binds in the same non-Id order as CreateUpdateSql; after the loop, i equals the
			// non-Id count, which is the Id's placeholder index.
			foreach(var clm in m.ColumnMapping.Where(a => !a.IsId()))
			{
				BindParameter(o, i, ncs, clm);
				i++;
			}
			// The Id from the metadata is bound as a long.
			var id = m.GetId(o);
			ncs.BindLong("@" + i.ToString(), id);
		}

		public static void Col2PropMapping(EntityTableMetadata etm, Type entityTyp, List<ColumnMapping> map, List<ColumnMapping> transientmap)
		{
			// Recurses to the base type before reading its own properties, so base-class mappings
			// come first; the recursion stops at object.
			if(entityTyp.GetBaseType() != null) {
				if (entityTyp.GetBaseType() != typeof(object))
				{
					Col2PropMapping(etm, entityTyp.GetBaseType(), map, transientmap);
				}
			}
			var props = entityTyp.GetInstanceProperties();
			for(var i = 0; i != props.Length; i++)
			{
				System.Reflection.PropertyInfo pr = props[i];
				TransientAttribute transientAttr = pr.GetCustomAttributesCommon(typeof(TransientAttribute), true)?.Cast<TransientAttribute>().FirstOrDefault();
				// Properties marked with TransientAttribute whose DBTransient is true go to the
				// transient list, which BindFromCursor reads but the insert and update builders
				// never use.
				if (transientAttr != null && transientAttr.DBTransient)
					transientmap.Add(new ColumnMapping(etm, pr));
				else
					map.Add(new ColumnMapping(etm, pr));
			}
		}
	}
}
