/*
 * Renders "Numeric" fields as one labelled number input bound two-way to Value, updated on each
 * input event, disabled by ReadOnly and coloured by TextColor.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace MOT.ViewModel.Forms.UIX.Templates.Form;

public class NumericTemplate : BaseFormFieldTemplate
{
    public NumericTemplate() : base(["Numeric"])
    {

    }

    protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
    {
        var item = new LabelInput(BuildFormLabel(uiwithDebugIfos),
                                  KOBuilder
                                      .Input("Value", KOBindmodeType.twoway, KOValueUpdateType.input)
                                      .AddDisable("ReadOnly")
                                      .AddBindmode("ReadOnly", KOBindmodeType.oneway, true)
                                      .AddStyle(KOStyleProperty.color, "TextColor"))
        {
            KOBind = KOBuilder.Style(KOStyleProperty.color, "TextColor")
        };
        // The number input type is set on the inner field after construction, because this
        // constructor call passes no input type.
        item.InputField.InputType = InputType.Number;

        return [item,];
    }

}
