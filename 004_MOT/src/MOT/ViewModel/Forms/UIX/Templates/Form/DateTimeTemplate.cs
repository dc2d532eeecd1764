/*
 * Draws "Datetime" form fields as one labelled picker in date-and-time mode, bound to
 * UIDateField.DateValue and disabled by ReadOnly. Unlike the date template it has no Condition
 * binding and no text variant. The picker therefore stays visible whatever FormReadOnly holds.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    public class DateTimeTemplate : BaseFormFieldTemplate
    {
        public DateTimeTemplate() : base(new[] { "Datetime", })
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            return new BaseElement[]
            {
                new LabelInput(
                    BuildFormLabel(uiwithDebugIfos),
                    KOBuilder.LoMobiscroll<UIDateField>(x => x.DateValue,
                        new MobiscollConfig { Types = { MobiscrollTypes.Datetime } }).AddDisable("ReadOnly")
                    .AddBindmode<UIFieldBase>(x => x.ReadOnly, KOBindmodeType.oneway)
                    .AddBindmode<UIFieldBase>(x => x.Value, KOBindmodeType.twoway)
                    .AddStyle(KOStyleProperty.color, "TextColor")
                    )
            };
        }
    }
}
