/*
 * Serialize keeps the destination in a field, opens an XmlWriter over the caller's stream and
 * writes one root bean. WriteBean, WriteProperty and WriteListItem call one another to go down
 * into nested beans, arrays and lists, and Included checks the stored destination at every level
 * to leave out transient properties. Because the destination is shared instance state, one
 * instance must not serialize two beans at the same time.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Serialization;
using EvviRel.AppBase.Utilities;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.Xml
{
	/// <summary>
	/// Writes a bean as the XML that BeanParser reads: &lt;bean class="..."&gt; with one
	/// &lt;property name="..."&gt; per readable and writable property. Scalars are text (dates as Java
	/// milliseconds, enums as their number, strings HTML-encoded), a nested bean is an &lt;item&gt;
	/// element, lists are type="List" with typed &lt;item&gt;s, byte arrays type="base64", int arrays
	/// type="int", other arrays &lt;bean&gt; elements, string maps type="HashMap" entries. Properties
	/// marked transient for the destination are left out.
	/// </summary>
	public class BeanSerializer
	{
		private SerlializationDestination destination;

		public void Serialize(IBean bean, Stream stream, SerlializationDestination destination)
		{
			this.destination = destination;
			// UTF-8 is written without a byte order mark, and CloseOutput false leaves the
			// caller's stream open after the writer is disposed at the end of the using block.
			var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = false };
			using (var writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartDocument();
				WriteBean(writer, "bean", bean);
				writer.WriteEndDocument();
			}
		}

		private void WriteBean(XmlWriter writer, string elementName, object bean)
		{
			writer.WriteStartElement(elementName);
			// A null bean still gets an element, with class "null" and no properties.
			writer.WriteAttributeString("class", bean == null ? "null" : ClassName(bean));
			if (bean != null)
			{
				foreach (var pi in bean.GetType().GetProperties().Where(Included))
					WriteProperty(writer, pi, pi.GetValue(bean, null));
			}
			writer.WriteEndElement();
		}

		private static string ClassName(object bean)
		{
			// The class name is taken first from the bean's own Java name, then from the type
			// mapping, then from the full C# type name.
			return (bean as IBean)?.getJavaEntityClassName() ?? JavaBeanMapping.CS2JavaType(bean.GetType()) ?? bean.GetType().FullName;
		}

		private bool Included(PropertyInfo pi)
		{
			// Only readable, writable properties without index parameters are written.
			if (!pi.CanRead || !pi.CanWrite || pi.GetIndexParameters().Length > 0)
				return false;
			// Each transient flag counts only for its own destination; for example, a property
			// marked only CommTransient is still written for Db.
			return !pi.GetCustomAttributesCommon(typeof(TransientAttribute), true).Cast<TransientAttribute>()
				.Any(a => (a.CommTransient && destination == SerlializationDestination.Comm)
				          || (a.DBTransient && destination == SerlializationDestination.Db));
		}

		private void WriteProperty(XmlWriter writer, PropertyInfo pi, object value)
		{
			// Null and delegate values leave no element at all, not even an empty property.
			if (value == null || value is Delegate)
				return;
			writer.WriteStartElement("property");
			writer.WriteAttributeString("name", pi.Name);
			// The order of these checks matters: byte and int arrays are also Arrays, and arrays
			// also implement IList, so the more specific cases must come first.
			if (value is byte[] bytes)
			{
				writer.WriteAttributeString("type", "base64");
				writer.WriteString(Convert.ToBase64String(bytes));
			}
			else if (value is int[] ints)
			{
				writer.WriteAttributeString("type", "int");
				writer.WriteAttributeString("len", ints.Length.ToString(CultureInfo.InvariantCulture));
				// For example, {1, 2, 3} gives len="3" and the text "1,2,3".
				writer.WriteString(string.Join(",", ints.Select(i => i.ToString(CultureInfo.InvariantCulture))));
			}
			else if (value is Array array)
			{
				writer.WriteAttributeString("type", "Array");
				writer.WriteAttributeString("len", array.Length.ToString(CultureInfo.InvariantCulture));
				foreach (var item in array)
					WriteBean(writer, "bean", item);
			}
			else if (value is IDictionary map)
			{
				writer.WriteAttributeString("type", "HashMap");
				writer.WriteAttributeString("nil", "null");
				foreach (DictionaryEntry entry in map)
				{
					writer.WriteStartElement("entry");
					writer.WriteAttributeString("key", Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					// Keys and values are written as invariant text, and a null value becomes
					// empty text.
					writer.WriteString(Convert.ToString(entry.Value, CultureInfo.InvariantCulture) ?? "");
					writer.WriteEndElement();
				}
			}
			else if (value is IList list)
			{
				writer.WriteAttributeString("type", "List");
				foreach (var item in list)
					WriteListItem(writer, item);
			}
			else if (IsScalar(value))
			{
				writer.WriteString(Scalar(value));
			}
			else
			{
				WriteBean(writer, "item", value);
			}
			writer.WriteEndElement();
		}

		private void WriteListItem(XmlWriter writer, object item)
		{
			if (item == null)
				return;
			writer.WriteStartElement("item");
			if (item is string s)
			{
				writer.WriteAttributeString("type", "java.lang.String");
				writer.WriteString(s);
			}
			else if (item is int || item is bool || item is DateTime)
			{
				// Only these three value types get a typed item; any other item, including other
				// numbers, is written as a nested bean.
				writer.WriteAttributeString("type", item is int ? "Integer" : item is bool ? "Boolean" : "Date");
				writer.WriteString(Scalar(item));
			}
			else
			{
				writer.WriteAttributeString("type", "bean");
				WriteBean(writer, "bean", item);
			}
			writer.WriteEndElement();
		}

		private static bool IsScalar(object value)
		{
			// IsPrimitive covers the remaining built-in numbers and char, and decimal is listed
			// separately because it is not primitive.
			return value is string || value is bool || value is DateTime || value is Enum || value.GetType().IsPrimitive || value is decimal;
		}

		private static string Scalar(object value)
		{
			switch (value)
			{
				case string s:
					// Property strings are HTML-encoded before XmlWriter applies its own escaping.
					return MWebUtility.HtmlEncode(s);
				case bool b:
					return b ? "true" : "false";
				case DateTime dt:
					return dt.ToJavaMillis().ToString(CultureInfo.InvariantCulture);
				case Enum e:
					// An enum is written as its underlying number, so a member with value 2 gives
					// "2".
					return Convert.ToInt32(e).ToString(CultureInfo.InvariantCulture);
				default:
					// The invariant culture keeps a decimal point, so 1.5m gives "1.5".
					return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}
	}
}
