/*
 * Builds a Knockout-bound page that lists logistics alerts. A list bound to the root's
 * MlogisticsAlerts array repeats one panel per alert, showing its title and message and a
 * collapsible documents section with its attachments and a mark-as-read button. Clicks call the
 * root-level functions OpenAttachment and MarkAlertAsRead with ids read from the bound items.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.Communication.Datatypes;
using MOT.Storage.OM;
using MOT.ViewModel;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;

namespace MOT.ViewModel.MlogisticsAlerts
{
    public class MLogisticsAlertView : BasePage
    {
        public const string HtmlViewConst = "/resource/MlogisticsAlert.html";

        public override string SetPageTitle()
        {
            return "UIX.mLogistics.MLogisticsAlertView";
        }

        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.MlogisticsAlerts.MLogisticsAlertView.js");
        }

        protected override void BuildHeader()
        {
            // The title is looked up under MlogisticsAlert_Title, and the second argument is the
            // fallback text passed to the translator.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("MlogisticsAlert_Title", "Contract"), Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            // Each value inside the template is read from the current alert with KoUnwrap, so the
            // observable is unwrapped per item and not taken from the root.
            mainPanel.AddChild(
                new List(ListStyle.None, false)
                {
                    KOBind = KOBuilder.Foreach("MlogisticsAlerts"),
                    Children =
                    {
                        new ListItem(new VerticalPanel
                        {
                            Fit = true,
                            Children =
                            {
                                new LabelText(new Label(NlsStringUIX.Translate("MlogisticsAlert_AlertTitle", "Title"), TypographyStyle.Paragraph), new TextField(KOHelpers.KoUnwrap<MMlogisticsAlert>(x => x.AlertName), TypographyStyle.Meta)),
                                new LabelText(new Label(NlsStringUIX.Translate("MlogisticsAlert_Message", "Message"), TypographyStyle.Paragraph), new TextField(KOHelpers.KoUnwrap<MMlogisticsAlert>(x => x.AlertMessage), TypographyStyle.Meta)),
                                new CollapsablePanel(new Label(NlsStringUIX.Translate("MlogisticsAlert_Documents", "Documents"), TypographyStyle.Paragraph))
                                {
                                    // The panel and everything in it, including the mark-as-read
                                    // button, render only when the alert has a non-empty
                                    // attachment array. An alert without attachments therefore
                                    // shows only its title and message, and no read button. The
                                    // button's own condition negates Read, so it also disappears
                                    // once the alert is read.
                                    Condition = KOHelpers.IsNotEmptyArray<MMlogisticsAlert>(x => x.MlogisticsAlertAttachments),
                                    Children =
                                    {
                                        new List(ListStyle.None, false)
                                        {
                                            // Inside the inner foreach, $index counts attachments,
                                            // so ParentContext("$index") is used to pass the outer
                                            // alert's position. For the second attachment of the
                                            // third alert, OpenAttachment receives that
                                            // attachment's Id and 2. AddStopBubble keeps the click
                                            // from reaching enclosing elements.
                                            Hoverable = true,
                                            KOBind = KOBuilder.Foreach<MMlogisticsAlert>(x => x.MlogisticsAlertAttachments),
                                            Children =
                                            {
                                                new ListItem(new Label(KOHelpers.FillIfEmptyTxt<MMlogisticsAlertAttach>(x => x.Name, "--"), TypographyStyle.Paragraph) { Icon = new Icon(IconType.Download) })
                                                { KOBind = KOBuilder.Click(KOHelpers.Root($"OpenAttachment({KOHelpers.KoUnwrap<MMlogisticsAlertAttach>(x => x.Id)}, {KOHelpers.ParentContext("$index")})")).AddStopBubble(true) }
                                            }
                                        },
                                        new Button(NlsStringUIX.Translate("MlogisticsAlert_MarkAlertAsRead", "Mark as read"), TypographyStyle.Paragraph) { Width = ElementLength.FitContent(), Condition = new PValue( KOHelpers.KoUnwrap<MMlogisticsAlert>(x => x.Read)).Negate().Evaluate(), KOBind = KOBuilder.MarkingClick(KOHelpers.Root($"MarkAlertAsRead({KOHelpers.KoUnwrap<MMlogisticsAlert>(x => x.Id)})")), Icon = new Icon(IconType.CircleOK) }
                                    }
                                }
                            }
                        })
                    }
                });
        }

    }
}
