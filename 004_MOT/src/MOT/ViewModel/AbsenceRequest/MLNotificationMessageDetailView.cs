/*
 * Builds the read-only detail page for the notification held in
 * MlNotificationMessageViewModel.SelectedMessage. Every field binds to a property of
 * SelectedMessage, so the view model must set that message before the page renders.
 */
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace MOT.ViewModel.AbsenceRequest
{
    /// <summary>
    /// Page of the notification chosen in MlNotificationMessageViewModel (SelectedMessage): date, sender, the entity's dates and
    /// the message.
    /// </summary>
    public class MLNotificationMessageDetailView : BasePage
    {
        /// <summary>
        /// The page has no script of its own and does nothing beyond its bindings.
        /// </summary>
        public override void SetJSFilePath() { }

        public override string SetPageTitle() => "MOT.ViewModel.Notifications.MLNotificationMessageDetailView";

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("NotificationMessageDetail_Title", "Notification"), Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            // The date, start and end values are passed through ToDateTimeString, with their
            // binding paths taken from NameOf. The sender is shown as raw text, and the message
            // body comes last without a label.
            mainPanel.AddChild(new VerticalPanel()
            {
                Children =
                {
                    new LabelText(new Label(NlsStringUIX.Translate("NotificationMessage_Date", "Date")), new TextField() { KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString(KOHelpers.NameOf<MlNotificationMessageViewModel>(x => x.SelectedMessage.DATETIME))) }),
                    new LabelText(new Label(NlsStringUIX.Translate("NotificationMessage_From", "From")), new TextField() { KOBind = KOBuilder.Text<MlNotificationMessageViewModel>(x => x.SelectedMessage.FROMNAME) }),
                    new LabelText(new Label(NlsStringUIX.Translate("NotificationMessage_Start", "Start")), new TextField() { KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString(KOHelpers.NameOf<MlNotificationMessageViewModel>(x => x.SelectedMessage.ENTITYSTARTDT))) }),
                    new LabelText(new Label(NlsStringUIX.Translate("NotificationMessage_End", "End")), new TextField() { KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString(KOHelpers.NameOf<MlNotificationMessageViewModel>(x => x.SelectedMessage.ENTITYENDDT))) }),
                    new TextField() { KOBind = KOBuilder.Text<MlNotificationMessageViewModel>(x => x.SelectedMessage.MESSAGE) }
                }
            });
        }
    }
}
