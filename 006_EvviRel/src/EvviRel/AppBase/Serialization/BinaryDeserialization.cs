/*
 * Turns a tagged binary stream back into an object graph, using reflection to create the classes
 * named in the stream and to fill in their properties. Deserialize puts a reader in a shared
 * field, then DeserializeObject reads the root. Each member is stored as an int tag followed by
 * its payload, and ReadValue dispatches on that tag to the matching reader, which may recurse back
 * into objects, tuples, collections, dictionaries, field maps or delegates. Missing classes are
 * added to the errors text as they are found, and Deserialize reports that text once at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvviRel.AppBase.IO;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.Serialization
{
    /// <summary>
    /// Not thread-safe per instance: every read helper uses the single reader field, so one
    /// instance must run one Deserialize call at a time.
    /// </summary>
    public class BinaryDeserialization : IDisposable
    {
        /// <summary>
        /// Set only for the length of a Deserialize call; every Read helper assumes it is non-null.
        /// </summary>
        private EndianBinaryReader reader = null;

        /// <summary>
        /// Gathers HTML-formatted messages from CreateInstance; any text here makes Deserialize
        /// show an error dialog.
        /// </summary>
        private string errors = "";
        
        /// <summary>
        /// Standard dispose pattern: releases the reader if Dispose runs while a Deserialize call
        /// still holds it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (reader != null)
                {
                    reader.Dispose();
                    reader = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// The token is passed to Task.Run, so it can stop the work from starting but does not
        /// interrupt a Deserialize call that is already running.
        /// </summary>
        public async Task<object> DeserializeAsync(CancellationToken ct, Stream instream, string schemaVer)
        {
            return await Task.Run(() => Deserialize(instream, schemaVer), ct);
        }
        
        /// <summary>
        /// The caller keeps ownership of instream, but disposing the reader may also close it,
        /// depending on EndianBinaryReader.
        /// </summary>
        public object Deserialize(Stream instream, string schemaVer)
        {
            // Built with BigEndianBitConverter, so every multi-byte value below is decoded by that
            // converter's byte order.
            reader = new EndianBinaryReader(new BigEndianBitConverter(), instream);
            // Passing true makes the root read its own leading tag and return null unless the tag
            // is 10.
            var rootObject = DeserializeObject(true);
            reader.Dispose();
            reader = null;
            // Errors are shown only after the whole stream has been read, so a missing class does
            // not stop parsing; its value just comes back null.
            if(!String.IsNullOrEmpty(errors))
                MApplication.Instance.ShowMessage(MApplication.Translate("Error(s) found while parsing JSON file", "Error(s) found while parsing JSON file"), errors, MessageType.Error);
            return rootObject;
        }

        #region Read methods

        private int ReadInt()
        {
            return reader.ReadInt32();
        }

        /// <summary>
        /// Only the exact value 1 means true: 0, 2 or -1 all give false.
        /// </summary>
        private bool ReadBool()
        {
            return ReadInt() == 1;
        }

        private double ReadDouble()
        {
            return reader.ReadDouble();
        }

        /// <summary>
        /// Returns the raw 64-bit count without converting it; ReadDate turns the same value into a
        /// DateTime.
        /// </summary>
        private long ReadDateTime()
        {
            return reader.ReadInt64();
        }

        /// <summary>
        /// Stored as text so no precision is lost; for example "12.50" parses to 12.50 under the
        /// invariant culture whatever the current locale is, and an empty string gives zero.
        /// </summary>
        private Decimal ReadDecimal()
        {
            var s = ReadString();
            if (s == null || s.Length == 0) return Decimal.Zero;
            return Decimal.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The long from ReadDateTime is treated as milliseconds and converted through
        /// DateTimeUtils.FromJavaMillis.
        /// </summary>
        private DateTime ReadDate()
        {
            var ms = this.ReadDateTime();
            return DateTimeUtils.FromJavaMillis(ms);
        }

        /// <summary>
        /// Format is an int byte count followed by that many UTF-8 bytes; a count of 0 gives an
        /// empty string, never null.
        /// </summary>
        private string ReadString()
        {
            var len = ReadInt();
            var read = 0;
            int r;
            var bytes = new byte[len];
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading until len
            // bytes arrive or the stream reports no more data.
            while (read < len)
            {
                r = reader.Read(bytes, read, len - read);
                if (r <= 0)
                    break;
                read += r;
            }
            return Encoding.UTF8.GetString(bytes, 0, len);
        }

        /// <summary>
        /// Same length-prefixed layout as ReadString, but the bytes are returned without decoding.
        /// </summary>
        private byte[] ReadBytes()
        {
            var len = ReadInt();
            var read = 0;
            int r;
            var bytes = new byte[len];
            while (read < len)
            {
                r = reader.Read(bytes, read, len - read);
                if (r <= 0)
                    break;
                read += r;
            }
            return (bytes);
        }

        /// <summary>
        /// A count followed by that many plain ints, with no per-item tag, unlike ReadArray and
        /// ReadCollection.
        /// </summary>
        private int[] ReadIntArray()
        {
            int len = ReadInt();
            int[] arr = new int[len];
            for (int i = 0; i < len; i++)
            {
                arr[i] = ReadInt();
            }
            return arr;
        }
        
        /// <summary>
        /// Layout: length, element tag, element type name, then length items that each carry their
        /// own tag.
        /// </summary>
        private Array ReadArray(object bean, PropertyInfo pInfo)
        {
            Array array;
            var len = this.ReadInt();
            var arrayType = this.ReadInt();
            string arrayTypeName = this.ReadString();
            // When the bean is itself an array, the element type comes from the property;
            // otherwise it comes from the stream's type name, or from the tag when the name is
            // empty.
            if (bean != null && bean.GetType().IsArray)
                array = Array.CreateInstance(pInfo.PropertyType.GetElementType(), len);
            else
                array = Array.CreateInstance(String.IsNullOrEmpty(arrayTypeName) ? BinarySerializationUtils.GetItemType(arrayType) : CreateType(arrayTypeName), len);
            // Items are read in order and placed at index i; each item's own tag decides how it is
            // read.
            for (int i = 0; i < len; i++)
            {
                var itemType = ReadInt();
                var item = ReadValue(itemType, bean, null);
                array.SetValue(item, i);
            }
            return (array);
        }

        /// <summary>
        /// For example, tag 10 with name "Foo" resolves through CreateType, while tag 10 with an
        /// empty name, or any other tag, goes to BinarySerializationUtils.GetItemType.
        /// </summary>
        private Type GetValueType(int type, string typeName)
        {
            return (type == 10 && !String.IsNullOrEmpty(typeName)) ? CreateType(typeName) : BinarySerializationUtils.GetItemType(type);
        }

        /// <summary>
        /// Prefers the declared property type so the assigned value matches the setter; it falls
        /// back to List&lt;T&gt; of the stream's item type. len is passed as the initial capacity,
        /// not as a count of items.
        /// </summary>
        protected virtual IList CreateCollection(int len, int itemsType, PropertyInfo pInfo, string itemTypeName)
        {
            IList list = null;
            // A non-generic property or a null pInfo (for example inside tuples or nested items)
            // always gives a List<T>.
            if (pInfo != null && pInfo.PropertyType.IsGenericType())
            {
                Type sType = pInfo.PropertyType.GetGenericTypeDefinition();
                if (typeof(IList).IsAssignableFrom(sType))
                {
                    Type sType2 = sType.MakeGenericType(pInfo.PropertyType.GetGenericArguments());
                    // Capacity is passed only when the closed type has an int constructor;
                    // otherwise the parameterless constructor is used.
                    if (sType2.GetConstructor(new Type[] { typeof(int) }) != null)
                        list = (IList)Activator.CreateInstance(sType2, len);
                    else
                        list = (IList)Activator.CreateInstance(sType2);
                }
                else
                    list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(GetValueType(itemsType, itemTypeName)), len);
            }
            else
                list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(GetValueType(itemsType, itemTypeName)), len);
            return (list);
        }
        
        /// <summary>
        /// Same header as ReadArray; every item is read with a null PropertyInfo, so nested
        /// collections fall back to the stream's type information.
        /// </summary>
        protected virtual IList ReadCollection(object bean, PropertyInfo pInfo)
        {
            IList list = null;
            var len = this.ReadInt();
            int arrayType = this.ReadInt();
            string arrayTypeName = this.ReadString();
            list = CreateCollection(len, arrayType, pInfo, arrayTypeName);
            for (int i = 0; i < len; i++)
            {
                int itemType = this.ReadInt();
                object item = ReadValue(itemType, bean, null);
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Header order is key tag, value tag, key type name, value type name, then entry count;
        /// each entry is a tagged key followed by a tagged value.
        /// </summary>
        private IDictionary ReadDictionary(object bean, PropertyInfo pInfo)
        {
            IDictionary map = null;
            int type = ReadInt();
            int mapValueType = ReadInt();
            string itemTypeName = ReadString();
            string mapValueTypeName = ReadString();
            int size = this.ReadInt();

            // With a generic target property, the property's own generic type is rebuilt and
            // created, and the stream's type information is ignored.
            if (bean != null && pInfo != null && pInfo.PropertyType.IsGenericType())
            {
                map = (IDictionary)Activator.CreateInstance(pInfo.PropertyType.GetGenericTypeDefinition().MakeGenericType(pInfo.PropertyType.GetGenericArguments()));
            }
            else
            {
                Type dicType = typeof(Dictionary<,>);
                Type ktype = String.IsNullOrEmpty(itemTypeName) ? BinarySerializationUtils.GetItemType(type) : CreateType(itemTypeName);
                Type vtype = String.IsNullOrEmpty(mapValueTypeName) ? BinarySerializationUtils.GetItemType(mapValueType) : CreateType(mapValueTypeName);

                // If the value type cannot be resolved, map stays null, but the entries are still
                // read below so the stream position stays correct for the next field.
                if (vtype != null)
                {
                    Type[] typeArgs = {ktype, vtype};
                    map = (IDictionary) Activator.CreateInstance(dicType.MakeGenericType(typeArgs));
                }
            }

            // Keys are added with Add, so a repeated key in the stream throws instead of
            // overwriting.
            for (int i = 0; i < size; i++)
            {
                int itemNameType = ReadInt();
                object name = ReadValue(itemNameType, bean, null);
                int memberType = ReadInt();
                object value = ReadValue(memberType, bean, null);
                if (map != null)
                    map.Add(name, value);
            }
            return (map);
        }

        /// <summary>
        /// Layout: class name, entry count, then for each entry a property name, a tag and a value,
        /// stored by name in FieldMap.
        /// </summary>
        private IFieldMap ReadFieldMap(object bean)
        {
            IFieldMap map = null;
            string mapName = ReadString();
            map = (IFieldMap) CreateInstance(mapName);
            if (map == null)
            {
                Log.Logger.error("Could not create fieldmap " + mapName);
                Log.Logger.error("Please add default constructor in your expression classes, see example below:");
            }
            // A null map still lets the loop consume its entries so the rest of the stream stays
            // aligned.
            Type mapClrType = (map != null)? map.GetType() : null;

            int size = ReadInt();
            for (int i = 0; i < size; i++)
            {
                string propName = ReadString();
                int memberType = ReadInt();
                // The property lookup only supplies type hints to ReadValue; values are stored in
                // FieldMap, not set through the property.
                PropertyInfo domainPropInfo = (mapClrType == null) ? null : ReadProperty(mapClrType, propName);
                object value = ReadValue(memberType, bean, domainPropInfo);
                if (map != null)
                    map.FieldMap[propName] = value;
            }
            return (map);
        }

        /// <summary>
        /// A null target makes a delegate over a static method; an ArgumentException from a
        /// mismatched signature is logged with the type names and rethrown.
        /// </summary>
        public static Delegate ToDelegate(MethodInfo mi, Type delegateType, object target)
        {
            if (mi == null)
                throw new ArgumentNullException("mi");

            try
            {
                return target == null ? mi.CreateDelegate(delegateType) : mi.CreateDelegate(delegateType, target);
            }
            catch (ArgumentException)
            {
                Log.Logger.error("Error in " + delegateType.FullName + " in class " + target?.GetType().FullName);
                throw;
            }
        }

        /// <summary>
        /// Reads a type name and a method name, then binds the method to a delegate of the
        /// property's type. For actions, the stream may also carry a value for the target's Bean
        /// property.
        /// </summary>
        private Delegate ReadDelegate(bool isAction, object bean, PropertyInfo pInfo)
        {
            string clazz = ReadString();
            string method = ReadString();

            // Type.GetType returns null for a name it cannot resolve, and in that case no delegate
            // is produced and nothing more is read.
            if (clazz == null || method == null) return (null);

            Type t = Type.GetType(clazz);
            if (t == null) return (null);

            MethodInfo mi = t.GetMethod(method);
            
            if(mi == null)
                throw new ArgumentNullException("Could not find method: " + method);
            
            object targetObject = null;
            // Instance methods need a target, so one is created through the parameterless
            // constructor, and that constructor must exist.
            if (!mi.IsStatic)
            {
                try
                {
                    targetObject = Activator.CreateInstance(t);
                }
                catch (Exception e)
                {
                    Log.Logger.error("Unable to call Activator.CreateInstance(" + t.FullName + ")");
                    Log.Logger.error(e);
                    throw;
                }
            }

            // pInfo supplies the delegate type, so this path requires a property context.
            Delegate converter = (targetObject == null) ? mi.CreateDelegate(pInfo.PropertyType) : mi.CreateDelegate(pInfo.PropertyType, targetObject);
            if (isAction)
            {
                try
                {
                    pInfo = t.GetProperty("Bean");
                    if (pInfo != null)
                    {
                        // The extra tagged value is read only when the target type has a Bean
                        // property, so the writer must have followed the same rule.
                        var depth = ReadInt();
                        object obj = ReadValue(depth, null, null);
                        pInfo.SetValue(targetObject, obj, null);
                    }
                }
                catch (ArgumentException)
                {
                    Log.Logger.error("Error in " + t.FullName + " when setting Bean in " + (targetObject != null ? targetObject.GetType().FullName : targetObject) + "");
                    throw;
                }
            }
            return (converter);
        }

        protected virtual Type CreateType(string name)
        {
            return BinarySerializationUtils.ConvertStringToType(name);
        }

        /// <summary>
        /// Static cache shared by all instances, keyed by type and then member name. It is guarded
        /// by the lock in ReadProperty.
        /// </summary>
        static Dictionary<Type, Dictionary<string, PropertyInfo>> pathMap = new Dictionary<Type, Dictionary<string, PropertyInfo>>();

        private PropertyInfo ReadProperty(Type pType, string jsonName)
        {
            lock (pathMap)
            {
                Dictionary<string, PropertyInfo> propertyMap = null;
                if (!pathMap.TryGetValue(pType, out propertyMap))
                {
                    propertyMap = new Dictionary<string, PropertyInfo>();
                    pathMap.Add(pType, propertyMap);
                }

                PropertyInfo cachedInfo = null;
                if (!propertyMap.TryGetValue(jsonName, out cachedInfo))
                {
                    cachedInfo = pType.GetProperty(jsonName);
                    // A null lookup result is cached as well, so a name the type lacks is looked
                    // up by reflection only once.
                    propertyMap.Add(jsonName, cachedInfo);
                }
                return (cachedInfo);
            }
        }

        /// <summary>
        /// Returns null instead of throwing for an unknown class, and records the message so
        /// Deserialize can report it later.
        /// </summary>
        protected virtual object CreateInstance(string className)
        {
            var t = CreateType(className);
            if (t == null)
            {
                Log.Logger.error("Class not found: " + className);
                errors += "<br/>" + MApplication.Translate("For developers:", "Class '" + className + "' not found !<br/>");
                return null;
            }
            
            return Activator.CreateInstance(t);
        }

        /// <summary>
        /// Layout: optional tag 10, class name, member count, then for each member a name, a tag
        /// and a value.
        /// </summary>
        protected virtual object DeserializeObject(bool readItemType)
        {
            Type type = null;
            object obj;

            // Nested objects reach this method through ReadValue after their tag is already
            // consumed, so only the root reads the tag here.
            if (readItemType)
            {
                int it = ReadInt();
                if (10 != it)
                    return null;
            }
            string jsonClassName = ReadString();
            obj = CreateInstance(jsonClassName);

            if (obj == null)
            {
                Log.Logger.error("Not creating deserializing JSON field as no target instance: " + jsonClassName);
                Log.Logger.error("Serialized field will be null. Please import corresponding JAR before trying again");
            }
            else
            {
                type = obj.GetType();
            }

            // Change notifications are turned off while properties are set one by one and turned
            // back on after the last member.
            BindableBase bean = obj as BindableBase;
            if (bean != null)
                bean.IsPropertyChangedDisabled = true;

            var count = ReadInt();
            for (int i = 0; i < count; i++)
            {
                var jsonName = this.ReadString();
                try
                {
                    var memberType = ReadInt();
                    // Once the class cannot be created, type stays null, so every member is read
                    // and thrown away and the method returns null.
                    PropertyInfo pInfo =  (type == null)? null : ReadProperty(type, jsonName);
                    if (pInfo == null)
                    {
                        // Activity beans have properties like storebundles or objectTag in store documents that are not available on strongly
                        // typed beans. We need to deserialize these fields too in case read the entire store data correctly.
                        ReadValue(memberType, null, null);
                        continue;
                    }

                    object propObj = ReadValue(memberType, obj, pInfo);

                    // Read-only properties still have their value read, which keeps the stream
                    // aligned, but the value is not assigned.
                    if (pInfo.CanWrite)
                        pInfo.SetValue(obj, propObj, null);
                }
                catch (Exception e)
                {
                    Log.Logger.error(e);
                    throw new Exception("Could not read field '" + jsonClassName + "' member: " + jsonName + ". Is getter/setter missing?", e);
                }
            }

            if (bean != null)
                bean.IsPropertyChangedDisabled = false;

            return obj;
        }

        /// <summary>
        /// Same layout as DeserializeObject with tag 15, but members are matched to public fields
        /// through GetField instead of properties.
        /// </summary>
        protected virtual Object DeserializeTuple(bool readItemType)
        {
            Type type = null;
            Object obj;
            
            if (readItemType)
            {
                int it = ReadInt();
                if (15 != it)
                    return null;
            }
            string jsonClassName = ReadString();
            
            obj = CreateInstance(jsonClassName);

            if (obj == null)
            {
                Log.Logger.error("Not creating deserializing JSON field as no target instance: " + jsonClassName);
                Log.Logger.error("Serialized field will be null. Please import corresponding JAR before trying again");
            }
            else
            {
                type = obj.GetType();
            }
            
            BindableBase bean = obj as BindableBase;
            if(bean != null)
                bean.IsPropertyChangedDisabled = true;
            int count = ReadInt();
            for (var i = 0; i < count; i++)
            {
                var jsonName = this.ReadString();
                try
                {
                    var memberType = ReadInt();
                    // Field lookups are not cached, unlike the property lookups in ReadProperty.
                    FieldInfo pInfo = (type == null) ? null : type.GetField(jsonName);

                    if (pInfo == null)
                    {
                        // Activity beans have properties like storebundles or objectTag in store documents that are not available on strongly
                        // typed beans. We need to deserialize these fields too in case read the entire store data correctly.
                        ReadValue(memberType, null, null);
                        continue;
                    }

                    // No property context is passed, so collections and dictionaries inside tuples
                    // take their types from the stream alone.
                    var propObj = ReadValue(memberType, null, null);

                    pInfo.SetValue(obj, propObj);
                }
                catch (Exception e)
                {
                    Log.Logger.error(e);
                    throw new Exception("Could not read tuple '" + jsonClassName + "' member: " + jsonName + ". Is getter/setter missing?", e);
                }
            }
            if(bean != null)
                bean.IsPropertyChangedDisabled = false;
            return obj;
        }

        /// <summary>
        /// Central dispatch from the stored tag to its reader; tag 0 stands for null and reads no
        /// further bytes. bean and pInfo are passed down only to readers that use the target
        /// property to choose a type.
        /// </summary>
        private object ReadValue(int valueType, object bean, PropertyInfo pInfo)
        {
            switch (valueType)
            {
                case 0:
                    return null;
                case 10:
                    return DeserializeObject(false);
                case 15:
                    return DeserializeTuple(false);
                case 20:
                    return ReadBool();
                case 30:
                    return ReadInt();
                case 32:
                    return ReadIntArray();
                case 40:
                    return ReadDateTime();
                case 50:
                    return ReadDouble();
                case 60:
                    return ReadDecimal();
                case 70:
                    return ReadString();
                case 80:
                    return ReadDate();
                case 81:
                    // The DateTime is marked as UTC before wrapping, so the result always has a
                    // zero offset.
                    return new DateTimeOffset(DateTime.SpecifyKind(ReadDate(), DateTimeKind.Utc));
                case 90:
                    return ReadCollection(bean, pInfo);
                case 100:
                    return ReadArray(bean, pInfo);
                case 110:
                    return ReadBytes();
                case 120:
                    return ReadDictionary(bean, pInfo);
                case 130:
                    return ReadFieldMap(bean);
                case 99999:
                    return ReadDelegate(false, bean, pInfo);
                case 9998:
                    return ReadDelegate(true, bean, pInfo);
            }
            return null;
        }
        #endregion
    }
}
