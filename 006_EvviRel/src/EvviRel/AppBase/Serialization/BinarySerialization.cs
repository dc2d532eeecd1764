/*
 * Writes an object graph to a stream in a big-endian, tag-prefixed binary format. Serialize
 * records the destination and creates the shared writer, then hands the root object to WriteBean.
 * WriteBean writes each readable property that passes the TransientAttribute filter through the
 * type-dispatching Write(Type, object, string). That method writes an optional name, an int tag
 * and a payload, and recurses into arrays, lists, dictionaries, field maps, delegates, structs and
 * nested beans. All writes go through the mWriter and mDestination fields set by Serialize, so
 * Serialize must run first and one instance handles one serialization at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Linq.Expressions;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.IO;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;

namespace EvviRel.AppBase.Serialization
{
    public class BinarySerialization
    {    
        /// <summary>
        /// UTF-8 without a byte-order mark, given to the writer; string payloads below are encoded
        /// separately with Encoding.UTF8.
        /// </summary>
        private static readonly Encoding CharEncoding = new UTF8Encoding(false);
        private static Type BoolType = typeof (bool);

        private string mSchemaVer;
        private Stream mStream;
        private EndianBinaryWriter mWriter;
        private SerlializationDestination mDestination;

        /// <summary>
        /// Keeps a property only if it is readable, is not a read-only static property, and has no
        /// TransientAttribute (inherited ones included) that applies to the current destination.
        /// </summary>
        bool filter(PropertyInfo prop)
        {

            if (!prop.CanRead)
                return false;
            if (!prop.CanWrite && prop.GetMethod is { IsStatic: true })
                return false;
            return (from x in prop.GetCustomAttributesCommon(typeof (TransientAttribute), true).Cast<TransientAttribute>()
                where filter(x)
                select x).Count() <= 0;
        }

        /// <summary>
        /// An attribute applies only when its flag matches mDestination, so a CommTransient
        /// property is still written for Db and the reverse.
        /// </summary>
        bool filter(TransientAttribute a)
        {
            if (a.CommTransient && mDestination == SerlializationDestination.Comm)
                return true;
            return a.DBTransient && mDestination == SerlializationDestination.Db;
        }



        /// <summary>
        /// mDestination is set before WriteBean because filter reads it while the properties are
        /// being chosen.
        /// </summary>
        public void Serialize(Stream os, object bean, string schemaVer, SerlializationDestination destination)
        {
            mDestination = destination;

            using (var ebw = mWriter = new EndianBinaryWriter(new BigEndianBitConverter(), os, CharEncoding))
            {
                mStream = os; 
                mSchemaVer = schemaVer;
                WriteBean(bean);
            }
        }

        #region Low level write
        private void Write(Int32 a)
        {
            mWriter!.Write(a);
        }

        /// <summary>
        /// Booleans take a full 4-byte int, 1 or 0, not a single byte.
        /// </summary>
        private void Write(bool a)
        {
            Write(a ? 1 : 0);
        }

        private void Write(double a)
        {
            mWriter!.Write(a);
        }

        private void Write(long a)
        {
            mWriter!.Write(a);
        }

        /// <summary>
        /// Decimals go as invariant-culture text so precision and separator survive, e.g. 12.5m
        /// becomes the length-prefixed string "12.5".
        /// </summary>
        private void Write(decimal a)
        {
            Write(a.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Converted to epoch milliseconds by DateTimeUtils.ToJavaMillis, and the result is written
        /// as one number.
        /// </summary>
        private void Write(DateTime a)
        {
            var ms = DateTimeUtils.ToJavaMillis(a);
            mWriter!.Write(ms);
        }

        /// <summary>
        /// The caller must pass a value; Nullable.Value throws InvalidOperationException on null.
        /// </summary>
        private void Write(DateTime? a)
        {
            Write(a!.Value);
        }

        /// <summary>
        /// The prefix is the UTF-8 byte count, not the character count: "é" is written as length 2
        /// followed by two bytes.
        /// </summary>
        private void Write(String a)
        {
            var bytes = Encoding.UTF8.GetBytes(a);
            Write(bytes.Length);
            mWriter!.Write(bytes);
        }

        /// <summary>
        /// Same layout as a string: int length, then raw bytes.
        /// </summary>
        private void Write(byte[] a)
        {
            Write(a.Length);
            mWriter!.Write(a);
        }

        #endregion

        #region High level write
        /// <summary>
        /// A byte[] is written raw under tag 110. Any other array gets tag 100, its length, the
        /// element mapping and element type name, then each element. Unlike the scalar branches,
        /// the field name is written here rather than by the dispatcher.
        /// </summary>
        private void Write(Array a, String? name)
        {   
            var len = a.Length;
            if (name != null)
                Write(name);
            
            var t = a.GetType().GetElementType();
            if (t == BinarySerializationUtils.ByteType)
            {
                Write(110);
                Write((byte[]) a);
            }
            else
            {
                Write(100);
                Write(len);
                // t is already the element type here, so the mapping is looked up for it directly.
                Write(BinarySerializationUtils.GetCollectionItemMapping(t).Value);
                Write(BinarySerializationUtils.ConvertTypeToString(t));
                for (var i = 0;i < len;i++)
                {
                    var o = a.GetValue(i); 
                    // Each element is dispatched on its runtime type with no name, so a null
                    // element becomes a bare 0 tag.
                    Write(o?.GetType(), o, null);
                }
            }         
        }

        /// <summary>
        /// Lists use tag 90, then count, item mapping and item type name, then the items. A
        /// non-generic list is described as holding object.
        /// </summary>
        private void Write(IList a, String? name)
        {
            Type t;
            if (name != null)
                Write(name);
            
            Write(90);
            int? mapping;
            int collectionSize;
            collectionSize = a.Count;
            Write(collectionSize);
            if (!a.GetType().IsGenericType)
                t = typeof(object);
            else
                t = a.GetType().GetGenericArguments()[0];
            mapping = BinarySerializationUtils.GetCollectionItemMapping(t);

            Write(mapping.Value);
            if (!a.GetType().IsGenericType)
                t = typeof (object);
            else
                t = a.GetType().GetGenericArguments()[0];
            Write(BinarySerializationUtils.ConvertTypeToString(t));
            // Items are dispatched on their runtime type and carry no name.
            foreach (var o in a)
            {
                Write(o != null ? o.GetType() : null, o, null);
            }            
        }

        /// <summary>
        /// Dictionaries use tag 120. For a generic type, both mappings are written first and then
        /// both type names, e.g. Dictionary&lt;string,int&gt; gives the string mapping, the int
        /// mapping, then the two names.
        /// </summary>
        private void Write(IDictionary a, String? name)
        {
            if (name != null)
                Write(name);

            Write(120);
            
            Type[] t;
            if (a.GetType().IsGenericType)
            {
                t = a.GetType().GetGenericArguments();
                foreach (var parameterType in t)
                {
                    var  mapping = BinarySerializationUtils.GetCollectionItemMapping(parameterType);
                    Write(mapping.Value); 
                }
                foreach (var parameterType in t)
                {
                    Write(BinarySerializationUtils.ConvertTypeToString(parameterType));
                }
            }
            else
            {
                // A non-generic dictionary gets the fixed mapping 10 for key and value, plus empty
                // type names.
                Write(10);
                Write(10);
                Write(String.Empty);
                Write(String.Empty);
            }
            // The entry count is written ahead of the key/value pairs.
            Write(a.Keys.Count);
            foreach (var k in a.Keys)
            {
                Type vt;
                var v = a[k];
                if (v == null)
                    vt = null;
                else
                    vt = v.GetType();
                // Key and value are each written with their own tag, and a null value becomes tag
                // 0.
                Write(k.GetType(), k, null);
                Write(vt, v, null);
            }
        }

        /// <summary>
        /// A delegate becomes its method's declaring type and method name. If the target object
        /// exposes a non-null delegate_target property, tag 9998 is used and that object follows as
        /// a bean; otherwise tag 99999 is used with no target.
        /// </summary>
        private void Write(Delegate a)
        {
            var method = Extentions.Method(a);
            var pi = a.Target?.GetType().GetProperty("delegate_target");
            if (pi != null)
            {
                object target;
                if ((target = pi.GetValue(a.Target, null)) != null)
                {
                    Write(9998);
                    Write(method.DeclaringType!.AssemblyQualifiedName);
                    Write(method.Name);
                    WriteBean(target);
                    return;
                }
            }

            Write(99999);
            Write(method.DeclaringType!.AssemblyQualifiedName);
            Write(method.Name);
        }

        /// <summary>
        /// Field maps use tag 130 and the runtime type's full name, then each key string and its
        /// tagged value. The null check matters only for direct callers, because the dispatcher
        /// handles null first.
        /// </summary>
        private void Write(IFieldMap a)
        {
            if (a == null)
            {
                Write(0);
                return;
            }

            Write(130);
            Write(a.GetType().FullName);
            var fm = a.FieldMap;
            Write(fm.Count);

            foreach (var k in fm.Keys)
            {
                Write(k);
                var value = fm[k];
                if (value != null)
                    Write(value.GetType(), value, null);
                else
                    Write(null, null, null);
            }
        }


        /// <summary>
        /// Value types use tag 15 and the same class-name rule as WriteBean. They are written as
        /// fields rather than properties, including non-public and static ones, each as a
        /// name/value pair.
        /// </summary>
        private void WriteStruct(object a)
        {
            if (a == null)
            {
                Write(0);
                return;
            }

            Write(15);

            if (a is IBean bean)
            {
                var javaClassName = bean.getJavaEntityClassName();
                if (javaClassName != null)
                {
                    Write(javaClassName);
                }
                else
                {
                    Write(a.GetType().FullName);
                }
            }
            else
            {
                Write(a.GetType().FullName);  // runtime class name  
            }
            
            var fields = a.GetType().GetFields(BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance|BindingFlags.Static|BindingFlags.FlattenHierarchy);         
            Write(fields.Count());
            foreach (var fi in fields)
            {
                Write(fi.FieldType, fi.GetValue(a), fi.Name);
            }
        }

        /// <summary>
        /// Tag 10, then the class name: an IBean's Java entity class name when it returns one,
        /// otherwise the runtime full name.
        /// </summary>
        private void WriteBean(object a)
        {
            if (a == null)
            {
                Write(0);
                return;
            }

            Write(10);
            
            if (a is IBean bean)
            {
                var javaClassName = bean.getJavaEntityClassName();
                if (javaClassName != null)
                {
                    Write(javaClassName);
                }
                else
                {
                    Write(a.GetType().FullName);
                }
            }
            else
            {
                Write(a.GetType().FullName);  // runtime class name  
            }

            // The count written is the filtered property count, so it matches exactly the number
            // of name/value pairs that follow.
            var prop = a.GetType().GetProperties().Where(filter).ToArray();
            Write(prop.Length);
            foreach (var pi in prop)
            {
                Write(pi.PropertyType, pi.GetValue(a, null), pi.Name);
            }
        }

        /// <summary>
        /// The branch order matters. bool is tested before int, arrays before IList (arrays
        /// implement IList and byte[] would lose its raw form), IDictionary before IFieldMap, and
        /// Enum before ValueType, since enums are value types.
        /// </summary>
        private void Write(Type? type, object? a, String? name)
        {
            // A null value still writes its name when one is given, then tag 0.
            if (a == null)
            {
                if (name != null)
                    Write(name);
                Write(0);
                return;
            }

            var t = a.GetType(); 
            if (type == BoolType || a is bool)
            {
                if (name != null)
                    Write(name);
                Write(20);
                Write((bool) a);
            }
            else if (a is string)
            {
                if (name != null)
                    Write(name);
                Write(70);
                Write((string) a);
            }
            else if (a is int)
            {
                if (name != null)
                    Write(name);
                Write(30);
                Write((int) a);
            }
            else if (a is double)
            {
                if (name != null)
                    Write(name);
                Write(50);
                Write((double) a);
            }
            else if (a is long)
            {
                if (name != null)
                    Write(name);
                Write(40);
                Write((long) a);
            }
            else if (a is decimal)
            {
                if (name != null)
                    Write(name);
                Write(60);
                Write((decimal) a);
            }
            else if (a is DateTime)
            {
                if (name != null)
                    Write(name);
                Write(80);            
                Write((DateTime)a);
            }
            else if (a is DateTimeOffset offset)
            {
                // Only the DateTime part of the offset value is written under tag 81; the offset
                // itself is not stored.
                if (name != null)
                    Write(name);
                Write(81);
                Write(offset.DateTime);
            }
            else if (a.GetType().IsArray)
            {
               Write(a as Array, name);
            }
            else if (a is IList a1)
            {
               Write(a1, name);
            }
            else if (a is IDictionary dictionary)
            {
                Write(dictionary, name);
            }
            else if (a is IFieldMap map)
            {
                if (name != null)
                    Write(name);
                Write(map);
            }else if (a is Delegate del)
            {
                if (name != null)
                    Write(name);
                Write(del); 
            }
            else if (a is Enum)
            {
                // Enums are written as an int under tag 30, so on the wire they look the same as
                // an int value.
                if (name != null)
                    Write(name);
                Write(30);
                Write((int) a);
            }
            else if (a is ValueType)
            {
                if (name != null)
                    Write(name);
                WriteStruct(a);
            }
            else
            {
                if (name != null)
                    Write(name);
                WriteBean(a);
            }
        }
        #endregion
    }
}
