using System.Linq;
using EvviRel.AppBase.UIXView.Elements;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using AppBase.UIXView.Elements.Base;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;

namespace MOT.ViewModel.Forms.UIX.Templates.Form;

public class NotImplementedTemaplate(string[] controlKey) : BaseFormFieldTemplate(controlKey)
{

    protected override BaseElement AddCondition(BaseElement result)
    {
        // Builds a Knockout expression that is true only when FieldType is not among the keys; for
        // keys A and B it yields !['A','B'].includes($data.FieldType()).
        var enumValueNames = $"![{string.Join(",", ControlKeys.Select(x => $"'{x}'"))}].includes($data.FieldType())";
        // Assigning replaces any condition already set on result.
        result.Condition = enumValueNames;

        return result;
    }

    protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
    {
        return [
            new VerticalPanel
            {
                Children = [
                    BuildFormLabel(uiwithDebugIfos),
                    new LabelText(
                        new Label
                        {
                            Style = TypographyStyle.Paragraph,
                            TextFieldKOBind = KOBuilder.Text("FieldType"),
                            State = new ElementState(ElementStatesEnum.critical)
                        },
                        new TextField(NlsStringUIX.Translate("TODO", "TODO"), TypographyStyle.Paragraph)
                    )
                ]
            },
        ];
    }
}
