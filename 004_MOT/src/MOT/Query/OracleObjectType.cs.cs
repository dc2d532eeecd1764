/*
 * Serves as the base for objects sent as Oracle object-type parameters. Serialize reflects over
 * every public property of the concrete subclass and passes each one to AddMember, which maps its
 * CLR type to an XML type name and adds a member element inside object_type. Subclasses supply
 * GetOracleObjectType, and their setters can call SetPropertyAsModified. When
 * ManageModifiedProperties is on, the names of changed properties collect in ModifiedProperties
 * and are sent as one more member. Serialize_NullType builds the null form of a subclass without
 * needing an existing instance.
 */
using System;
using MOT.Sql;
using System.Xml.Linq;
using System.Reflection;
using MOT.Query.Types;

namespace MOT.Query
{
    public abstract class OracleObjectType
    {
        /// <summary>
        /// Controls both SetPropertyAsModified and whether AddMember emits the ModifiedProperties
        /// member at all.
        /// </summary>
        public bool ManageModifiedProperties = false;

        /// <summary>
        /// Returns the SQL definition type of this OracleObjectType.
        /// </summary>
        public abstract string GetOracleObjectType();
        /// <summary>
        /// As a public property it is itself found by Serialize's reflection and goes through
        /// AddMember's T_STRINGARRAY branch.
        /// </summary>
        public T_STRINGARRAY ModifiedProperties { get; set; }

        /// <summary>
        /// Has no effect if ManageModifiedProperties is not true, because SetPropertyAsModified is called
        /// only if ManageModifiedProperties is true, and ModifiedProperties is the only field
        /// that this method sets.
        /// </summary>
        protected void SetPropertyAsModified(string propertyName)
        {
            if (!ManageModifiedProperties)
            {
                return;
            }
            if (ModifiedProperties == null)
            {
                // The array is sized to the concrete type's property count, which includes
                // ModifiedProperties itself.
                PropertyInfo[] properies = GetType().GetProperties();
                ModifiedProperties = new T_STRINGARRAY() { Data = new string[properies.Length] };
            }
            // Scans for either the same name, which ends the call with no change, or the first
            // empty slot. For example, with Data = ["Qty", "Price", null, …], "Date" is written at
            // index 2 and "Qty" changes nothing.
            int nonNullIndex = 0;
            for (int i = 0; i < ModifiedProperties.Data.Length; i++)
            {
                if (ModifiedProperties.Data[i] == propertyName)
                {
                    return;
                }
                if (ModifiedProperties.Data[i] == null)
                {
                    nonNullIndex = i;
                    break;
                }
            }
            ModifiedProperties.Data[nonNullIndex] = propertyName;
        }

        /// <summary>
        /// Transform the current OracleObjectType in an XElement to add to a stored procedure request.
        /// </summary>
        public System.Xml.Linq.XElement Serialize()
        {
            XElement entity = new XElement("object_type",
                new XAttribute("oracle_name", GetOracleObjectType())
                );

            // Every public property is serialized, so a subclass property of a type not handled in
            // AddMember makes Serialize throw.
            PropertyInfo[] properies = (this.GetType()).GetProperties();
            foreach (PropertyInfo p in properies)
            {
                AddMember(entity, p);
            }
            return entity;
        }

        /// <summary>
        /// Method for serializing a null OracleObjectType.
        /// </summary>
        /// <param name="oracleObjectTypeType">Must be an instance (or subclass) of OracleObjectType.</param>
        public static XElement Serialize_NullType(Type oracleObjectTypeType)
        {
            if (oracleObjectTypeType == null)
            {
                throw new ArgumentException("oracleObjectTypeType must be not null");
            }
            if (!typeof(OracleObjectType).IsAssignableFrom(oracleObjectTypeType))
            {
                throw new ArgumentException("oracleObjectTypeType must be a subtype of OracleObjectType, while it is a " + oracleObjectTypeType);
            }

            // Instantiate oracleObjectTypeType tempInstance in order to get its OracleObjectType
            OracleObjectType tempInstance = (OracleObjectType)Activator.CreateInstance(oracleObjectTypeType);

            // The result carries only oracle_name and null="true", with no member elements.
            return new XElement("object_type",
                new XAttribute("oracle_name", tempInstance.GetOracleObjectType()),
                new XAttribute("null", "true"));
        }

