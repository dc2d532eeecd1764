/*
 * Builds a combobox form field as two alternative blocks chosen by the field's FormReadOnly flag:
 * an editable block when it is false and a read-only text display when it is true. The editable
 * block holds a select bound to Value and Values. It also holds a panel bound to
 * OpenComboboxInDialog, whose search-styled input is shown only for jumbo comboboxes and displays
 * the text of the chosen value.
 */
using AppBase.UIXView.DependecyProperty;
using AppBase.UIXView.DependecyProperty.Transform;
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.Elements.Composed;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    public class ComboboxTemplate: BaseFormFieldTemplate
    {
        public ComboboxTemplate() : base("Combobox")
        {
        }
        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            return
            [
                // Editable combobox
                new VerticalPanel
                {
                    // Condition comes from FormReadOnly through a NegateTransform, so this block
                    // shows when FormReadOnly is false. The read-only block below binds the same
                    // flag without negation, so exactly one of the two is shown. Separately,
                    // ReadOnly disables the select inside this block.
                    Bindings = [LOUIXPropertyBind.From(BaseElement.ConditionProperty, KOHelpers.NameOf<UIComboBox>(x => x.FormReadOnly), LOBindMode.OneWay, new NegateTransform())],
                    Fit = true,
                    Children =
                    [
                        new LabelSelect
                        (
                            BuildFormLabel(uiwithDebugIfos),
                            new Select
                            {
                                KOBind = KOBuilder.Select("Value", "Values")
                                        .AddBindmode("Value", KOBindmodeType.twoway, valueAsUI: true)
                                        .AddBindmode("Values", KOBindmodeType.oneway, valueAsUI: true)
                                        .AddBindmode("ReadOnly", KOBindmodeType.oneway, valueAsUI: true)
                                        .AddDisable("ReadOnly")
                            }
                        ),
                        new HorizontalPanel
                        {
                            KOBind = KOBuilder.Command<UIComboBox>(x=>x.OpenComboboxInDialog),
                            Children =
                            [
                                new LabelInput
                                (
                                    BuildFormLabel(uiwithDebugIfos),
                                    new InputField
                                    (
                                        KOBuilder.Value(KOHelpers.ToLOVText<UIComboBox>(x => x.Value, x => x.Values), KOBindmodeType.twoway)
                                                .AddBindmode("Value", KOBindmodeType.twoway, valueAsUI: true)
                                                .AddBindmode("Values", KOBindmodeType.oneway, valueAsUI: true),
                                        false,
                                        InputType.Text
                                    )
                                    {
                                        // The input is disabled, so its text cannot be typed; it
                                        // is derived from Value looked up in Values through
                                        // ToLOVText.
                                        Icon = new Icon(IconType.Search),
                                        Disabled= true
                                    }
                                )
                                {
                                    // Only this input is conditional on IsJumboCombobox; the
                                    // select above has no such condition.
                                    Condition = PValue.from(KOHelpers.KoUnwrap<UIComboBox>(x=>x.IsJumboCombobox)).Evaluate()
                                }
                            ]
                        }
                    ]
                },

                // Read-only display
                new LabelText(BuildFormLabel(uiwithDebugIfos), new TextField()
                {
                    Bindings = [LOUIXPropertyBind.From(TextField.TextProperty, KOHelpers.FillIfEmptyTxt<UIComboBox>(x=>x.Text, "--"))]
                })
                {
                    // Shown when FormReadOnly is true. The text comes from the field's Text, and
                    // "--" is shown when that is empty.
                    Bindings = [LOUIXPropertyBind.From(BaseElement.ConditionProperty, KOHelpers.NameOf<UIComboBox>(x => x.FormReadOnly))]
                }
            ];
        }
    }
}
