/*
 * Describes one aggregate column of a query: the field to aggregate, the function to apply (one of
 * the F_ names), and a slot that holds the function's result as text.
 */
namespace MOT.Query;

public class AggregateField
{
    public const string F_COUNT = "COUNT";
    public const string F_SUM = "SUM";
    public const string F_MAX = "MAX";
    public const string F_MIN = "MIN";
    public const string F_AVG = "AVG";
    public const string F_STRING_AGG = "STRING_AGG";

    public AggregateField(string fieldName, string functionType)
    {
        FieldName = fieldName;
        FunctionType = functionType;
    }

    public string FieldName { get; set; }

    public string FunctionType { get; set; }

    public string FunctionResult { get; set; }
}
