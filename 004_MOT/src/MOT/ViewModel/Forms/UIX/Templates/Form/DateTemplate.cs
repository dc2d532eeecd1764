/*
 * Draws "Date" form fields as either a calendar picker or read-only text, chosen by FormReadOnly.
 * The picker edits UIDateField.DateValue and is disabled by ReadOnly, with its colour taken from
 * TextColor. The text variant shows Value passed through a date-only transform.
 */
using AppBase.UIXView.DependecyProperty;
using AppBase.UIXView.DependecyProperty.Transform;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    public class DateTemplate : BaseFormFieldTemplate
    {
        public DateTemplate() : base(new[] { "Date", })
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            // The text field binds Value one way through DateTimeTrasforms.ToDateTransform, so
            // edits never flow back from this display.
            return new BaseElement[]
            {
                new LabelInput(
                    BuildFormLabel(uiwithDebugIfos),
                    KOBuilder.LoMobiscroll<UIDateField>(x => x.DateValue,
                        new MobiscollConfig { Types = { MobiscrollTypes.Calendar } }).AddDisable("ReadOnly")
                    .AddBindmode<UIFieldBase>(x => x.ReadOnly, KOBindmodeType.oneway)
                    .AddBindmode<UIFieldBase>(x => x.Value, KOBindmodeType.twoway)
                    .AddStyle(KOStyleProperty.color, "TextColor")
                    )
                {
                    // Shows the picker only while FormReadOnly is false; the negated binding makes
                    // it the exact opposite of the text variant below.
                    Bindings =
                    [
                        LOUIXPropertyBind.From(BaseElement.ConditionProperty, KOHelpers.NameOf<UIFieldBase>(x => x.FormReadOnly),
                            LOBindMode.OneWay, new NegateTransform())
                    ]
                },
                new LabelText(BuildFormLabel(uiwithDebugIfos),
                    new TextField()
                    {
                        Bindings =
                        [
                            LOUIXPropertyBind.From(TextField.TextProperty, KOHelpers.NameOf<UIFieldBase>(x => x.Value),
                                LOBindMode.OneWay , DateTimeTrasforms.ToDateTransform)
                        ]
                    })
                {
                    // Shows the text variant only while FormReadOnly is true, so exactly one of
                    // the two elements is visible.
                    Bindings =
                    [
                        LOUIXPropertyBind.From(BaseElement.ConditionProperty, KOHelpers.NameOf<UIFieldBase>(x => x.FormReadOnly))
                    ]
                }
            };
        }
    }
}
