/*
 * Holds a bound property plus optional value, text and caption names, and renders them as one
 * binding entry. The constructor sets all four, and only the value and text names can be read
 * back.
 */
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.UIXView.KOBinding.KOItems;

public class KOOptions : KOItem
{
    public const string KOOptionsKey = "options";

    protected override string _getKey()
    {
        return ac.a(37695);
    }

    private string _optionsValue;

    public string OptionsValue
    {
        get { return this._optionsValue; }
    }

    private string _optionsText;

    public string OptionsText
    {
        get { return this._optionsText; }
    }

    private string _optionsCaption;

    public KOOptions(string property, string optionsValue, string optionsText, string optionsCaption = null)
    {
        Value = property;
        this._optionsValue = optionsValue;
        this._optionsText = optionsText;
        this._optionsCaption = optionsCaption;
    }

    public override string Renderer()
    {
        // Each of the three parts becomes an empty string when IsNullOrEmpty reports its field;
        // otherwise the field sits between its own ac.a lead piece and ac.a(38351).
        var valuePart = this._optionsValue.IsNullOrEmpty()
            ? ""
            : ac.a(37926) + this._optionsValue + ac.a(38351);
        var textPart = this._optionsText.IsNullOrEmpty()
            ? ""
            : ac.a(38290) + this._optionsText + ac.a(38351);
        var captionPart = this._optionsCaption.IsNullOrEmpty()
            ? ""
            : ac.a(38304) + this._optionsCaption + ac.a(38351);

        // string.Join keeps empty entries, so ac.a(37992) always appears between all three parts
        // whatever is set; with only optionsValue given, the tail is valuePart followed by two
        // separators and nothing else.
        return
            $"{Key}{ac.a(38086)}{Value}{ac.a(37992)}" + string.Join(ac.a(37992), new[]
            {
                valuePart,
                textPart,
                captionPart
            });
    }
}
