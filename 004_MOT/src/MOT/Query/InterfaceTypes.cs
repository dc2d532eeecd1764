/*
 * Defines the string names of value types, from scalars such as int and dateTime to array, blob
 * and object kinds; some are lowercase and others uppercase with T_ or TMP_ prefixes, so values
 * must match exactly.
 */
namespace MOT.Query;

public class InterfaceTypes
{
    public const string P_STRING = "string";
    public const string P_INT = "int";
    public const string P_DECIMAL = "decimal";
    public const string P_DATETIME = "dateTime";
    public const string P_INTARRAY = "intArray";
    public const string P_STRINGARRAY = "stringArray";
    public const string P_BLOB = "blob";
    public const string P_BYTEARRAY = "byteArray";
    public const string P_OBJECT_TYPE = "object_type";
    public const string P_T_INTARRAY = "T_INTARRAY";
    public const string P_TMP_INTARRAY = "TMP_INTARRAY";
    public const string P_TMP_STRINGARRAY = "TMP_STRINGARRAY";
    public const string P_TMP_FTXARRAY = "TMP_FTXARRAY";
    public const string P_T_STRINGARRAY = "T_STRINGARRAY";
    public const string P_T_CLOBARRAY = "T_CLOBARRAY";
    public const string P_OBJECT_ARRAY = "object_array";
}
