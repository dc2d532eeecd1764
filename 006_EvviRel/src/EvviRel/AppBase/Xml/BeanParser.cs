/*
 * Turns an XML bean document into a live object graph by reflection. The root <bean class="...">
 * element names a type, which is resolved first through JavaBeanMapping.Java2CSType and then by
 * searching the exported types of the application's assemblies. The type is instantiated and each
 * direct <property> child is written to the matching public property. FillInProperties sends
 * arrays, lists and maps to their own fillers, while ReadProperty handles scalars, enums,
 * delegates and nested beans, calling back into Read for each nested bean. Change notifications on
 * BindableBase objects are switched off while their properties are being filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using EvviRel.AppBase.Communication.CommunicationChannel;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;
using Newtonsoft.Json;

namespace EvviRel.AppBase.Xml
{
    /// <summary>
    /// Keeps no state. Parse and ParseAsync are the only public ways in; all other members are
    /// recursive helpers working on one element at a time.
    /// </summary>
    public class BeanParser
    {
        /// <summary>
        /// The constructor is private, so instances come only from Instance.
        /// </summary>
        private BeanParser()
        {
        }

        /// <summary>
        /// Hands out a new parser on every access, so separate parses never share a parser object.
        /// </summary>
        private static BeanParser Instance
        {
            get { return new BeanParser(); }
        }

        /// <summary>
        /// Wraps the raw stream in XmlSanitizingStream before the XML is loaded. Returns null when
        /// the root element is not &lt;bean&gt; or its class cannot be resolved.
        /// </summary>
        public static IBean Parse(Stream instream)
        {
            XmlSanitizingStream xmlSanitizingStream = new XmlSanitizingStream(instream);
            return Instance.ParseBean(xmlSanitizingStream);
        }

        /// <summary>
        /// Runs the synchronous Parse on the thread pool. The token stops the work only if it is
        /// cancelled before the task starts; a parse already under way runs to the end.
        /// </summary>
        public static async Task<IBean> ParseAsync(CancellationToken ct, Stream instream)
        {
            return await Task.Run(() => Parse(instream), ct);
        }

        /// <summary>
        /// Element("bean") looks only at the document root, so a root element with any other name
        /// gives null rather than a search deeper in the tree.
        /// </summary>
        private IBean ParseBean(string str)
        {
            XElement element = XDocument.Parse(str).Element("bean");
            if (element == null)
            {
                return null;
            }

            return (IBean)Read(element);
        }

        private IBean ParseBean(StreamReader reader)
        {
            XElement element = XDocument.Load(reader).Element("bean");
            if (element == null)
            {
                return null;
            }

            return (IBean)Read(element);
        }

        /// <summary>
        /// Walks the inheritance chain of the running application object and searches the public
        /// exported types of each ancestor's assembly for an exact FullName match. The loop stops
        /// before System.Object, so the core library is never searched. If the application class
        /// derives from a base class in another assembly, both assemblies are searched, the derived
        /// one first. Returns null when no type matches.
        /// </summary>
        private static Type GetType(string typename)
        {
            var type = MApplication.Instance.GetType();
            do
            {
                foreach (var t in type.GetAssembly().ExportedTypes)
                {
                    if(t.FullName == typename)
                        return t;
                }
                type = type.GetBaseType();
            } while (type != null && type != typeof(object));
            return null;
        }

        /// <summary>
        /// True only when the candidate lives in one of the assemblies on the application's
        /// inheritance chain. ReadProperty uses it to limit which classes a delegate may be bound
        /// from.
        /// </summary>
        private static bool IsApplicationType(Type candidate)
        {
            var type = MApplication.Instance.GetType();
            do
            {
                if (type.GetAssembly() == candidate.GetAssembly())
                    return true;
                type = type.GetBaseType();
            } while (type != null && type != typeof(object));
            return false;
        }

        /// <summary>
        /// Returns null when the class attribute is missing, empty or the literal "null". A type
        /// from the mapping table is used first; exceptions from the assembly search are swallowed
        /// and turned into null. The resolved type needs a public parameterless constructor,
        /// because Activator.CreateInstance is called without arguments.
        /// </summary>
        private object Read(XElement beanElement)
        {
            XAttribute install = beanElement.Attribute("class");
            if (install == null)
            {
                return null;
            }

            object obj = null;
            string clsStr = install.Value;
            if (string.IsNullOrEmpty(clsStr) || clsStr.Equals("null"))
            {
                return null;
            }
            Type cls = JavaBeanMapping.Java2CSType(clsStr);
            if (cls == null)
            {
                try
                {
                    cls = GetType(clsStr);    
                }
                catch (Exception)
                {
                    return null;
                }
            }
            if (cls == null)
            {
                // An unresolved class is reported to the user as an error message and logged, and
                // the bean then comes back as null instead of an exception being thrown.
                MApplication.Instance.ShowMessage(MApplication.Translate("ClassNotFoundError", "ClassNotFoundError"), 
                    MApplication.Translate("ClassNotFoundError_message_s_cannot_be_resolved", "ClassNotFoundError_message_s_cannot_be_resolved",
                        clsStr
                        ), MessageType.Error);
                Logger.error("Class not found " + clsStr);
                return null;
            }
            obj = Activator.CreateInstance(cls);
            BindableBase bindable = obj as BindableBase;

            // Suppresses change notifications so that filling many properties does not raise an
            // event for each one; they are switched back on once all properties are set.
            if (bindable != null)
            {
                bindable.IsPropertyChangedDisabled = true;
            }
            // Only direct <property> children are read; other child elements of the bean are
            // ignored.
            foreach (var element in beanElement.Elements("property"))
            { 
                FillInProperties(cls, obj, element);
            }

            if (bindable != null)
            {
                bindable.IsPropertyChangedDisabled = false;
            }

            return obj;
        }

        /// <summary>
        /// The property name comes from the name attribute. Missing, unknown or read-only
        /// properties are skipped without any error, so extra properties in the XML are tolerated.
        /// The array test must come before the list test: arrays implement IList, so with the tests
        /// the other way round an int[] property would be sent to FillInList.
        /// </summary>
        private void FillInProperties(Type cls, object bean, XElement element)
        {
            XAttribute name1 = element.Attribute("name");
            XAttribute type = element.Attribute("type");

            string name = name1 == null ? null : name1.Value;
            PropertyInfo pi = name == null ? null : cls.GetProperty(name);
            if (pi == null)
                return;
            if (!pi.CanWrite)
                return;

            if (pi.PropertyType.IsArray || (type != null && "Array".Equals(type.Value)))
            {
                FillInArray(bean, pi, element);
                return;
            }

            if (typeof(IList).IsAssignableFrom(pi.PropertyType) || (type != null && "List".Equals(type.Value)))
            {
                FillInList(bean, pi, element);
                return;
            }

            if (type != null && "HashMap".Equals(type.Value))
            {
                // A map is built only when there is no nil attribute or when its value is exactly
                // "null"; any other nil value leaves the property as it was.
                if (element.Attribute("nil") != null && !"null".Equals(element.Attribute("nil").Value))
                    return;

                Dictionary<string, string> map = new Dictionary<string, string>();

                foreach (var item in element.Elements("entry"))
                {
                    // Dictionary.Add throws on a duplicate key, and an entry without a key
                    // attribute throws when its Value is read. The property must accept a
                    // Dictionary<string, string>, or SetValue throws.
                    map.Add(item.Attribute("key").Value, item.Value);
                }
            
                pi.SetValue(bean, map, null);
                return;
            }

            // Failures are logged with the property name and the element, then rethrown. Read has
            // no handler of its own, so one bad property stops the whole parse.
            try
            {
                ReadProperty(bean, pi, element);
            }
            catch (Exception ex)
            {
                Logger.error("Failed to assign property to " + pi.Name + " in " + element);
                Logger.error(ex);
                throw;
            }
        }

        /// <summary>
        /// Same flow as FillInProperties, but the name comes from the field attribute, type "items"
        /// selects the array path and "Array" selects the list path. Here the map branch builds a
        /// dictionary only when nil is "null".
        /// </summary>
        private void FillInProperties2(Type cls, object bean, XElement element)
        {
            XAttribute name1 = element.Attribute("field");
            XAttribute type = element.Attribute("type");

            string name = name1 == null ? null : name1.Value;
            PropertyInfo pi = name == null ? null : cls.GetProperty(name);
            if (pi == null)
                return;
            if (!pi.CanWrite)
                return;

            if (pi.PropertyType.IsArray || "items".Equals(type.Value))
            {
                FillInArray(bean, pi, element);
                return;
            }

            if (typeof(IList).IsAssignableFrom(pi.PropertyType) || "Array".Equals(type.Value))
            {
                FillInList(bean, pi, element);
                return;
            }

            if ("HashMap".Equals(type.Value))
            {
               if(!"null".Equals(element.Attribute("nil").Value))
                   return;

                Dictionary<string, string> map = new Dictionary<string, string>();

                foreach (var item in element.Elements("entry"))
                {
                    map.Add(item.Attribute("key").Value, item.Value);
                }
            
                pi.SetValue(bean, map, null);
                return;
            }
            
            try
            {
                ReadProperty(bean, pi, element);
            }
            catch (Exception ex)
            {
                Logger.error("Failed to assign property to " + pi.Name + " in " + element);
                Logger.error(ex);
                throw;
            }
        }


        /// <summary>
        /// Text that is empty with no child elements leaves the property at its current value.
        /// Otherwise the branch is chosen by the declared property type, in this order: bool,
        /// numbers, DateTime, string, enum, delegate, then the generic fallback. Numbers are parsed
        /// with NumberStyles.Any under the invariant culture, so "1,234" gives 1234 and surrounding
        /// whitespace is accepted.
        /// </summary>
        private void ReadProperty(object bean, PropertyInfo pi, XElement element)
        {
            if (string.IsNullOrEmpty(element.Value))
            {
                if (element.HasElements == false)
                {
                    return;
                }
            }

            Type type0 = pi.PropertyType;
            if (typeof(bool).IsAssignableFrom(type0) || typeof(bool?).IsAssignableFrom(type0))
            {
                // bool.Parse accepts "true" or "false" in any letter case; any other text throws
                // FormatException.
                pi.SetValue(bean, bool.Parse(element.Value), null);
                return;
            }
            else if (typeof(int).IsAssignableFrom(type0))
            {
                pi.SetValue(bean, int.Parse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture), null);
                return;
            }
            else if (typeof(int).IsAssignableFrom(type0))
            {
                pi.SetValue(bean, int.Parse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture), null);
                return;
            }
            else if (typeof(int?).IsAssignableFrom(type0))
            {
                pi.SetValue(bean, int.Parse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture), null);
                return;
            }
            else if (typeof(decimal).IsAssignableFrom(type0))
            {
                pi.SetValue(bean, decimal.Parse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture),
                    null);
                return;
            }
            else if (typeof(long).IsAssignableFrom(type0))
            {
                pi.SetValue(bean, long.Parse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture), null);
                return;
            }
            else if (typeof(long?).IsAssignableFrom(type0))
            {
                pi.SetValue(bean, long.Parse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture), null);
                return;
            }
            else if (typeof(double).IsAssignableFrom(type0))
            {
                pi.SetValue(bean, double.Parse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture),
                    null);
                return;
            }
            else if (typeof(double?).IsAssignableFrom(type0))
            {
                pi.SetValue(bean, double.Parse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture),
                    null);
                return;
            }
            else if (typeof(DateTime).IsAssignableFrom(type0) || typeof(DateTime?).IsAssignableFrom(type0))
            {
                // The text is a count of milliseconds converted by DateTimeUtils.FromJavaMillis. A
                // negative value such as "-1" leaves the property unset.
                long time2 = long.Parse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture);
                DateTime time = DateTimeUtils.FromJavaMillis(time2);
                if (time2 < 0)
                {
                    return;
                }
                pi.SetValue(bean, time, null);
                return;
            }

            if (typeof(string).IsAssignableFrom(type0) || typeof(string).IsAssignableFrom(type0))
            {
                // String values are HTML-decoded before assignment.
                string strValue = MWebUtility.HtmlDecode(element.Value);
                if (pi.CanWrite == false)
                {
                    return;
                }
                pi.SetValue(bean, strValue, null);
                return;
            }
            else if (type0.IsEnum)
            {
                // Enum.ToObject treats the number as the enum's underlying value, not its position
                // in the declaration, and does not check that the value is defined. For example,
                // "2" becomes whatever member has the value 2, or an unnamed value if none does.
                int ordinal = int.Parse(element.Value, NumberStyles.Any, CultureInfo.InvariantCulture);

                object obj = Enum.ToObject(type0, ordinal);

                pi.SetValue(bean, obj, null);
                return;
            }
            else if (typeof(Delegate).IsAssignableFrom(type0))
            {
                // A delegate is rebuilt from delegate_classname and delegate_method. Without both
                // attributes nothing is assigned. Type.GetType needs an assembly-qualified name
                // unless the type lives in the calling assembly or the core library, and classes
                // outside the application assemblies are skipped.
                XAttribute d_classname = element.Attribute("delegate_classname");
                XAttribute d_method = element.Attribute("delegate_method");

                if (d_classname != null && d_method != null)
                {
                    Type d_class = Type.GetType(d_classname.Value);
                    if (d_class == null || !IsApplicationType(d_class))
                    {
                        return;
                    }
                    // The method is looked up by name only, so an overloaded name raises
                    // AmbiguousMatchException.
                    MethodInfo methodInfo = d_class.GetMethod(d_method.Value);
                    object invocation_target = null;
                    // An instance method gets a new instance of its class as the delegate target;
                    // a static method is bound with no target.
                    if (methodInfo.IsStatic == false)
                    {
                        try
                        {
                            invocation_target = Activator.CreateInstance(d_class);
                        }
                        catch (Exception ex)
                        {
                            Logger.error("Failed to instantiate class " + d_class.FullName);
                            Logger.error(ex);
                            throw;
                        }
                    }

                    Delegate del = ToDelegate(methodInfo, type0, invocation_target);
                    pi.SetValue(bean, del, null);

                    // After the delegate is assigned, a delegate_valueid property on the target's
                    // class, if it exists, is filled from the nested <delegate_valueid><item>
                    // bean.
                    pi = d_class.GetProperty("delegate_valueid");
                    var delFuncValId = element.Element("delegate_valueid");
                    if (pi != null && delFuncValId != null)
                    {
                        var value = Read(delFuncValId.Element("item"));
                        pi.SetValue(invocation_target, value, null);
                    }
                }
            }
            else
            {
                // Other property types are handled here. A type attribute of Array or List routes
                // to the collection fillers. A child <item> element, which itself carries the
                // class attribute, is read as a nested bean. A type of "item" with no such child
                // assigns nothing.
                XAttribute type = element.Attribute("type");
                if (type != null && type.Value == "Array")
                {
                    FillInArray(bean, pi, element);
                    return;
                }
                else if (type != null && type.Value == "List")
                {
                    FillInList(bean, pi, element);
                    return;
                }
                else if (element.Element("item") != null || (type != null && type.Value == "item"))
                {
                    XElement item = element.Element("item");
                    if(item != null)
                    {
                        object value = Read(item);
                        pi.SetValue(bean, value, null);
                        return;
                    }
                }
                else
                {
                    // Convert.ChangeType needs an IConvertible target type. A null format provider
                    // means the current culture is used, unlike the invariant parsing of the
                    // numeric branches above.
                    object value = Convert.ChangeType(element.Value, type0, null);
                    pi.SetValue(bean, value, null);
                }
            }
        }

        /// <summary>
        /// Binds the delegate to target when one is given, and otherwise creates it from the method
        /// alone. A signature mismatch is logged with the delegate type and then rethrown as the
        /// ArgumentException.
        /// </summary>
        public static Delegate ToDelegate(MethodInfo mi, Type delegateType, object target) 
        {
          if (mi == null)
          {
                throw new ArgumentNullException("mi");
            }
          try
          {
            return target != null ? mi.CreateDelegate(delegateType, target) : mi.CreateDelegate(delegateType);
          }
          catch (ArgumentException )
          {
              Logger.error("Failed to create delegate " + delegateType.FullName + " for " + (target == null ? null : target.GetType().FullName));
            throw;
          }
        }

        /// <summary>
        /// An existing list is reused, so parsed items are appended to its current contents. A new
        /// list is created only when the first &lt;item&gt; appears, and items without a type
        /// attribute are skipped. Tags: "bean" reads a nested &lt;bean&gt;, "Date" is milliseconds,
        /// "java.lang.String" is the raw text with no HTML decoding, "Integer" and "Boolean" are
        /// parsed, and any other tag throws.
        /// </summary>
        private void FillInList(object bean, PropertyInfo pi, XElement element)
        {
            IList list = (IList)pi.GetValue(bean, null);
            foreach (var item in element.Elements("item"))
            {
                if (list == null)
                    list = GetAutoList(pi);
                XAttribute type = item.Attribute("type");
                if (type != null)
                {
                    string type_type = type.Value;
                    switch (type_type)
                    {
                        case "bean":
                            list.Add(Read(item.Element("bean")));
                            break;

                        case "Date":
                            {
                                DateTime time = DateTimeUtils.FromJavaMillis(long.Parse(item.Value, NumberStyles.Any, CultureInfo.InvariantCulture));
                                list.Add(time);
                                break;
                            }
                        case "java.lang.String":

                            list.Add(item.Value);
                            break;

                        case "Integer":
                            list.Add(int.Parse(item.Value));
                            break;

                        case "Boolean":
                            list.Add(Boolean.Parse(item.Value));
                            break;

                        default:
                            {
                                throw new Exception("Failed to deserialize bean value of " + type_type);
                            }
                    }
                }
            }
            // Always written back, so a property that held null and had no items is set to null
            // again.
            pi.SetValue(bean, list, null);
        }

        /// <summary>
        /// Type "base64" decodes the element text into byte[]. Type "int" parses comma-separated
        /// integers, skipping empty segments, so "1,,2," gives [1, 2]; len is only a capacity hint,
        /// and a segment that is not an integer throws. Anything else is read as nested
        /// &lt;bean&gt; children.
        /// </summary>
        private void FillInArray(object bean, PropertyInfo pi, XElement element)
        {
            IList list = (IList)pi.GetValue(bean, null);
            XAttribute type = element.Attribute("type");
            if (type != null)
            {
                if (type.Value == "base64")
                {
                    byte[] bytes = Convert.FromBase64String(element.Value);
                    pi.SetValue(bean, bytes, null);
                    return;
                }

                if (type.Value == "int")
                {
                    XAttribute lenAttr = element.Attribute("len");
                    List<int> intList;
                    int capacity;
                    if (lenAttr != null && !string.IsNullOrEmpty(lenAttr.Value))
                        intList = int.TryParse(lenAttr.Value, out capacity) ? new List<int>(capacity) : new List<int>();
                    else
                        intList = new List<int>();

                    string[] parts = element.Value.Split(new[] { ',' }, StringSplitOptions.None);

                    foreach (var item in parts)
                    {
                        if (string.IsNullOrEmpty(item))
                            continue;

                        if (int.TryParse(item, out var iv))
                        {
                            intList.Add(iv);
                            continue;
                        }
                        throw new Exception("Failed to parse xml element: " + element);
                    }

                    int[] array = intList.ToArray();
                    pi.SetValue(bean, array, null);
                    return;
                }
            }

            // The list is created on the first child bean, using len as a size when it is present.
            // An existing value is appended to rather than replaced.
            foreach (var item in element.Elements("bean"))
            {
                if (list == null)
                {
                    XAttribute lenAttr = element.Attribute("len");
                    Logger.info("Creating list for " + bean.GetType().FullName + " property " + pi.Name);
                    if (lenAttr != null)
                        list = GetAutoList(pi, int.Parse(lenAttr.Value));
                    else
                        list = GetAutoList(pi);
                }
                object value = Read(item);
                if (list != null)
                    list.Add(value);
            }
            // When the property is an array but the collected list is not, the values are copied
            // into an array of the right type. For example, a Foo[] property filled through
            // List<object> becomes a Foo[] of the same length; CopyTo throws if an element cannot
            // be cast.
            if (list != null && pi.PropertyType.IsArray && !pi.PropertyType.IsInstanceOfType(list))
            {
                Array typedArray = Array.CreateInstance(pi.PropertyType.GetElementType(), list.Count);
                list.CopyTo(typedArray, 0);
                pi.SetValue(bean, typedArray, null);
                return;
            }
            pi.SetValue(bean, list, null);
        }

        /// <summary>
        /// A generic property type is rebuilt from its definition and arguments, so List&lt;Foo&gt;
        /// gives a new List&lt;Foo&gt;. Interfaces such as IList&lt;Foo&gt; cannot be instantiated,
        /// so they fall back to List&lt;object&gt;, as do non-generic types such as arrays.
        /// </summary>
        private IList GetAutoList(PropertyInfo pi)
        {
            if (pi.PropertyType.IsGenericType == false)
                return new List<object>();
            try
            {
                return (IList)Activator.CreateInstance(
                    pi
                        .PropertyType.GetGenericTypeDefinition()
                        .MakeGenericType(pi.PropertyType.GetGenericArguments())
                );
            }
            catch (Exception)
            {
                return new List<object>();
            }
        }

        /// <summary>
        /// There is no generic-type check here, so for an array such as Foo[]
        /// GetGenericTypeDefinition throws and the fallback List&lt;object&gt;(size) is used. With
        /// len="3" that is a list with capacity 3; the size is used only on this fallback path.
        /// </summary>
        private IList GetAutoList(PropertyInfo pi, int size)
        {
            try
            {
                return (IList)Activator.CreateInstance(
                    pi
                        .PropertyType.GetGenericTypeDefinition()
                        .MakeGenericType(pi.PropertyType.GetGenericArguments())
                );
            }
            catch (Exception)
            {
                return new List<object>(size);
            }
        }
    }
}
