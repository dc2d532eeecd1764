/*
 * Describes how a "ComboWithText" form field is drawn as two panels, only one of which is shown at
 * a time. The editing panel shows when FormReadOnly is false. It holds a labelled select bound to
 * SelectedCode and Values, plus a free text input bound to Value. The display panel shows when
 * FormReadOnly is true and holds the label with Value as plain text. ReadOnly only disables the
 * editing controls, while FormReadOnly decides which panel is present.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.ViewModel.Forms.Components;
using AppBase.UIXView.DependecyProperty;
using AppBase.UIXView.DependecyProperty.Transform;
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.Elements.Composed;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    public class ComboboxWithText : BaseFormFieldTemplate
    {
        /// <summary>
        /// Registers "ComboWithText" as the only control key this template answers to.
        /// </summary>
        public ComboboxWithText() : base(new[] { "ComboWithText", })
        {
        }
        
        /// <summary>
        /// Returns both panels every time and lets their Condition bindings pick the visible one,
        /// so switching FormReadOnly at run time flips the view without rebuilding.
        /// </summary>
        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            return new BaseElement[]
            {
                new VerticalPanel()
                {
                    // The select lists each item of Values by its "Code" property as the key and
                    // its "Text" property as the caption, and writes the chosen code back to
                    // SelectedCode two way.
                    Fit = true,
                    Children =
                    {
                        new LabelSelect(
                            BuildFormLabel(uiwithDebugIfos),
                            new Select()
                            {
                                KOBind = KOBuilder.Select(
                                    nameof(UIComboBoxWithText.SelectedCode),
                                    nameof(UIComboBoxWithText.Values),
                                    "Code",
                                    "Text")
                                .AddBindmode(nameof(UIComboBoxWithText.SelectedCode), KOBindmodeType.twoway)
                                .AddBindmode(nameof(UIComboBoxWithText.Values), KOBindmodeType.oneway)
                                .AddBindmode(nameof(UIComboBoxWithText.ReadOnly), KOBindmodeType.oneway)
                                .AddDisable(nameof(UIComboBoxWithText.ReadOnly))
                            }),
                        new InputField(
                            KOBuilder.Value<UIComboBoxWithText>( x => x.Value, KOBindmodeType.twoway)
                                .AddBindmode<UIComboBoxWithText>( x => x.Value, KOBindmodeType.twoway)
                                .AddDisable(KOHelpers.KoUnwrap<UIFieldBase>(x => x.ReadOnly)),
                            true)
                    },
                    Bindings =
                    [
                        LOUIXPropertyBind.From(
                            BaseElement.ConditionProperty, 
                            KOHelpers.NameOf<UIFieldBase>(x => x.FormReadOnly),
                            mode: LOBindMode.OneWay,
                            transform: new NegateTransform())
                    ]
                },
                new VerticalPanel()
                {
                    Children =
                    {
                        new LabelText(BuildFormLabel(uiwithDebugIfos), new TextField(KOBuilder.Text<UIComboBoxWithText>(x => x.Value))),
                    },
                    Bindings =
                    [
                        LOUIXPropertyBind.From(BaseElement.ConditionProperty, KOHelpers.NameOf<UIFieldBase>(x => x.FormReadOnly))
                    ]
                },
            };
        }
    }    
}
