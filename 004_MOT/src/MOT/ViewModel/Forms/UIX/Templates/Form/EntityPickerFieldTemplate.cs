/*
 * Draws "EntityPicker" fields as a label and the picked entity's readable text, with buttons to
 * delete or choose the entity. The outer panel carries a command binding to TakeEntityCmd that
 * ReadOnly disables. The inner Change button invokes TakeEntityCmd too, while Delete invokes
 * DeleteEntityCmd.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using AppBase.UIXView.KOBinding.JS;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form
{
    public class EntityPickerFieldTemplate : BaseFormFieldTemplate
    {
        public EntityPickerFieldTemplate() : base(new[] { "EntityPicker" })
        {
        }

        protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
        {
            return new BaseElement[]
            {
                new VerticalPanel()
                {
                    // Only this outer binding carries the ReadOnly disable; the two buttons below
                    // bind their commands without one.
                    KOBind = KOBuilder.Command<UIEntityPicker>(x => x.TakeEntityCmd)
                        .AddDisable("ReadOnly"),
                    Children =
                    {
                        new VerticalPanel()
                        {
                            Children =
                            {
                                BuildFormLabel(uiwithDebugIfos),
                                new HorizontalPanel()
                                {
                                    Children =
                                    {
                                        new Label() // Picked entity text
                                        {
                                            // The "critical" CSS state is the negation of the
                                            // unwrapped Validated value, so the text is marked
                                            // while Validated is false. For example,
                                            // Validated=false gives critical=true. The displayed
                                            // text comes from ReadablePickedValue.
                                            LabelKOBind = KOBuilder.CssCritical(PValue.from(KOHelpers.KoUnwrap("Validated")).Negate().Evaluate())
                                            .AddBindmode("Validated", KOBindmodeType.oneway), 
                                            TextFieldKOBind = KOBuilder.Text("ReadablePickedValue"), 
                                        },
                                        new Button() // Delete entity
                                        {
                                            KOBind = KOBuilder.Click<UIEntityPicker>(x => x.DeleteEntityCmd),
                                            Icon = new Icon(IconType.Trash) 
                                        } ,
                                        new Button() // Change entity
                                        {
                                            KOBind = KOBuilder.Click<UIEntityPicker>(x => x.TakeEntityCmd),
                                            Icon = new Icon(IconType.More) 
                                        },
                                    }    
                                }
                            }
                        }
                    },
                }
            };
        }
    }
}
