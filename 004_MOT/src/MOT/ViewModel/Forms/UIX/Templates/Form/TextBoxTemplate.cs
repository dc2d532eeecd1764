/*
 * Renders "Textbox" fields as two alternatives chosen by the form's FormReadOnly flag: an editable
 * labelled input while the form is editable, and a labelled plain text showing Value once it is
 * read-only. Each alternative gets its visibility condition from a one-way binding, one negated
 * and one not, so for a given FormReadOnly only one of them is shown. The input also honours the
 * field-level ReadOnly by disabling itself, which keeps it visible but not editable.
 */
using AppBase.UIXView.DependecyProperty;
using AppBase.UIXView.DependecyProperty.Transform;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form;

public class TextBoxTemplate : BaseFormFieldTemplate
{
    public TextBoxTemplate() : base(["Textbox"])
    {

    }
    protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
    {
        return [
                new LabelInput(BuildFormLabel(uiwithDebugIfos),
                               KOBuilder
                                        .Input(nameof(UIFieldBase.Value))
                                        .AddDisable(KOHelpers.KoUnwrap<UIFieldBase>(x => x.ReadOnly))
                                        .AddBindmode(nameof(UIFieldBase.ReadOnly), KOBindmodeType.oneway, true)
                                        .AddStyle(KOStyleProperty.color,"TextColor"),//Style
                               true)
                {
                   // NegateTransform inverts FormReadOnly, so this input appears only while the
                   // form is editable. TextColor reaches the element both as this property binding
                   // and through the Knockout style binding above.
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
                                    KOHelpers.NameOf<UIFieldBase>(x=>x.Value),
                                    LOBindMode.OneWay
                                    )
                        ]
                    },
                    condition: null)
                {
                    // Bound without a transform, so this text appears only while FormReadOnly is
                    // true; passing condition: null to the constructor leaves this binding to set
                    // the condition.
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
