/*
 * Builds a notification list page as a server-side element tree, whose bindings are evaluated on
 * the client against MlNotificationMessageViewModel. The list repeats over MessageList and is
 * rendered only when that array is not empty. Each row binds to QrUserNotifications fields and
 * calls the root handlers SelectMessage, ClickAction and DeleteNotification. The page also
 * registers its script resource, its title and a translated header. BuildEntityDates is the one
 * virtual building block for the row content.
 */
using System.Collections.Generic;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels;
using MOT.Sql.QrUserNotifications.sql;
using static EvviRel.AppBase.UIXView.Elements.Styles.ElementLength;

namespace MOT.ViewModel.AbsenceRequest
{   
    [HtmlView]
    public class MLNotificationMessageView : BasePage
    {
        /// <summary>
        /// Path of the HTML view that this page class is bound to.
        /// </summary>
        public const string HtmlViewConst = "/notification/NotificationMessage.html";

        public MLNotificationMessageView() : base()
        {
            // Adds an extra script tag to the page head for a converters script. Every instance
            // gets it because it is set in the constructor.
            HeaderExt = "<script src='http://this.is.fake/js/converters.js'></script>";
        }

        /// <summary>
        /// Embedded script resource name. It uses the Notifications namespace even though this
        /// class is in AbsenceRequest.
        /// </summary>
        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Notifications.MLNotificationMessageView.js");
        }

        /// <summary>
        /// Returns a fixed, untranslated identifier rather than display text.
        /// </summary>
        public override string SetPageTitle()
        {
            return "MOT.ViewModel.Notifications.MLNotificationMessageView";
        }

        /// <summary>
        /// Falls back to "Notification Message" when no translation exists.
        /// </summary>
        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("NotificationMessage_Title", "Notification Message"), Html.Body);
        }


        protected override void Build(MainPanel mainPanel)
        {
            // Clicking a row marks it and calls SelectMessage. The trash icon uses a plain click
            // with bubbling stopped, so deleting does not also select the row. The trash icon is
            // shown only when comparing STATUS with "20" succeeds.
            mainPanel.AddChild(
                new List()
                {
                    KOBind = KOBuilder.Foreach<MlNotificationMessageViewModel>(x => x.MessageList),
                    Condition = KOHelpers.IsNotEmptyArray<MlNotificationMessageViewModel>(x => x.MessageList),

                    Children = {
                        new ListItem()
                        {
                            // The background expression runs on the client. A row whose STATUS is
                            // 10 gets '#FFC7C6', and every other row gets white.
                            Styles = StylesBuilder.BorderLeft(SpacingUnit.normal),
                            KOBind = KOBuilder.MarkingClick(KOHelpers.Root("SelectMessage")).AddStyle(KOStyleProperty.backgroundColor, $"{KOHelpers.KoUnwrap<QrUserNotifications>(x => x.STATUS)} == 10 ? '#FFC7C6' : '#FFFFFF'"),
                            Children = {
                                UIXBuilder.InfosAndActionPanel(
                                    new VerticalPanel()
                                    {
                                        Children = {
                                            new HorizontalPanel()
                                            {
                                                // Wrapping lets the sender name drop below the date,
                                                // which takes 90 percent of the width.
                                                Wrap = true,
                                                Children =
                                                {
                                                    new TextField()
                                                    {
                                                        // Formats the DATETIME field of the current
                                                        // notification as date-time text.
                                                        KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString<QrUserNotifications>(x => x.DATETIME)),
                                                        Flex   = new FlexLength(false, false, new ElementLength(90, ElementLength.LengthUnit.Percent)),
                                                        Style = TypographyUtility.TypographyStyle.Heading2,
                                                    },
                                                    new TextField(KOHelpers.KoUnwrap<QrUserNotifications>(x => x.FROMNAME), TypographyUtility.TypographyStyle.Heading3)
                                                    {
                                                        Style = TypographyUtility.TypographyStyle.Heading3
                                                    },
                                                }
                                            },
                                            new HorizontalPanel()
                                            {
                                                Wrap = true,
                                                Children = {
                                                    BuildEntityDates(),
                                                    new TextField(KOHelpers.KoUnwrap<QrUserNotifications>(x => x.MESSAGE), TypographyUtility.TypographyStyle.Heading3)
                                                }
                                            }
                                        }
                                    },
                                    new HorizontalPanel()
                                    {
                                        Gap = Gap.Small,
                                        Children = {
                                            new Icon(IconType.CircleOK)
                                            {
                                                // The confirm icon appears only when ACTIONTYPE
                                                // holds a valid value, and clicking it marks the
                                                // item and calls ClickAction.
                                                KOBind = KOBuilder.MarkingClick(KOHelpers.Root("ClickAction")),
                                                Condition = new PValue(KOHelpers.IsValidValue<QrUserNotifications>(x => x.ACTIONTYPE)).Evaluate()
                                            },
                                            new Icon(IconType.Trash)
                                            {
                                                KOBind = KOBuilder.Click(KOHelpers.Root("DeleteNotification")).AddStopBubble(true),
                                                Condition = new PValue(KOHelpers.Compare(KOHelpers.KoUnwrap<QrUserNotifications>(x => x.STATUS), "20")).Evaluate()
                                            }
                                        }
                                    },
                                    null)
                            }
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Virtual so derived pages can replace how the entity's time span is shown.
        /// </summary>
        protected virtual IElement BuildEntityDates()
        {
            // The helper formats both ENTITYSTARTDT and ENTITYENDDT into one text. The field does
            // not grow but may shrink, with an automatic basis.
            return new TextField(KOHelpers.ToDateTimeStringWithCollapsedDateIfEquals<QrUserNotifications>(x => x.ENTITYSTARTDT, x => x.ENTITYENDDT), TypographyUtility.TypographyStyle.Heading3)
            {
                Flex = new FlexLength(grow: false, shrink: true)
                {
                    Auto = true
                }
            };
        }
    }
}
