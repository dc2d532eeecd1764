using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.Sql.QrUserNotifications.sql;

namespace MOT.ViewModel.AbsenceRequest
{
    /// <summary>
    /// Page of one notification (a QrUserNotifications row): date, sender, the entity's dates and
    /// the message.
    /// </summary>
    public class MLNotificationMessageDetailView : BasePage
    {
        public override void SetJSFilePath() { }

        public override string SetPageTitle() => "MOT.ViewModel.Notifications.MLNotificationMessageDetailView";

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("NotificationMessageDetail_Title", "Notification"), Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.AddChild(new VerticalPanel()
            {
                Children =
                {
                    new LabelText(new Label(NlsStringUIX.Translate("NotificationMessage_Date", "Date")), new TextField() { KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString(KOHelpers.NameOf<QrUserNotifications>(x => x.DATETIME))) }),
                    new LabelText(new Label(NlsStringUIX.Translate("NotificationMessage_From", "From")), new TextField() { KOBind = KOBuilder.Text<QrUserNotifications>(x => x.FROMNAME) }),
                    new LabelText(new Label(NlsStringUIX.Translate("NotificationMessage_Start", "Start")), new TextField() { KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString(KOHelpers.NameOf<QrUserNotifications>(x => x.ENTITYSTARTDT))) }),
                    new LabelText(new Label(NlsStringUIX.Translate("NotificationMessage_End", "End")), new TextField() { KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString(KOHelpers.NameOf<QrUserNotifications>(x => x.ENTITYENDDT))) }),
                    new TextField() { KOBind = KOBuilder.Text<QrUserNotifications>(x => x.MESSAGE) }
                }
            });
        }
    }
}
