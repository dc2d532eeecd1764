/*
 * Renders fields of type Button as one button in a horizontal panel. Each click writes the current
 * time in milliseconds into Value, so every press changes the field's value. The button is
 * disabled while ReadOnly is true, and its label shows the field label with the shared help icon.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    public class ButtonFormFieldTemplate : BaseFormFieldTemplate
    {
        public ButtonFormFieldTemplate() : base(new string[] { "Button" })
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {

           return new BaseElement[] { new  HorizontalPanel(){
                Children = { 
                             new Button()
                                {
                                   // Date.getTime() gives milliseconds since the epoch, so two
                                   // presses produce different values.
                                   KOBind = KOBuilder.Click(""" function() {var d = new Date();var n = d.getTime();Value(n);}""")
                                                               .AddDisable("ReadOnly") 
                                                               .AddBindmode("ReadOnly", KOBindmodeType.oneway, true),
                                   Label = new Label
                                   {
                                      TextFieldKOBind = KOBuilder.Text<UIFieldBase>(x => x.Label),
                                      Icon = BuildHelpText()
                                   }
                                } ,
                              }
                        } };
        }
    }
}
