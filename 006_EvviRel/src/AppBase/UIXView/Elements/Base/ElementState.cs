/*
 * Wraps an element state value and maps it to a CSS class name. ToString returns the same class,
 * so string conversion yields it.
 */
namespace AppBase.UIXView.Elements.Base;

public class ElementState
{
    private ElementStatesEnum _value;

    public ElementStatesEnum Value
    {
        get => _value;
        set => _value = value;
    }

    public ElementState( ElementStatesEnum state )
    {
        Value = state;
    }

    public string ToCSS()
    {
        return CSS(Value);
    }
    
    public static string CSS(ElementStatesEnum value)
    {
        switch (value)
        {
            case ElementStatesEnum.success:
                return "ElementSuccessState";
            case ElementStatesEnum.critical:
                return "ElementCriticalState";
            case ElementStatesEnum.warning:
                return "ElementWarningState";
            // none and any value not listed fall through to the empty string, so they yield no
            // class name.
            case ElementStatesEnum.none:
            default:
                break;
        }

        return "";
    }

    public override string ToString()
    {
        return ToCSS();
    }
}