        /// <summary>
        /// Type checks run in order and the first match wins. A nullable check such as int? also
        /// matches plain int, so both forms share a branch. A null scalar value adds no content,
        /// which leaves an empty member element. Any unmatched type throws a QueryException naming
        /// the member.
        /// </summary>
        private void AddMember(XElement entity, PropertyInfo p)
        {
            if (!ManageModifiedProperties && p.Name == "ModifiedProperties")
            {
                return;
            }

            Type type = p.PropertyType;
            string name = p.Name;
            object value = p.GetValue(this, null);

            string xmlType = null;

            if (typeof(DateTime?).IsAssignableFrom(type))
            {
                xmlType = "dateTime";
                if (value != null)
                {
                    // DateTime and double values are formatted through Serializer, while string,
                    // int and decimal values are added as they are.
                    value = Serializer.dateTime((DateTime)value);
                }
            }
            else if (typeof(string).IsAssignableFrom(type))
            {
                xmlType = "string";
            }
            else if (typeof(int?).IsAssignableFrom(type))
            {
                xmlType = "int";
            }
            else if (typeof(decimal?).IsAssignableFrom(type))
            {
                xmlType = "decimal";
            } 
            else if (typeof(double?).IsAssignableFrom(type))
            {
                // A double is sent with type "decimal", the same label as decimal properties.
                xmlType = "decimal";
                if (value != null)
                {
                    value = Serializer.Double((double)value);
                }
            } 
            else if (typeof(bool?).IsAssignableFrom(type))
            {
                xmlType = "int";
                if (value != null)
                {
                    // A bool is sent as type "int" with 1 for true and 0 for false.
                    value = ((bool)value) ? 1 : 0;
                }
            }
            else if (typeof(byte[]).IsAssignableFrom(type))
            {
                xmlType = "byteArray";
            }
            else if (typeof(Blob).IsAssignableFrom(type))
            {
                xmlType = "blob";
            }
            else if (typeof(T_INTARRAY).IsAssignableFrom(type))
            {
                xmlType = "T_INTARRAY";
                if (value == null)
                {
                    // For array types a null value is never sent empty: a null T_INTARRAY becomes
                    // a one-element array of int.MinValue, and null string and CLOB arrays become
                    // a single space.
                    value = new T_INTARRAY() { Data = new int[] { int.MinValue } };
                }
                value = Serializer.intArray(((T_INTARRAY)value).Data);
            }
            else if (typeof(T_STRINGARRAY).IsAssignableFrom(type))
            {
                xmlType = "T_STRINGARRAY";
                if (value == null)
                {
                    value = new T_STRINGARRAY() { Data = new string[] { " " } };
                }
                value = Serializer.stringArray(((T_STRINGARRAY)value).Data);
            }
            else if (typeof(TMP_FTXARRAY).IsAssignableFrom(type))
            {
                xmlType = "TMP_FTXARRAY";
                if (value == null)
                {
                    value = new TMP_FTXARRAY();
                }
                // A null TMP_FTXARRAY becomes a new default instance, and only its Value is sent.
                value = ((TMP_FTXARRAY)value).Value;
            }
            else if (typeof(T_CLOBARRAY).IsAssignableFrom(type))
            {
                xmlType = "T_CLOBARRAY";
                if (value == null)
                {
                    value = new T_CLOBARRAY() { Data = new string[] { " " } };
                }
                value = Serializer.stringArray(((T_CLOBARRAY)value).Data);
            }

            if (xmlType == null)
            {
                throw new QueryException("Type: " + GetOracleObjectType() + ", unsupported member type: " + name);
            }
            entity.Add(new XElement("member",
                    new XAttribute("name", name),
                    new XAttribute("type", xmlType),
                        value
                ));
        }
    }
}
