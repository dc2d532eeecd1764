/*
 * Defines the web-view page for a single task's report list, built on ReportListView. It names the
 * script view-model class, adds its script file after the base scripts and sets the header title.
 * After the base layout it appends two collapsible panels. Each panel shows only while its bound
 * view-model flag is true, and its row binds a click to a root view-model function and shows the
 * readable appointment text.
 */
using System.Linq.Expressions;

using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Elements;

namespace MOT.ViewModel.Report
{
    public class ChangeTaskStatusReportListView : ReportListView
    {
        /// <summary>
        /// Path of this page's HTML.
        /// </summary>
        public const string HtmlViewConst = "/task/report/ChangeTaskStatusReportList.html";

        /// <summary>
        /// Must match the class defined in the script added by SetJSFilePath.
        /// </summary>
        public override string JSViewModelClass => "ChangeTaskStatusReportListViewModelClass";

        public ChangeTaskStatusReportListView() : base()
        {

        }

        public override string SetPageTitle()
        {
            return "UIX.mLogistics.ChangeTaskStatusReportListView";
        }

        public override void SetJSFilePath()
        {
            // Base scripts are added first, so this view's script comes after them.
            base.SetJSFilePath();
            AddJSFilePath("MOT.ViewModel.Report.ChangeTaskStatusReportListView.js");
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ReportView_Title", "Report"), Html.Body);
        }

        /**
         * Builds the panel to set the appointment.
         */
        protected IPanel SetAppointmentPanelBuilder()
        {
            var panel = new CollapsablePanel(
                new Label(NlsStringUIX.Translate("ReportView_SetAppointment", "Set Appointment"), TypographyUtility.TypographyStyle.Heading1),
                false
            );
            // Shown only while the view model's IsSetAppointmentVisible is true;
            // ChangePacketStatusReportListViewModel copies this flag into the view model it
            // creates.
            panel.Condition = KOHelpers.KoUnwrap<MOT.ViewModel.Report.ChangeTaskStatusReportListViewModel>(x => x.IsSetAppointmentVisible);
            var innerPanel = panel.Children;

            var componentsList = new List(ListStyle.None);
            var componentsListChildren = componentsList.Children;

            var horizontalPanel = new HorizontalPanel();
            // A click anywhere on the row calls the root view model's SetAppointment.
            horizontalPanel.KOBind = KOBuilder.Click(KOHelpers.Root("SetAppointment"));
            horizontalPanel.Children.Add(
                new LabelText(
                    new Label(NlsStringUIX.Translate("ReportView_NewAppointment", "New Appointment"), TypographyUtility.TypographyStyle.Heading1),
                    new TextField(KOHelpers.Root("readeableAppointment")),
                    LabelTextLayout.column
                ).Outstretch()
            );
            componentsListChildren.Add(new ListItem(horizontalPanel));

            innerPanel.Add(componentsList);
            return panel;
        }

        /**
         * Builds the panel for appointment booking.
         */
        protected IPanel AppointmentBookingPanelBuilder()
        {
            var panel = new CollapsablePanel(
                new Label(NlsStringUIX.Translate("ReportView_AppointmentBooking", "Appointment Booking"), TypographyUtility.TypographyStyle.Heading1),
                false
            );
            panel.Condition = KOHelpers.KoUnwrap<MOT.ViewModel.Report.ChangeTaskStatusReportListViewModel>(x => x.IsSetAppointmentSlotVisible);
            var innerPanel = panel.Children;

            var componentsList = new List(ListStyle.None);
            var componentsListChildren = componentsList.Children;

            var horizontalPanel = new HorizontalPanel();
            // Same layout as the set-appointment panel, but a click calls AppointmentBooking and
            // visibility follows IsSetAppointmentSlotVisible.
            horizontalPanel.KOBind = KOBuilder.Click(KOHelpers.Root("AppointmentBooking"));
            horizontalPanel.Children.Add(
                new LabelText(
                    new Label(NlsStringUIX.Translate("ReportView_BookingAppointment", "Booking"), TypographyUtility.TypographyStyle.Heading1),
                    new TextField(KOHelpers.Root("readeableAppointment")),
                    LabelTextLayout.column
                ).Outstretch()
            );
            componentsListChildren.Add(new ListItem(horizontalPanel));

            innerPanel.Add(componentsList);
            return panel;
        }

        /// <summary>
        /// The two appointment panels are appended after the base report list content, in this
        /// order.
        /// </summary>
        protected override void Build(MainPanel mainPanel)
        {
            base.Build(mainPanel);
            mainPanel.AddChild(SetAppointmentPanelBuilder());
            mainPanel.AddChild(AppointmentBookingPanelBuilder());
        }
    }
}
