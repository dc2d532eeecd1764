using System;
using MOT.Sql;
using System.Collections.Generic;
using System.Xml.Linq;

namespace MOT.Query
{
    /// <summary>
    /// Base for collection parameters. Subclasses name the SQL collection type and the item type;
    /// items are kept in oracleObjectTypeList.
    /// </summary>
    public abstract class OracleObjectArray
    {
        public List<OracleObjectType> oracleObjectTypeList = new List<OracleObjectType>();

        /// <summary>
        /// Returns the SQL definition type of this OracleObjectType.
        /// </summary>
        public abstract string GetOracleObjectType();

        /// <summary>
        /// Returns the type of items of this OracleObjectArray.
        /// </summary>
        public abstract Type GetOracleItemType();

        /// <summary>
        /// Serialize the parameterElement to represent a null oracleObject of type oracleObjectArrayType.
        /// </summary>
        /// <param name="parameterElement">The XElement in which the OracleObjectArray will be serialized.</param>
        /// <param name="oracleObjectArrayType">Must be an instance)/subclass of OracleObjectArray.</param>
        public static void Serialize_NullType(XElement parameterElement, Type oracleObjectArrayType)
        {
            if (oracleObjectArrayType == null)
            {
                throw new ArgumentException("oracleObjectArrayType must be not null");
            }
            if (!typeof(OracleObjectArray).IsAssignableFrom(oracleObjectArrayType))
            {
                throw new ArgumentException("oracleObjectArrayType must be a subtype of OracleObjectArray, while it is a " + oracleObjectArrayType);
            }

            // Instantiate oracleObjectArrayType tempInstance in order to get its OracleObjectType and its items' OracleObjectType
            OracleObjectArray tempInstance = (OracleObjectArray) Activator.CreateInstance(oracleObjectArrayType);

            // The oracle_name attribute is added before the item type is validated, so a later
            // throw leaves parameterElement partly filled.
            parameterElement.Add(new XAttribute("oracle_name", tempInstance.GetOracleObjectType()));

            Type tempOracleItemType = tempInstance.GetOracleItemType();
            if (tempOracleItemType == null)
            {
                throw new ArgumentException("oracleItemType must be not null");
            }
            if (!typeof(OracleObjectType).IsAssignableFrom(tempOracleItemType))
            {
                throw new ArgumentException(oracleObjectArrayType + "#GetOracleItemType() must return a subtype of OracleObjectType, while it returns a " + tempOracleItemType);
            }
            // The item element is itself marked null, so the collection is described by type only,
            // with no data.
            parameterElement.Add(OracleObjectType.Serialize_NullType(tempOracleItemType));
        }
    }
}
