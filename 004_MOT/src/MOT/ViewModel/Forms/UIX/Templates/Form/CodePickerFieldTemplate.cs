/*
 * Builds the layout of a code picker form field: the label, the picked value's readable text, and
 * two buttons, one bound to DeleteEntityCmd and one to TakeEntityCmd of the UIAbstractPicker.
 */
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.Managers.Form;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    public class CodePickerFieldTemplate: BaseFormFieldTemplate
    {
        /// <summary>
        /// The template key is the Name of FormFieldType.CODE_PICKER.
        /// </summary>
        public CodePickerFieldTemplate() : base(FormFieldType.CODE_PICKER.Name)
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            return [
                   new VerticalPanel
                   {
                       // The whole outer panel is also bound to TakeEntityCmd, the same command as
                       // the list button, and this binding is disabled while ReadOnly is true.
                       KOBind = KOBuilder.Command<UIAbstractPicker>(x => x.TakeEntityCmd).AddDisable("ReadOnly"),
                       Children =
                       [
                           new VerticalPanel
                           {
                               Children =
                               [
                                   BuildFormLabel(uiwithDebugIfos),
                                   new HorizontalPanel
                                   {
                                       Children =
                                       [
                                           new Label
                                           {
                                               // The critical style is applied when the unwrapped
                                               // Validated value is false, because the value is
                                               // negated first: Validated false gives the critical
                                               // style, true gives none. The text shows
                                               // ReadablePickedValue rather than the raw picked
                                               // value.
                                               LabelKOBind = KOBuilder.CssCritical(PValue.from(KOHelpers.KoUnwrap("Validated")).Negate().Evaluate()).AddBindmode("Validated", KOBindmodeType.oneway, true),
                                               TextFieldKOBind = KOBuilder.Text("ReadablePickedValue")
                                           },
                                           new Button
                                           {
                                               KOBind = KOBuilder.Click<UIAbstractPicker>(x => x.DeleteEntityCmd),
                                               Icon = new Icon(IconType.CloseCircle)
                                           },
                                           new Button
                                           {
                                               KOBind = KOBuilder.Click<UIAbstractPicker>(x => x.TakeEntityCmd),
                                               Icon = new Icon(IconType.List)
                                           }
                                       ]
                                   }
                               ]
                           }
                       ]
                   }
            ];
        }
    }
}
