/*
 * Converts between bean objects and an XML entity format carried in message bodies. Parse takes
 * the first element inside a message's body and hands it to ParseEntity. ParseEntity maps the Java
 * class name attribute to a C# type through JavaBeanMapping, creates that type by reflection and
 * fills its properties from field children, recursing into nested entities. In the other
 * direction, serializeEntity writes an entity element tagged with the bean's Java class name, with
 * one field per non-null property in name order, and AddProperty picks the text form for each
 * value type. An exception element is turned into an ErrorLog, which Parse then raises as
 * JmsErrorLogException.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using EvviRel.AppBase.Xml;
using MOT.Communication.jms;
using MOT.Query;

namespace MOT.Communication
{
    public class EntityParser
    {
        /// <summary>
        /// XML namespace of the message and body elements that Parse walks through; the entity and
        /// field lookups below it use no namespace.
        /// </summary>
        private static readonly XNamespace Ns = "http://www.evvirel.ch/schema-ns/jmsoverxml";

        /// <summary>
        /// Private, so callers obtain the parser through Instance.
        /// </summary>
        private EntityParser()
        {
        }

        private static volatile EntityParser _instance;

        /// <summary>
        /// Creates the shared parser lazily on first access and returns that same object
        /// afterwards.
        /// </summary>
        public static EntityParser Instance
        {
            get
            {
                if (_instance != null) return _instance;
                _instance = new EntityParser();

                return _instance;
            }
        }

        /// <summary>
        /// Expects a root message element with a body child, both in Ns; if either is missing, the
        /// chained Element call throws a NullReferenceException. Only the first child element of
        /// body is parsed, and an empty body returns null.
        /// </summary>
        public IBean Parse(string msg)
        {
            //parse body
            XDocument doc = XDocument.Parse(msg);
            var answer = doc.Element(Ns + "message").Element(Ns + "body").Elements().FirstOrDefault();
            
            if (answer != null)
            {
                IBean bean = ParseEntity(answer);

                // An error record is never returned; it is raised as JmsErrorLogException, so
                // callers get a regular bean, null or an exception.
                ErrorLog errorLog = bean as ErrorLog;
                if (errorLog != null)
                {
                    throw new JmsErrorLogException(errorLog);
                }

                return bean;
            }
            return null;
        }

        /// <summary>
        /// Overload for a standalone XML string whose root element is entity. Blank input returns
        /// null. Any failure, including malformed XML or a different root element, is caught and
        /// also returns null, so a caller cannot tell a parse error from empty input.
        /// </summary>
        public static IBean ParseEntity(string xml)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(xml))
                {
                    return ParseEntity(XDocument.Parse(xml).Element("entity"));
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Builds one bean from an entity element, or an ErrorLog from an exception element. Each
        /// child is a field whose name attribute must exactly match a public property; fields that
        /// match no property are skipped without notice.
        /// </summary>
        public static IBean ParseEntity(XElement e)
        {
            // Only ensures that the shared instance exists; the parsing below uses static members
            // alone.
            if (_instance == null)
                _instance = Instance;
            
           
            // Matched on local name and ignoring case, so the element's namespace and casing don't
            // matter here; both the code attribute and the errormsg child must be present,
            // otherwise a NullReferenceException follows.
            if (e.Name.LocalName.Equals("exception", StringComparison.OrdinalIgnoreCase))
            {
                return new ErrorLog()
                {
                    errorCode = e.Attribute("code").Value,
                    errorMessage = e.Element("errormsg").Value
                };

            }

            // A missing class attribute throws here, and a class name with no mapping throws
            // JmsEntityException just below.
            string className = e.Attribute("class").Value;

            // convert type to C# class
            Type type = JavaBeanMapping.Java2CSType(className);

            if (type == null)
            {
                throw new JmsEntityException("There is no entity class for java class " + className);
            }

            // The mapped type needs a public parameterless constructor and must implement IBean;
            // otherwise creation or the cast throws.
            IBean obj = (IBean)Activator.CreateInstance(type);

            foreach (XElement prop in e.Elements())
            {
                string propertyName = prop.Attribute("name").Value;

                PropertyInfo pi = type.GetProperty(propertyName);

                if (pi == null) continue;

                // A leaf field without a value attribute leaves the property at its default, and
                // AddProperty writes no field for null values at all.
                if (!prop.HasElements)
                {
                    if (prop.Attribute("value") != null)
                    {
                        string value = prop.Attribute("value").Value;
                        object _value = DeserialiseSimpleType(pi.PropertyType, value);
                        pi.SetValue(obj, _value, null);
                    }
                }
                else
                {
                    // The only child content accepted is a nested entity, which is parsed
                    // recursively and assigned whole.
                    if (prop.Element("entity") != null)
                    {
                        object _value = ParseEntity(prop.Element("entity"));
                        pi.SetValue(obj, _value, null);
                    }
                    else
                    {
                        throw new Exception("Illegal value for the field '"+prop+"'.");
                    }
                }
            }

            return obj;

        }

        /// <summary>
        /// Parses the string value of a field into the given property type.
        /// Byte arrays are accepted either as "base64{...}" or as "{b1,b2,...}".
        /// </summary>
        private static object DeserialiseSimpleType(Type type, string value) 
        {
            // Tests run in order and the first match wins. IsAssignableFrom is asked of the
            // property type, so a property declared as object already matches the bool test.
            if (type.IsAssignableFrom(typeof(bool))) 
            {
                return Deserializer.Boolean(value);
            } 
            if (type.IsAssignableFrom(typeof(int))) 
            {
                return Deserializer.Int(value);
            } 
            if (type.IsAssignableFrom(typeof(Int64)))
            {
                return Deserializer.Long(value);
            }
            if (type.IsAssignableFrom(typeof(float)))
            {
                return Deserializer.Float(value);
            }
            if (type.IsAssignableFrom(typeof(double)))
            {
                return Deserializer.Double(value);
            } 
            if (type.IsAssignableFrom(typeof(float)))
            {
                return float.Parse(value);
            }
            if (type.IsAssignableFrom(typeof(string))) 
            {
                return value;
            } 
            if (type.IsAssignableFrom(typeof(DateTime)))
            {
                return Deserializer.DateTime(value);
            }
            if (type.IsAssignableFrom(typeof(int[]))) 
            {
                return Deserializer.IntArray(value);
            }
            if (type.IsAssignableFrom(typeof(decimal)))
            {
                return Deserializer.Decimal(value);
            }
            if (type.IsAssignableFrom(typeof(decimal?)))
            {
                return Deserializer.NullableDecimal(value);
            }
            if (type.IsAssignableFrom(typeof(byte[])))
            {
                // Byte array can be either base64 or the legacy string ich 
                // is transfered over the wire.
                if (value.StartsWith("base64{"))
                {
                    // Removes the 7-character prefix and the closing brace; for base64{AQI=} (12
                    // characters), Substring(7, 4) gives AQI=, which decodes to the bytes 1 and 2.
                    return Convert.FromBase64String(value.Substring(7, value.Length - 8));
                }
                
                // An empty legacy list gives null rather than a zero-length array.
                if (value == "{}") return null;

                // Checks both ends for braces; an empty string fails inside Substring with
                // ArgumentOutOfRangeException before this message is reached.
                if (value.Substring(0, 1) != "{" || value.Substring(value.Length-1, 1) != "}")
                {
                    throw new Exception("Deserializaion error: missing braces around byte array value.");
                }

                // The inner text has its spaces removed and is split on commas, so {1, 2,3} yields
                // the three items 1, 2 and 3, each converted by Deserializer.SByteSingle.
                String[] p = value.Substring(1, value.Length-2).Replace(" ", "").Split(',');
                byte[] res = new byte[p.Length];

                int i = 0;
                foreach (String s in p)
                {
                    res[i++] = Deserializer.SByteSingle(s);
                }

                return res;
            }

            // Any property type not listed above, such as an enum, ends up here and throws.
            throw new Exception("Undefined Type: " + type);
        }

        /// <summary>
        /// Serializes the entity onto xml
        /// </summary>
        public XElement serializeEntity(IBean o)
        {
            // A bean that reports no Java class name is not serialised. When it is nested,
            // AddProperty then writes an empty field element, which ParseEntity skips as a leaf
            // without a value.
            if (o.getJavaEntityClassName() == null)
                return null;

            XElement entity = new XElement("entity", new XAttribute("class", o.getJavaEntityClassName()));

            // sort properties before serialisation
            // sorting is important for correct unserialisation
            var properties = from pro in o.GetType().GetProperties() orderby pro.Name select pro;

            foreach (PropertyInfo p in properties)
            {
                AddProperty(entity, o, p);
            }

            return entity;
        }

        /// <summary>
        /// Writes one field element for property p. The text form is chosen by the value's runtime
        /// type, not by the declared property type, and each matching branch returns right away.
        /// </summary>
        private void AddProperty(XElement entity, IBean o, PropertyInfo p)
        {
            // An override of MapPropertyName can rename a property, or drop it by returning null
            // or whitespace.
            string propertyName = MapPropertyName(o, p.Name);

            if (String.IsNullOrWhiteSpace(propertyName))
                return;

            object propValue = p.GetValue(o, null);

            // A null value produces no field, so the receiving side keeps its default for that
            // property.
            if (propValue == null) return;

            if (propValue is decimal)
            {
                decimal dec = (decimal)propValue;
                entity.Add(new XElement("field", new XAttribute("name", propertyName), new XAttribute("value", Serializer.Decimal(dec))));
                return;
            }
            if (propValue is float)
            {
                float floa = (float)propValue;
                entity.Add(new XElement("field", new XAttribute("name", propertyName), new XAttribute("value", Serializer.FormatFloat(floa))));
                return;
            }
            if (propValue is double)
            {
                double doub = (double)propValue;
                entity.Add(new XElement("field", new XAttribute("name", propertyName), new XAttribute("value", Serializer.FormatDouble(doub))));
                return;
            }
            if (propValue is DateTime)
            {
                DateTime dateTime = (DateTime)propValue;
                entity.Add(new XElement("field", new XAttribute("name", propertyName), new XAttribute("value", Serializer.dateTime(dateTime))));
                return;
            }
            // A nested bean becomes a child entity element instead of a value attribute, and
            // ParseEntity recognises it because the field has child elements.
            if (propValue is IBean)
            {
                entity.Add(new XElement("field", new XAttribute("name", propertyName), serializeEntity((IBean)propValue)));
                return;
            }
            if (propValue is int[])
            {
                // send integer array (sets)
                StringBuilder strVal = new StringBuilder();
                strVal.Append("{");
                foreach (int val in ((int[]) propValue))
                {
                    // Length > 1 means something already follows the opening brace, so commas go
                    // only between items: [4, 5] becomes {4,5} and an empty array becomes {}.
                    if (strVal.Length > 1) strVal.Append(",");
                    strVal.Append(val);
                }
                strVal.Append("}");
                entity.Add(new XElement("field", new XAttribute("name", propertyName), new XAttribute("value", strVal.ToString())));
                return;
            }
            if (propValue is int?[])
            {
                // send integer array (sets)
                StringBuilder strVal = new StringBuilder();
                strVal.Append("{");
                foreach (int? val in ((int?[])propValue))
                {
                    if (strVal.Length > 1) strVal.Append(",");
                    // A null element appends nothing, so [1, null, 3] becomes {1,,3}.
                    strVal.Append(val);
                }
                strVal.Append("}");
                entity.Add(new XElement("field", new XAttribute("name", propertyName), new XAttribute("value", strVal.ToString())));
                return;
            }
            if (propValue is String[])
            {
                // send String array (sets)
                StringBuilder strVal = new StringBuilder();
                strVal.Append("{");
                // firstVal records whether an item has already been written; it starts false and
                // is set after the first string.
                bool firstVal = false;
                foreach (String str in ((String[])propValue))
                {
                    if (firstVal)
                        strVal.Append(",");
                    else
                        firstVal = true;
                    
                    // escape all chars "'" by being with a "\"
                    strVal.Append("'");
                    foreach (char chr in str)
                    {
                        if (chr == '\'')
                        {
                            // Each string is single-quoted and any quote inside it is escaped with
                            // a backslash, so the strings a and it's give {'a','it\'s'}.
                            strVal.Append("\\'");
                        }
                        else
                        {
                            strVal.Append(chr);
                        }
                    }
                    strVal.Append("'");
                }
                strVal.Append("}");
                entity.Add(new XElement("field", new XAttribute("name", propertyName), new XAttribute("value", strVal.ToString())));
                return;
            }
            if (propValue is byte[])
            {
                // send base64 encoded binary stream. Has to be decoded on the other side
                // before sending it to the db (if needed)
                StringBuilder strVal = new StringBuilder();
                strVal.Append("base64{");
                
                // For example, the bytes 1 and 2 become base64{AQI=}, which is the form
                // DeserialiseSimpleType decodes.
                strVal.Append(Convert.ToBase64String((byte[])propValue));
                
                strVal.Append("}");
                entity.Add(new XElement("field", new XAttribute("name", propertyName), new XAttribute("value", strVal.ToString())));
                return;
            }
            if (propValue is double[])
            {
                // send double array use EvviRel double serializer
                StringBuilder strVal = new StringBuilder();
                strVal.Append("{");
                foreach (double val in ((double[])propValue))
                {
                    if (strVal.Length > 1) strVal.Append(",");
                    // Items are joined with the same brace and comma layout as int arrays, each
                    // one formatted by Serializer.FormatDouble.
                    strVal.Append(Serializer.FormatDouble(val));
                }
                strVal.Append("}");
                entity.Add(new XElement("field", new XAttribute("name", propertyName), new XAttribute("value", strVal.ToString())));
                return;
            }
            if (propValue is DateTime[])
            {
                // send DateTime array use EvviRel date serializer
                StringBuilder strVal = new StringBuilder();
                strVal.Append("{");
                foreach (DateTime val in ((DateTime[])propValue))
                {
                    if (strVal.Length > 1) strVal.Append(",");
                    strVal.Append(Serializer.dateTime(val));
                }
                strVal.Append("}");
                entity.Add(new XElement("field", new XAttribute("name", propertyName), new XAttribute("value", strVal.ToString())));
                return;
            }
            // Fallback for every other type through ToString, so an int 42 becomes 42 and a bool
            // true becomes True.
            entity.Add(new XElement("field", new XAttribute("name", propertyName), new XAttribute("value", propValue.ToString())));
        }

        /// <summary>
        /// Maps a string to String and an int to Integer; any other value throws.
        /// </summary>
        private string GetPrimitiveType(Object value)
        {
            if (value is String)
            {
                return "String";
            }
            if (value is int)
            {
                return "Integer";
            }

            throw new Exception("Unsupported primitive value");
        }

        /// <summary>
        /// Puts an int as plain text, or a quoted string, inside a primitive element; any other
        /// value throws.
        /// </summary>
        private XElement serializePrimitive(Object propValue)
        {

            XElement primitive = new XElement("primitive");

            if (propValue is String)
            {
                String str = propValue as String;
                //has to be put into quotationmarks in order to distinguish between 2 and "2"
                primitive.Add("\"" + str + "\"");
            }
            else if (propValue is int)
            {
                primitive.Add((int)propValue);
            }
            else
            {
                throw new Exception("Unsupported primitive value");
            }

            return primitive;
        }

        /// <summary>
        /// Override this to change how property name are mapped to xml elements
        /// </summary>
        protected virtual String MapPropertyName(IBean o, string propertyName)
        {
            // Identity mapping: the XML field name equals the C# property name, which is also the
            // name ParseEntity looks up with GetProperty.
            return propertyName;
        }

    }
}
