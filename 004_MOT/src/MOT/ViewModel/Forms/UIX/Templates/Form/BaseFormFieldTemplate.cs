/*
 * Base for templates that build the markup for one kind of form field. A subclass supplies the
 * controls through BuildFormControl. Build binds each control's visibility to the field's Hidden
 * flag, optionally prefixes a row index label, and wraps the result in a ConditionalElement.
 * AddCondition then limits that element to the field types named in ControlKeys. Shared helpers
 * build a label that shows validation state and text color, and an info icon that shows the help
 * text.
 */
using System.Linq;
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.Utils;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    public abstract class BaseFormFieldTemplate
    {
        /// <summary>
        /// Field type names this template renders; AddCondition turns them into the client-side
        /// test on FieldType.
        /// </summary>
        public string[] ControlKeys { get; protected set; }

        public BaseFormFieldTemplate(params string[] controlKey)
        {
            ControlKeys = controlKey;
        }



        /// <summary>
        /// A control without a binding gets a new one so the Hidden bindings can be added to it.
        /// </summary>
        public BaseElement Build(bool uiwithDebugIfos)
        {
            var inputCtrls = BuildFormControl(uiwithDebugIfos);

            foreach (var ctrl in inputCtrls)
            {
                if(ctrl.KOBind == null)
                {
                    ctrl.KOBind = new KODataBind();
                }
                // Each control starts invisible; the lo-field-base class applies only while Hidden
                // is false, and Hidden is bound two-way.
                ctrl.Visible = false;
                ctrl.KOBind.AddHidden<UIFieldBase>(x => x.Hidden)
                    .AddCSS("lo-field-base", "!" + KOHelpers.KoUnwrap<UIFieldBase>(x => x.Hidden))
                    .AddBindmode<UIFieldBase>(x => x.Hidden, KOBindmodeType.twoway, true);
            }

            BaseElement uiField;
            // With debug info, the controls are placed in one horizontal panel behind a label
            // showing the row's $index(), and that panel replaces the control list.
            if (uiwithDebugIfos)
            {
                var hP = new HorizontalPanel(inputCtrls)
                {
                    Fit = true,
                    Children =
                    [
                        new Label()
                        {
                            TextFieldKOBind = KOBuilder.Text("$index()")
                        },
                       .. inputCtrls
                    ]
                };
                inputCtrls = new BaseElement[] { hP };
            }

            var res = new ConditionalElement()
            {
                Children = [.. inputCtrls]
            };
            return AddCondition(res);
        }

        protected virtual BaseElement AddCondition(BaseElement result)
        {
            // For keys Checkbox and CheckboxText this gives
            // ['Checkbox','CheckboxText'].includes($data.FieldType()).
            var cond = "[" + string.Join(",", ControlKeys.Select(
                (x) =>
                {
                    return "'" + x + "'";
                })) + "].includes($data.FieldType())";


            // An existing condition is combined with And, so both the old test and the field type
            // test must hold.
            if (result.Condition.IsNullOrEmpty())
            {
                result.Condition = cond;
            }
            else
            {
                IPredicate p = PValue.from(result.Condition).And(PValue.from(cond));
                result.Condition = p.Evaluate();
            }
            return result;

        }

        protected abstract BaseElement[] BuildFormControl(bool uiwithDebugIfos);



        /// <summary>
        /// The label is marked critical while Validated is false, hidden by HideLabel, colored by
        /// TextColor, and carries the help icon after its text.
        /// </summary>
        protected Label BuildFormLabel(bool uiwithDebugIfos)
        {
            var result = new Label();
            result.LabelKOBind = KOBuilder.Bindmode("Validated", KOBindmodeType.oneway)
                                          .AddCssCritical(PValue.from(KOHelpers.KoUnwrap("Validated")).Negate().Evaluate())
                                          .AddHidden("HideLabel");
            result.TextFieldKOBind = KOBuilder.Text("Label")
                .AddStyle(KOStyleProperty.color, KOHelpers.KoUnwrap<UIFieldBase>(x => x.TextColor));
            result.Icon = BuildHelpText();
            result.IconPosition = PositionEnum.trailing;

            return result;
        }

        /// <summary>
        /// The icon shows only when HelpText is set, and its tooltip displays that text.
        /// </summary>
        protected Icon BuildHelpText()
        {
            return new Icon(IconType.Info)
            {
                Condition = KOHelpers.KoUnwrap<UIFieldBase>(x => x.HelpText),
                Styles = { new HtmlStyle(HtmlStyle.HtmlStyleType.fontSize, "small") },
                State = new ElementState(ElementStatesEnum.none),
                Tooltip = new Tooltip()
                {
                    KOBind = KOBuilder.Text<UIFieldBase>(x => x.HelpText)
                }
            };
        }
    }
}
