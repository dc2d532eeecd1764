/*
 * Renders the task details page as one vertical stack of label and value pairs, each value bound
 * to a field of MLTaskDetailsViewModel.MTask. Formatting sits in the binding expressions rather
 * than in C#: text fields go through KOHelpers.FillIfEmptyTxt with "--" as the fallback, times
 * through ToDateTimeStringSafe, and the duration through ToReadableHourMinutes. Appointment start
 * and end share one row, and every other entry takes its own line.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.KOBinding;

namespace MOT.ViewModel.Task
{
	public class MLTaskDetailsDetailsView : BasePage
	{
		public const string HtmlViewConst = "/task/TaskDetails.html";

		public MLTaskDetailsDetailsView() : base()
		{
			// HeaderExt is set to a raw script element that loads an external converters.js script
			// for this page.
			HeaderExt = "<script src='http://this.is.fake/js/converters.js'></script>";
		}

		public override string SetPageTitle()
		{
			return "MOT.ViewModel.Task.MLTaskDetailsDetailsView";
		}

		public override void SetJSFilePath()
		{
			AddJSFilePath("MOT.ViewModel.Task.MLTaskDetailsDetailsView.js");
		}

		protected override void BuildHeader()
		{
			UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("TaskDetails_OrderDetails", "Order Details"), Html.Body);
		}

		protected override void Build(MainPanel mainPanel)
		{
			var verticalPanel = new VerticalPanel();
			mainPanel.AddChild(verticalPanel);
			// Unlike every other value on this page, the status field receives the bare string
			// "TaskStatus" instead of a KOHelpers expression over MTask.
			verticalPanel.AddChild(new LabelText(new Label(NlsStringUIX.Translate("TaskDetails_TaskStatus", "Task Status"), TypographyUtility.TypographyStyle.Heading3), new TextField("TaskStatus", TypographyUtility.TypographyStyle.Paragraph)));
			// "--" is given as the fallback text for an empty ExternalId; the Disp Id entry below
			// does the same with MTask.Id.
			verticalPanel.AddChild(new LabelText(new Label(NlsStringUIX.Translate("TaskDetails_OrderDetails_ExternalId", "External Id"), TypographyUtility.TypographyStyle.Heading3), new TextField(KOHelpers.FillIfEmptyTxt<MLTaskDetailsViewModel>(x => x.MTask.ExternalId, "--"), TypographyUtility.TypographyStyle.Paragraph)));
			verticalPanel.AddChild(new LabelText(new Label(NlsStringUIX.Translate("TaskDetails_OrderDetails_DispId", "Disp Id"), TypographyUtility.TypographyStyle.Heading3), new TextField(KOHelpers.FillIfEmptyTxt<MLTaskDetailsViewModel>(x => x.MTask.Id, "--"), TypographyUtility.TypographyStyle.Paragraph)));
			// TextualElementsRow places appointment start (MTask.PlanDt) and appointment end
			// (MTask.DeadlineDt) side by side, both formatted through ToDateTimeStringSafe.
			verticalPanel.AddChild(UIXBuilder.TextualElementsRow(

                new LabelText(new Label(NlsStringUIX.Translate("TaskDetails_OrderDetails_AppointmentStart", "Appointment Start"), TypographyUtility.TypographyStyle.Heading3), new TextField(KOHelpers.ToDateTimeStringSafe<MLTaskDetailsViewModel>(x => x.MTask.PlanDt), TypographyUtility.TypographyStyle.Paragraph)),
                new LabelText(new Label(NlsStringUIX.Translate("TaskDetails_OrderDetails_AppointmentEnd", "Appointment End"), TypographyUtility.TypographyStyle.Heading3), new TextField(KOHelpers.ToDateTimeStringSafe<MLTaskDetailsViewModel>(x => x.MTask.DeadlineDt), TypographyUtility.TypographyStyle.Paragraph))

                )
            );

            // The duration is passed through ToReadableHourMinutes rather than being shown as the
            // raw MTask.Duration value.
            verticalPanel.AddChild(new LabelText(new Label(NlsStringUIX.Translate("TaskDetails_OrderDetails_TaskDuration", "Task Duration"), TypographyUtility.TypographyStyle.Heading3), new TextField(KOHelpers.ToReadableHourMinutes<MLTaskDetailsViewModel>(x => x.MTask.Duration), TypographyUtility.TypographyStyle.Paragraph)));
			// The job description text comes from MTask.InfoSe, again with "--" as the fallback.
			verticalPanel.AddChild(new LabelText(new Label(NlsStringUIX.Translate("TaskDetails_OrderDetails_JobDescription", "Job Description"), TypographyUtility.TypographyStyle.Heading3), new TextField(KOHelpers.FillIfEmptyTxt<MLTaskDetailsViewModel>(x => x.MTask.InfoSe, "--"), TypographyUtility.TypographyStyle.Paragraph)));
			// "Accepted On" reads TimeInfo.PreparationStarted and "Reported On" below reads
			// TimeInfo.LeaveField, so the labels do not match the property names; renaming or
			// swapping either timestamp must keep this mapping.
			verticalPanel.AddChild(new LabelText(new Label(NlsStringUIX.Translate("TaskDetails_OrderDetails_AcceptedOn", "Accepted On"), TypographyUtility.TypographyStyle.Heading3), new TextField(KOHelpers.ToDateTimeStringSafe<MLTaskDetailsViewModel>(x => x.MTask.TimeInfo.PreparationStarted), TypographyUtility.TypographyStyle.Paragraph)));
			verticalPanel.AddChild(new LabelText(new Label(NlsStringUIX.Translate("TaskDetails_OrderDetails_ReportedOn", "Reported On"), TypographyUtility.TypographyStyle.Heading3), new TextField(KOHelpers.ToDateTimeStringSafe<MLTaskDetailsViewModel>(x => x.MTask.TimeInfo.LeaveField), TypographyUtility.TypographyStyle.Paragraph)));
		}
	}
}
