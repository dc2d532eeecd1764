/*
 * Renders "Text" fields in the same two-way split as the Textbox template: an editable labelled
 * input while FormReadOnly is false, and a labelled text while it is true. Unlike that template,
 * it passes false as the LabelInput's third constructor argument, and its read-only display shows
 * a placeholder instead of an empty value.
 */
using AppBase.UIXView.DependecyProperty;
using AppBase.UIXView.DependecyProperty.Transform;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form;

public class TextTemplate : BaseFormFieldTemplate
{
    public TextTemplate() : base(["Text"])
    {

    }
    protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
    {
        // Both elements are returned together and chosen at run time through their conditions, so
        // removing either leaves one form state with no display for the field.
        return [
                new LabelInput(BuildFormLabel(uiwithDebugIfos),
                               KOBuilder
                                        .Input(nameof(UIFieldBase.Value))
                                        .AddDisable(KOHelpers.KoUnwrap<UIFieldBase>(x => x.ReadOnly))
                                        .AddBindmode(nameof(UIFieldBase.ReadOnly), KOBindmodeType.oneway, true)
                                        .AddStyle(KOStyleProperty.color,"TextColor"),//Style
                               false)
                {
                   // The negated FormReadOnly binding hides the input on read-only forms, whereas
                   // the field-level ReadOnly only disables it and leaves it visible.
                   Bindings=[
                        LOUIXPropertyBind.From(
                            BaseElement.ConditionProperty,
                            KOHelpers.NameOf<UIFieldBase>(x =>x.FormReadOnly),
                            LOBindMode.OneWay,
                            new NegateTransform()
                            ),
                       LOUIXPropertyBind.From(
                            BaseElement.TextColorProperty,
                            KOHelpers.NameOf<UIFieldBase>(x=>x.TextColor),
                            LOBindMode.OneWay
                            ),
                   ]

                },// State for Disabled
                new LabelText(
                    BuildFormLabel(uiwithDebugIfos),
                    new TextField()
                    {
                        Bindings=[
                                LOUIXPropertyBind.From(
                                    TextField.TextProperty,
                                    KOHelpers.FillIfEmptyTxt<UIFieldBase>(x=>x.Value,"--"),
                                    LOBindMode.OneWay
                                    )
                        ]
                    },
                    condition: null)
                {
                    // The text above uses FillIfEmptyTxt, so an empty Value reads as "--" instead
                    // of a blank; this condition, bound directly to FormReadOnly, shows that text
                    // only on read-only forms.
                    Bindings=[
                        LOUIXPropertyBind.From(
                            BaseElement.ConditionProperty,
                            KOHelpers.NameOf<UIFieldBase>(x =>x.FormReadOnly),
                            LOBindMode.OneWay
                            ),
                   ]


                } // State for ReadOnly
               ];
    }
}
