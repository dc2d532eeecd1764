/*
 * Draws "Label" fields with nothing but the standard form label from BuildFormLabel.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{

    public class LabelTemplate : BaseFormFieldTemplate
    {
        public LabelTemplate() : base(new[] { "Label", })
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            // Passes uiwithDebugIfos on, so BuildFormLabel alone decides how the flag changes the
            // label.
            return new BaseElement[]
            {
                BuildFormLabel(uiwithDebugIfos),
            };
        }
    }
}
