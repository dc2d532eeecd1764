/*
 * Maps CLR types to the integer type codes of a binary serialization format and back, and converts
 * types to and from the names written in that format. The static constructor fills two private
 * dictionaries: types (type to code), which GetCollectionItemMapping reads, and typesByMapping
 * (code to type), which GetItemType reads. ConvertTypeToString writes a Java entity class name for
 * concrete IBean types and the CLR full name otherwise. ConvertStringToType resolves such names
 * back through several lookups, ending with the assemblies of the running application's class
 * hierarchy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.Serialization
{
	public class BinarySerializationUtils
	{
		/// <summary>
		/// Code for a null reference; it has no entry in either dictionary, so GetItemType(0)
		/// returns null.
		/// </summary>
		public const int TypeNullObject = 0;
		public const int TypeObject = 10;
		public const int TypeTuple = 15;
		
		public const int TypeBool = 20;
		public const int TypeNullableBool = 21;
		public const int TypeByte = 25;
		public const int TypeNullableByte = 26;
		public const int TypeInt = 30;
		public const int TypeNullableInt = 31;
		public const int TypeIntArray = 32;
		public const int TypeLong = 40;
		public const int TypeNullableLong = 41;
		public const int TypeDouble = 50;
		public const int TypeNullableDouble = 51;
		public const int TypeBigDecimal = 60;
		public const int TypeNullableDecimal = 61;
		public const int TypeString = 70;
		public const int TypeDate = 80;
		public const int TypeDateOffset = 81;
		public const int TypeNullableDate = 81;
		
		public const int TypeList = 90;
		public const int TypeArray = 100;
		public const int TypeByteArray = 110;
		public const int TypeHash = 120;
		public const int TypeFieldMap = 130;
		
		public const int TypeDelegate = 99999;
		public const int TypeDelegateWithOriginal = 9998;
		
		public static readonly Type ILIstType;
		public static readonly Type DictionaryType;
		public static readonly Type ObjectType;
		public static readonly Type ByteType;
		public static readonly Type FieldMapType;

		/// <summary>
		/// Static field initializers run before this body, so types and typesByMapping already
		/// exist here even though they are declared at the end of the class; Dictionary.Add throws
		/// on a duplicate key, so each type and each code may be registered only once per
		/// dictionary.
		/// </summary>
		static BinarySerializationUtils()
		{
			ILIstType = typeof(IList);
			types.Add(typeof(bool), BinarySerializationUtils.TypeBool);
			types.Add(typeof(Nullable<bool>), BinarySerializationUtils.TypeNullableBool);
			types.Add(typeof(byte), BinarySerializationUtils.TypeByte);
			types.Add(typeof(Nullable<byte>), BinarySerializationUtils.TypeNullableByte);
			types.Add(typeof(int), BinarySerializationUtils.TypeInt);
			types.Add(typeof(Nullable<int>), BinarySerializationUtils.TypeNullableInt);
			types.Add(typeof(int[]), BinarySerializationUtils.TypeIntArray);
			types.Add(typeof(long), BinarySerializationUtils.TypeLong);
			types.Add(typeof(Nullable<long>), BinarySerializationUtils.TypeNullableLong);
			types.Add(typeof(double), BinarySerializationUtils.TypeDouble);
			types.Add(typeof(Nullable<double>), BinarySerializationUtils.TypeNullableDouble);
			types.Add(typeof(decimal), BinarySerializationUtils.TypeBigDecimal);
			types.Add(typeof(Nullable<decimal>), BinarySerializationUtils.TypeNullableDecimal);
			types.Add(typeof(DateTime), BinarySerializationUtils.TypeDate);
			// TypeDateOffset and TypeNullableDate both equal 81, so Nullable<DateTime> is stored
			// under 81 in both directions.
			types.Add(typeof(Nullable<DateTime>), TypeDateOffset);
			
			types.Add(typeof(string), BinarySerializationUtils.TypeString);
			types.Add(typeof(IList), BinarySerializationUtils.TypeList);
			// The key is the open generic definition, so a closed type such as
			// Dictionary<string,int> never matches it by exact lookup.
			types.Add(typeof(Dictionary<,>), BinarySerializationUtils.TypeHash);
			types.Add(typeof(IFieldMap), BinarySerializationUtils.TypeFieldMap);
			types.Add(typeof(object), BinarySerializationUtils.TypeObject);

			typesByMapping.Add(BinarySerializationUtils.TypeBool, typeof(bool));
			typesByMapping.Add(BinarySerializationUtils.TypeNullableBool, typeof(Nullable<bool>));
			typesByMapping.Add(BinarySerializationUtils.TypeByte, typeof(byte));
			typesByMapping.Add(BinarySerializationUtils.TypeNullableByte, typeof(Nullable<byte>));
			typesByMapping.Add(BinarySerializationUtils.TypeInt, typeof(int));
			typesByMapping.Add(BinarySerializationUtils.TypeNullableInt, typeof(Nullable<int>));
			typesByMapping.Add(BinarySerializationUtils.TypeIntArray, typeof(int[]));
			typesByMapping.Add(BinarySerializationUtils.TypeLong, typeof(long));
			typesByMapping.Add(BinarySerializationUtils.TypeNullableLong, typeof(Nullable<long>));
			typesByMapping.Add(BinarySerializationUtils.TypeDouble, typeof(double));
			typesByMapping.Add(BinarySerializationUtils.TypeNullableDouble, typeof(Nullable<double>));
			typesByMapping.Add(BinarySerializationUtils.TypeBigDecimal, typeof(decimal));
			typesByMapping.Add(BinarySerializationUtils.TypeNullableDecimal, typeof(Nullable<decimal>));
			typesByMapping.Add(BinarySerializationUtils.TypeDate, typeof(DateTime));
			typesByMapping.Add(TypeNullableDate, typeof(Nullable<DateTime>));
			typesByMapping.Add(BinarySerializationUtils.TypeString, typeof(string));
			typesByMapping.Add(BinarySerializationUtils.TypeList, typeof(IList));
			typesByMapping.Add(BinarySerializationUtils.TypeHash, typeof(Dictionary<,>));
			typesByMapping.Add(BinarySerializationUtils.TypeFieldMap, typeof(IFieldMap));
			typesByMapping.Add(BinarySerializationUtils.TypeObject, typeof(object));

			javaTypeMap = new Dictionary<string, Type>();
			DictionaryType = typeof(Dictionary<,>);
			ObjectType = typeof(object);
			ByteType = typeof(byte);
			FieldMapType = typeof(IFieldMap);
		}

		/// <summary>
		/// Reverse lookup from code to registered type; an unregistered code such as TypeDelegate
		/// (99999) yields null.
		/// </summary>
		public static Type GetItemType(int iType)
		{
			Type type = null;
			if (BinarySerializationUtils.typesByMapping.TryGetValue(iType, out type))
			{
				return type;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// An exact registration wins, then the first matching fallback among IList, the
		/// Dictionary&lt;,&gt; entry and object; for example int? matches 31 directly, while
		/// List&lt;string&gt; is not registered itself but is assignable to IList and so gets 90.
		/// </summary>
		public static Nullable<int> GetCollectionItemMapping(Type t)
		{
			// A missing item type is treated as plain object, code 10.
			if (t == null)
			{
				return new Nullable<int>(BinarySerializationUtils.TypeObject);
			}
			
			int iType;
			if (BinarySerializationUtils.types.TryGetValue(t, out iType))
			{
				return new Nullable<int>(iType);
			}
			if(ILIstType.IsAssignableFrom(t))
			{
				if (BinarySerializationUtils.types.TryGetValue(ILIstType, out iType))
				{
					return new Nullable<int>(iType);
				}
			}

			if (DictionaryType.IsAssignableFrom(t))
			{
				if (BinarySerializationUtils.types.TryGetValue(DictionaryType, out iType))
				{
					return new Nullable<int>(iType);
				}
			}

			// object is assignable from class, struct and interface types, so such a type that
			// matched neither earlier check ends here with code 10.
			if (ObjectType.IsAssignableFrom(t))
			{
				if (BinarySerializationUtils.types.TryGetValue(ObjectType, out iType))
				{
					return new Nullable<int>(iType);
				}
			}

			return null;
		}

		public static string ConvertTypeToString(Type type)
		{
			if(type == null)
			{
				return "";
			}
			// A concrete IBean is instantiated only to ask for its Java entity class name, so it
			// needs a public parameterless constructor, or Activator.CreateInstance throws.
			if(typeof(IBean).IsAssignableFrom(type))
			{
				if(!Extentions.IsAbstract(type))
				{
					IBean bean = (IBean) Activator.CreateInstance(type);
					return bean.getJavaEntityClassName();
				}
			}
			// Abstract beans and all other types are written by their CLR full name, e.g.
			// System.Int32.
			return type.FullName;
		}

		/// <summary>
		/// Tries each source in turn and returns the first hit: javaTypeMap,
		/// JavaBeanMapping.Java2CSType, Type.GetType, then the application's assemblies.
		/// </summary>
		public static Type ConvertStringToType(string type)
		{
			// A null or empty name, or "void", means no type.
			if (string.IsNullOrEmpty(type) || "void".Equals(type))
			{
				return null;
			}
			
			Type csType;
			if (BinarySerializationUtils.javaTypeMap.TryGetValue(type, out csType))
			{
				return csType;
			}
			
			csType = JavaBeanMapping.Java2CSType(type);
			if (csType != null)
			{
				return csType;
			}
			
			// For a name that isn't assembly-qualified, Type.GetType searches only the calling
			// assembly and mscorlib, so types from other assemblies fall through to the search
			// below.
			csType = Type.GetType(type);
			if (csType != null)
			{
				return csType;
			}
			
			// This exception is raised only after every earlier lookup has failed and no
			// application instance exists.
			if(MApplication.Instance == null)
			{
				throw new Exception("Application hasn't been initialized");
			}
			var mainType = MApplication.Instance.GetType();
			
			// Walks the application's class and its base classes and searches each one's assembly;
			// an app class deriving from a framework class searches the app assembly first, then
			// the framework's. The loop stops before System.Object, so that assembly is not
			// searched here.
			do
			{
				csType = mainType.GetAssembly().GetType(type);
				if (csType != null)
				{
					return csType;
				}

				mainType = mainType.GetBaseType();
				if (mainType == null)
				{
					break;
				}
			}
			while(mainType != typeof(object));
			
			// null means the name could not be resolved by any of the lookups.
			return null;
		}

		private static Dictionary<string, Type> javaTypeMap = new Dictionary<string, Type>();
		private static Dictionary<Type, int> types = new Dictionary<Type, int>();
		private static Dictionary<int, Type> typesByMapping = new Dictionary<int, Type>();
	}
}
