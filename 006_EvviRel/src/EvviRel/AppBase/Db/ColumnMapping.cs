/*
 * Maps one entity class property to a database column. The reflection constructor first sets
 * Nullable when the property type is Nullable<>, then runs InitColumnMapping, InitFK, InitIndices
 * and InitBlob in that order. Later steps can override earlier ones: a ColumnAttribute replaces
 * the Nullable flag, and InitBlob replaces any SQLType with "longblob". Where an attribute type
 * appears several times, the last one returned is used, except for indices, where every one is
 * kept.
 */
using System;
using System.Reflection;
using EvviRel.AppBase.Utils;
using System.Collections.Generic;

namespace EvviRel.AppBase.Db
{
	public class ColumnMapping
	{
		public PropertyInfo ClassProp 
		{ get; private set; }

		public int? PropIndex
		{ get; private set; }

		public string ColumnName
		{ get; set; }

		public string ExtendedColumnName
		{ get; private set; }

		public string AliasColumnName
		{ get; private set; }

		public ForeignKeyInfo FkInfo
		{ get; private set; }

		public bool BlobSerialized
		{ get; set; }

		public bool Protected //depends on BlobSerialized = true
		{ get; set; }

		public IEnumerable<IndexedAttribute> Indices
		{ get; private set; }

		public string SQLType
		{ get; private set; }

		public bool Nullable
		{ get; private set; }

		public EntityTableMetadata TableMetadata
		{ get; private set; }

		/// <summary>
		/// TableMetadata must be set before InitColumnMapping, because that step reads
		/// TableMetadata.TableName to build the qualified names.
		/// </summary>
		public ColumnMapping(EntityTableMetadata etm, PropertyInfo classProp)
		{
			TableMetadata = etm;
			ClassProp = classProp;
			if (classProp.PropertyType.IsGenericType() && classProp.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
				Nullable = true;
		
			this.InitColumnMapping();
			this.InitFK();
			this.InitIndices();
			this.InitBlob();
		}

		/// <summary>
		/// Sets only the name and SQL type. TableMetadata, FkInfo, Indices and the qualified names
		/// stay at their defaults.
		/// </summary>
		public ColumnMapping(EntityTableMetadata etm, string columnName, string sqlType)
		{
			ColumnName = columnName;
			SQLType = sqlType;
		}

		/// <summary>
		/// The match is exact and case-sensitive, so a property named "Id" matches through its
		/// lowercased default name, but a ColumnAttribute name of "ID" does not.
		/// </summary>
		public bool IsId()
		{
			return ColumnName.Equals("id");
		}


		private void InitColumnMapping()
		{
			// The default name is the lowercased property name, for example "UserId" becomes
			// "userid".
			ColumnName = ClassProp.Name.ToLowerInvariant();
			var columnAttrs = ClassProp.GetCustomAttributesCommon(typeof(ColumnAttribute), true);

			if (columnAttrs.Length > 0)
			{
				var ca = (ColumnAttribute)columnAttrs[columnAttrs.Length - 1];
				if (!String.IsNullOrEmpty(ca.ColumnName))
					ColumnName = ca.ColumnName;
				if (!String.IsNullOrEmpty(ca.SQLType))
					SQLType = ca.SQLType;

				Nullable = ca.Nullable;
			}

			// For table "users" and column "userid" this gives "users.userid" and the alias
			// "[users.userid]".
			ExtendedColumnName = BuildExtendedColumnName(TableMetadata.TableName, ColumnName);
			AliasColumnName = BuildAliasColumnName(TableMetadata.TableName, ColumnName);

			//define column SQLType manually if null on constructor by class prop type info
			if (String.IsNullOrEmpty(SQLType))
			{
				// Nullable<T> is unwrapped first, so int? is mapped the same way as int, to
				// "int(11)".
				var t = ClassProp.PropertyType;
				var underlying = System.Nullable.GetUnderlyingType(t);
				if (underlying != null)
					t = underlying;

				// A type not listed here, such as an enum or Guid, leaves SQLType unset.
				if (t == typeof(Byte[]))
					SQLType = "longblob";
				else if (t == typeof(Byte) || t == typeof(UInt16) || t == typeof(SByte) || t == typeof(Int16) || t == typeof(Int32))
					SQLType = "int(11)";
				else if (t == typeof(UInt32) || t == typeof(Int64))
					SQLType = "bigint";
				else if (t == typeof(Single) || t == typeof(Double) || t == typeof(Decimal))
					SQLType = "bigint";
				else if (t == typeof(String))
					SQLType = "varchar(255)";
				else if (t == typeof(Boolean))
					SQLType = "int(11)";
				else if (t == typeof(DateTime))
					SQLType = "int(11)";

			}
		}

		public static string BuildExtendedColumnName(string tableName, string columnName)
		{
			return tableName + "." + columnName;
		}

		public static string BuildAliasColumnName(string tableName, string columnName)
		{
			return "[" + BuildExtendedColumnName(tableName, columnName) + "]";
		}

		/// <summary>
		/// The referenced table and field are joined into a qualified name the same way as the
		/// column's own extended name.
		/// </summary>
		private void InitFK()
		{
			var columnAttrs = ClassProp.GetCustomAttributesCommon(typeof(ForeignKeyAttribute), true);

			if (columnAttrs.Length > 0)
			{
				var fk = (ForeignKeyAttribute)columnAttrs[columnAttrs.Length - 1];
				FkInfo = new ForeignKeyInfo();
				FkInfo.ReferencedTableName = fk.ReferencedTableName;
				FkInfo.ReferencedField = fk.ReferencedField;
				FkInfo.ExtendedReference = BuildExtendedColumnName(fk.ReferencedTableName, fk.ReferencedField);
				if (!String.IsNullOrEmpty(fk.StoragePropertyName))
				{
					// If the declaring type has no property with that name, GetProperty returns
					// null and StorageProp stays null.
					FkInfo.StorageProp = ClassProp.DeclaringType.GetProperty(fk.StoragePropertyName);
				}
				FkInfo.DeleteCascade = fk.DeleteCascade;
			}
			else
				FkInfo = null;
		}

		private void InitIndices()
		{
			// The "as" check skips any returned attribute that is not an IndexedAttribute, so one
			// column can carry several indices.
			var attrs = ClassProp.GetCustomAttributesCommon(typeof(IndexedAttribute), true);
			var indices = new List<IndexedAttribute>();
			for (var i = 0; i < attrs.Length; ++i)
			{
				IndexedAttribute ca = attrs[i] as IndexedAttribute;
				if (ca != null)
					indices.Add(ca);
			}
			Indices = indices;
		}

		private void InitBlob()
		{
			// This runs after InitColumnMapping, so "longblob" overrides any SQLType taken from a
			// ColumnAttribute or from the property type.
			var customAttributesCommon = ClassProp.GetCustomAttributesCommon(typeof(BlobSerializedAttribute), true);
			if (customAttributesCommon.Length > 0)
			{
				var ca = (BlobSerializedAttribute)customAttributesCommon[customAttributesCommon.Length - 1];
				Protected = ca.Protected;
				BlobSerialized = true;
				SQLType = "longblob";
			}

			//allow setting clob column type
			if (ClassProp.GetCustomAttributesCommon(typeof(ClobSerializedAttribute), true).Length > 0)
			{
				// Clob-serialized properties are serialized as blob-serialized ones are, into a
				// "longblob" column.
				BlobSerialized = true;
				// The clob path leaves Protected unchanged, so it keeps whatever a
				// BlobSerializedAttribute on the same property set.
				SQLType = "longblob";
			}
		}
	}
}
