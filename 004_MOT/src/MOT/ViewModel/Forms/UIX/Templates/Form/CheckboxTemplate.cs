/*
 * Renders Checkbox and CheckboxText fields as one checkbox. It is bound two-way to Checked, which
 * updates on input, and it is disabled while ReadOnly is true. It uses the shared form label,
 * which shows validation state and help text.
 */
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    public class CheckboxTemplate : BaseFormFieldTemplate
    {

        /// <summary>
        /// Both field types share this one template through the condition built from these keys.
        /// </summary>
        public CheckboxTemplate() : base(new string[] { nameof(UIFormFieldType.Checkbox), nameof(UIFormFieldType.CheckboxText) })
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {


            return new BaseElement[] {
                new Checkbox()
                {
                    // Checked is written back on input rather than on change, and ReadOnly is read
                    // one-way to disable the box.
                    KOBind = KOBuilder.Checked<UICheckboxField>(x=>x.Checked, KOBindmodeType.twoway,KOValueUpdateType.input)
                                      .AddBindmode<UICheckboxField>(x => x.Checked, KOBindmodeType.twoway, true)
                                      .AddDisable("ReadOnly")
                                      .AddBindmode<UICheckboxField>(x => x.ReadOnly, KOBindmodeType.oneway, true),

                    Label = BuildFormLabel(uiwithDebugIfos)

                }
                };
        }
    }
}
