/*
 * Keeps arbitrary values in TbTempEntityStorage under a name and an optional category, with each
 * name and category pair unique and the value held as a blob. The instance methods work in the
 * null category. The static Get, Set and Delete overloads take a category and match a null one
 * with "is null". Storing a null value deletes the entry instead.
 */
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using MOT.DB;
using Log = EvviRel.AppBase.Log;

namespace MOT.Storage
{
	public class TempEntityStorage
	{
		public TempEntityStorage()
		{
			// Creating an instance creates the table at version 7. The static members do not
			// create it themselves.
			InitializeDBTable();
		}

		static string Escape(string value)
		{
			// Doubles single quotes so names and categories can sit inside SQL literals. Null
			// stays null, which the quoted lookups turn into an empty literal.
			return value?.Replace("'", "''");
		}

		public void Delete(string name)
		{
			Log.Logger.info("Deleting temp storage key: "+name);

			Delete(name, null);
		}

		public static void Delete(string name, string category = null)
		{
			Log.Logger.info("Deleting temp storage key: " + name+" category:"+category);
			var db = MLApplication.MLInstance.DB;

			// Finds the single entry for the name and category pair and deletes it by Id; when
			// there is no match, nothing happens.
			var tav = db.ExecuteQuerySingle<TempEntityStorageEntry>("select * from TbTempEntityStorage  where name='"+Escape(name)+"' and category "+(category==null ? " is null" : " = '"+Escape(category)+"'"));

			if (tav != null)
			{
				db.Delete(typeof(TempEntityStorageEntry), tav.Id);
			}
		}


		
		public static void DeleteByCategory(string category)
		{
			Log.Logger.info("Deleting temp storage category: " + category);


			var db = MLApplication.MLInstance.DB;
			
			// Removes every entry in the category at once. A null category removes all
			// uncategorised entries, including those written by Store.
			db.ExecSql("delete from TbTempEntityStorage  where category " + (category == null ? " is null" : " = '" + Escape(category) + "'"));
		}



		public void Store(string name, object value)
		{
			if (value == null)
			{
				Delete(name);
				return;
			}


			var db = MLApplication.MLInstance.DB;
			// The lookup uses the name in the null category, like Set.
			var tav = db.ExecuteQuerySingle<TempEntityStorageEntry>("select id, name from TbTempEntityStorage where name='" + Escape(name) + "' and category is null");

			// Updating the found row keeps its Id and its name and category pair.
			if (tav != null)
			{
				tav.Value = value;
				tav.Name=name;
				db.Update(tav);
			}
			else
			{
				TempEntityStorageEntry v2 = new TempEntityStorageEntry { Name = name, Value = value };
				db.Save(v2);
			}
		}

		public object Get(string name)
		{
			return Get<object>(name, null);
		}

		private void InitializeDBTable()
		{
			MLDatabase db = MLApplication.MLInstance.DB;

			string ctable = "create table TbTempEntityStorage\n"+
						  " ( id integer primary key autoincrement,\n" +
			              "   name string not null,\n"+
			              "   Category string,\n"+
			              "   value blob not null,\n"+
			              "   unique (name,category))";

			db.CreateTable("TbTempEntityStorage", ctable, 7);
		}


		public static T Get<T>(string name, T defValue = default)
		{
			var tav = MLApplication.MLInstance.DB.ExecuteQuerySingle<TempEntityStorageEntry>("select * from TbTempEntityStorage where name='" + Escape(name) + "' and category is null");

			// The stored value is cast to T, so a value of another type throws
			// InvalidCastException. A missing entry returns defValue.
			if (tav != null)
				return (T)tav.Value;
			return defValue;
		}


		public static T Get<T>(string category, string name, T defValue)
		{
			var tav = MLApplication.MLInstance.DB.ExecuteQuerySingle<TempEntityStorageEntry>("select * from TbTempEntityStorage  where name='" + Escape(name) + "' and category " + (category == null ? "is null" : "='" + Escape(category) + "'"));

			if (tav != null)
				return (T) tav.Value;
			return defValue;
		}

		public static void Set<T>(string name, T value)
		{
			Set(null, name, value);
		}

		public static void Set<T>(string category, string name, T value)
		{
			var db = MLApplication.MLInstance.DB;

			// A null value deletes the pair instead of storing it; for a non-nullable value type T
			// this check is never true.
			if (value == null)
			{
				Delete(name, category);
				return;
			}
			
			var tav = db.ExecuteQuerySingle<TempEntityStorageEntry>("select id, name,category from TbTempEntityStorage where name='" + Escape(name) + "' and category " + (category == null ? "is null" : "='" + Escape(category) + "'"));
			
			if (tav != null)
			{
				tav.Value = value;
				db.Update(tav);
			}
			else
			{
				TempEntityStorageEntry v2 = new TempEntityStorageEntry { Name = name,Category = category, Value = value };
				db.Save(v2);
			}
		}

		public static IEnumerable<T> GetByCategory<T>(string category)
		{
			var r = MLApplication.MLInstance.DB.ExecuteQuery<TempEntityStorageEntry>("select * from TbTempEntityStorage  where category " + (category == null ?" is null" : " = '"+Escape(category)+"'"));

			if (r == null)
				return null;

			// The cast to T runs lazily, when the result is enumerated rather than when the query
			// runs.
			return r.Select(x => (T) x.Value);
		}

	}
}
