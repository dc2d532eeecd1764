/*
 * Builds the task appointment page as a vertical form with four labelled inputs bound to
 * TaskAppointmentConfirmationViewModel: a calendar picker for the date, time pickers for begin and
 * end, and a remark field. The remark field appears only when the view model reports it as
 * visible. The page registers extra header markup and a client script resource, and it translates
 * the header text through NlsStringUIX. AppointmentConfirmed is a separate data class that carries
 * one appointment's id, texts, time span and colours.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using AppBase.UIXView.Elements.Base;

namespace MOT.ViewModel.TaskAppointment
{
    public class TaskAppointmentConfirmationView : EvviRel.AppBase.UIXView.BasePage
    {
        public const string HtmlViewConst = "/task/TaskAppointment.html";

        public TaskAppointmentConfirmationView()
        {
            // Stores a script tag in HeaderExt so that the picker script it names is part of the
            // page header; the three pickers built in Build use LoMobiscroll bindings.
            this.HeaderExt = @"<script src=""http://this.is.fake/js/loMobiscroll.js""></script> ";
        }

        public override string SetPageTitle()
        {
            // The title is the class name taken through nameof, so renaming the class changes the
            // title, and it is not translated, unlike the header.
            return nameof(TaskAppointmentConfirmationView);
        }

        public override void SetJSFilePath()
        {
            // The resource name is a fixed string, so renaming or moving this class does not
            // update it.
            AddJSFilePath("FENTEVEX.ViewModel.TaskAppointment.TaskAppointmentConfirmationView.js");
        }

        protected override void BuildHeader()
        {
            // Translate takes a key and an English fallback text, and the result becomes the page
            // header.
            UIXViewUtility.BuildKonomaHeader(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("TaskAppointment_Title", "Task appointment"), this.Html.Body);
        }
        protected override void Build(EvviRel.AppBase.UIXView.Panels.FlexPanel.MainPanel mainPanel)
        {
            // Each LabelInput pairs a paragraph-styled label with an InputField. The date picker's
            // MinDate of "now" keeps earlier dates from being offered. Both time pickers step in
            // 15 minutes up to 24:00, so a begin time can be, for example, 9:00, 9:15 or 9:30. The
            // remark input is bound two-way.
            mainPanel.AddChild(
                new VerticalPanel(Gap.Normal)
                {
                    Children =
                    {
                        new EvviRel.AppBase.UIXView.Elements.Composed.LabelInput(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("TaskAppointment_Date", "Date"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Paragraph),
                        new InputField(
                            EvviRel.AppBase.UIXView.KOBinding.KOBuilder.LoMobiscroll<TaskAppointmentConfirmationViewModel>(x => x.DateAppointment, new MobiscollConfig()
                                {
                                    Types = { MobiscrollTypes.Calendar },
                                    MinDate = "now"
                                }))
                        ),
                        new EvviRel.AppBase.UIXView.Elements.Composed.LabelInput(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("TaskAppointment_BeginTime", "Begin time"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Paragraph),
                        new InputField(
                            EvviRel.AppBase.UIXView.KOBinding.KOBuilder.LoMobiscroll<TaskAppointmentConfirmationViewModel>(x => x.TimeAppointmentFrom, new MobiscollConfig()
                                {
                                    Types = { MobiscrollTypes.Time },
                                    StepMinute = 15,
                                    MaxTime = "24:00"
                                }))
                        ),
                        new EvviRel.AppBase.UIXView.Elements.Composed.LabelInput(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("TaskAppointment_EndTime", "End time"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Paragraph),
                        new InputField(
                            EvviRel.AppBase.UIXView.KOBinding.KOBuilder.LoMobiscroll<TaskAppointmentConfirmationViewModel>(x => x.TimeAppointmentTo, new MobiscollConfig()
                                {
                                    Types = { MobiscrollTypes.Time },
                                    StepMinute = 15,
                                    MaxTime = "24:00"
                                }))
                        ),
                        new EvviRel.AppBase.UIXView.Elements.Composed.LabelInput(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("TaskAppointment_Remark", "Remark"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Paragraph),
                        new InputField(
                            EvviRel.AppBase.UIXView.KOBinding.KOBuilder.Input<TaskAppointmentConfirmationViewModel>(x => x.Remark, KOBindmodeType.twoway), true))
                        {
                            // Only the remark row has a Condition: the unwrapped RemarkVisible
                            // value decides whether it is shown, while the other three rows always
                            // render.
                            Condition = KOHelpers.KoUnwrap<TaskAppointmentConfirmationViewModel>(x => x.RemarkVisible)
                        },
                    }
                }
            ); 
        }
    }

    /// <summary>
    /// Holds one appointment: an integer id, an optional unique id and text, a start and end time,
    /// and two colour strings.
    /// </summary>
    public class AppointmentConfirmed
    {
        public int Id { get; set; }
        public string? UniqueId { get; set; }
        public string? Text { get; set; }
        /// <summary>
        /// A DateTime left unset keeps its default value, DateTime.MinValue.
        /// </summary>
        public System.DateTime Start { get; set; }
        public System.DateTime End { get; set; }
        public string Color { get; set; }
        public string TextColor { get; set; }
    }
}
