using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// One EntityTableMetadata per storage class, built on first use; reflection over the class
	/// runs only once.
	/// </summary>
	public static class EntityTableMetadataCache
	{
		private static readonly ConcurrentDictionary<Type, EntityTableMetadata> cache =
			new ConcurrentDictionary<Type, EntityTableMetadata>();

		public static EntityTableMetadata Get(Type t)
		{
			if (t == null) throw new ArgumentNullException(nameof(t));
			return cache.GetOrAdd(t, type => new EntityTableMetadata(type));
		}

		/// <summary>
		/// The tables of all loaded storage classes that have a foreign key to the table of t.
		/// </summary>
		public static List<EntityTableMetadata> GetFKReferences(Type t)
		{
			var tableName = Get(t).TableName;
			var result = new List<EntityTableMetadata>();
			foreach (var type in StorageTypes())
			{
				EntityTableMetadata meta;
				try
				{
					meta = Get(type);
				}
				catch (DatabaseException)
				{
					// A class with a table name but no AutoIncrementalId is no storage class.
					continue;
				}
				if (meta.ColumnMapping.Any(c => c.FkInfo != null && c.FkInfo.ReferencedTableName == tableName))
					result.Add(meta);
			}
			return result;
		}

		/// <summary>
		/// Classes of the loaded assemblies that declare a TableNameAttribute themselves.
		/// </summary>
		private static IEnumerable<Type> StorageTypes()
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(x => x != null).ToArray();
				}
				foreach (var type in types)
				{
					if (type.IsClass && !type.IsGenericTypeDefinition && type.IsDefined(typeof(TableNameAttribute), false))
						yield return type;
				}
			}
		}
	}
}
