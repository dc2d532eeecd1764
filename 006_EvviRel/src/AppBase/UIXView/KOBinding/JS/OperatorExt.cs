/*
 * Extension that wraps a string in a PValue, for example "x".ToPValue().
 */
namespace AppBase.UIXView.KOBinding.JS;

public static class OperatorExt
{
    public static PValue ToPValue(this string predicateValue)
    {
        return new PValue(predicateValue);
    }
}
