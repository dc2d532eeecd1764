/*
 * Renders "StaticPicture" fields as a label above a horizontally centred image whose source is
 * bound one-way to the field's BodyBase64, so the form only displays the picture and never changes
 * it.
 */
using EvviRel.AppBase.UIXView.Elements;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.UIX.Templates.Form;


public class StaticPictureTemplate : BaseFormFieldTemplate
{
    public StaticPictureTemplate() : base(["StaticPicture"])
    {
    }

    protected override BaseElement[] BuildFormControl(bool uiwithDebugIfos)
    {
        return [
            new VerticalPanel
            {
                Fit=true,
                Children = [
                    BuildFormLabel(uiwithDebugIfos),
                    new HorizontalPanel
                    {
                        AlignSelf=LayoutAlignment.Center,
                        Children = [
                            new Image()
                            {
                                // Whatever string BodyBase64 holds is written straight into the
                                // img src attribute with no prefix added here, so it must already
                                // be in a form the browser accepts there, such as a data URI.
                                KOBind = KOBuilder.Attr("src",KOHelpers.NameOf<UIStaticPicture>(x=>x.BodyBase64))
                                                  .AddBindmode<UIStaticPicture>(x=>x.BodyBase64,KOBindmodeType.oneway,true),
                                MaxWidth=ElementLength.Fit(),
                                Height=ElementLength.FitContent()
                            }
                        ]
                    }
                ]
            }
        ];
    }

}
