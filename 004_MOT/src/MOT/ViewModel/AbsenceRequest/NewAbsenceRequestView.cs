/*
 * Declares the absence-request page, which is built from view-model bindings: the header shows a
 * create title or an edit title, and the body is a column of fields bound to
 * NewAbsenceRequestViewModel properties. Most fields come in pairs. One member of each pair is an
 * editable control shown when IsAbsenceRequestEditable holds, and the other is a read-only text
 * shown under the negated predicate. The time pickers, time zone, status, comment and
 * deletion-notice fields have further conditions that are composed from PValue predicates over the
 * same view model.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

using EvviRel.AppBase.UIXView;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using static EvviRel.AppBase.UIXView.KOBinding.KOHelpers;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace MOT.ViewModel.AbsenceRequest
{
    public class NewAbsenceRequestView : BasePage
    {
        public NewAbsenceRequestView()
            : base()
        {
            // HeaderExt carries a script tag into the page header that loads the loMobiscroll
            // script; the LoMobiscroll bindings used for the date and time pickers in Build appear
            // to depend on it.
            HeaderExt = "<script src=\"http://this.is.fake/loMobiscroll/src/js/loMobiscroll.js\"></script>";
        }

        #region overrides

        /// <summary>
        /// Registers the page's companion script by its resource-style name, which follows the
        /// namespace and class name of this view.
        /// </summary>
        public override void SetJSFilePath()
        {
            this.AddJSFilePath("MOT.ViewModel.AbsenceRequest.NewAbsenceRequestView.js");
        }

        /// <summary>
        /// Returns the fully qualified type name as the page title string.
        /// </summary>
        public override string SetPageTitle()
        {
            return "MOT.ViewModel.AbsenceRequest.NewAbsenceRequestView";
        }


        /// <summary>
        /// Builds the predicates first so that each one is reused across several children; every
        /// child is then appended to the main panel in display order, and each carries its own
        /// visibility Condition.
        /// </summary>
        protected override void Build(MainPanel mainPanel)
        {
            // isNewAbs and allowChanges drive most of the conditions below; allowChanges chooses
            // between the editable member and the read-only member of each field pair.
            var isNewAbs = new PValue(KoUnwrap<NewAbsenceRequestViewModel>(x => x.CreatingNewAbsence));
            var allowChanges = new PValue(KoUnwrap<NewAbsenceRequestViewModel>(x => x.IsAbsenceRequestEditable));

            var additionalInfo = new PValue(KoUnwrap<NewAbsenceRequestViewModel>(x => x.AdditionalinfoIsPresent));
            var isTimeFramed = new PValue(KoUnwrap<NewAbsenceRequestViewModel>(x => x.TimeFixed));
            var isTimeInterval = new PValue(KoUnwrap<NewAbsenceRequestViewModel>(x => x.SelectedTimeIntervalCode));
            // The time pickers are disabled when any one of these three predicates holds. For
            // example, if TimeFixed is true, both time inputs are disabled even when no additional
            // info is present and no interval code is selected.
            var AdditionalCondition = Or.from(new List<IPredicate> { additionalInfo, isTimeFramed, isTimeInterval });
            var ShowTimeZone = new PValue(KoUnwrap<NewAbsenceRequestViewModel>(x => x.ShowTimeZone));
            var ShowNoticeForDeletingAccepted = new PValue(KoUnwrap<NewAbsenceRequestViewModel>(x => x.ShowNoticeForDeletingAccepted));

            // Alias for mainPanel; the children are added to it directly.
            var ElementsBuilder = mainPanel;

            ElementsBuilder.AddChild(new LabelText(new Label(NlsStringUIX.Translate("NewAbsenceRequest_Status", "Status")),
                new Badge(new TextField(){
                    KOBind = KOBuilder.Text<NewAbsenceRequestViewModel>(x => x.Status)
                })
                {
                    KOBind = KOBuilder.Style<NewAbsenceRequestViewModel>(KOStyleProperty.backgroundColor, x => x.StatusColor)
                })
            //Creating the panel is a condition
            { Condition = (new PValue(KoUnwrap<NewAbsenceRequestViewModel>(x => x.Status)).And(isNewAbs.Negate())).Evaluate() });

            // Editable type selector. Its choices come from TypeList and its value is written to
            // SelectedTypeCode.
            ElementsBuilder.AddChild(new LabelSelect(new Label(NlsStringUIX.Translate("NewAbsenceRequest_Type", "Type")), new Select() {KOBind = KOBuilder.LOVSelect<NewAbsenceRequestViewModel>(x => x.SelectedTypeCode, x => x.TypeList) })
            { Condition = allowChanges.Evaluate() });
            // Read-only counterpart of the type selector; it shows the text of the list entry
            // matching SelectedTypeCode rather than the raw code.
            ElementsBuilder.AddChild(new LabelText(new Label(NlsStringUIX.Translate("NewAbsenceRequest_Type", "Type")),
                    new TextField() { KOBind = KOBuilder.Text(ToLOVText<NewAbsenceRequestViewModel>(x => x.SelectedTypeCode, x => x.TypeList)) })
                { Condition = allowChanges.Negate().Evaluate() });


            // The selected time interval also feeds AdditionalCondition, so picking an interval
            // here affects whether the time pickers are disabled.
            ElementsBuilder.AddChild(new LabelSelect(new Label(NlsStringUIX.Translate("NewAbsenceRequest_TimeInterval", "Time Interval")), new Select() { KOBind = KOBuilder.LOVSelect<NewAbsenceRequestViewModel>(x => x.SelectedTimeIntervalCode, x => x.TimeIntervalList) })
            { Condition = allowChanges.Evaluate() });
            ElementsBuilder.AddChild(new LabelText(new Label(NlsStringUIX.Translate("NewAbsenceRequest_TimeInterval", "Time Interval")), new TextField() { KOBind = KOBuilder.Text(ToLOVText<NewAbsenceRequestViewModel>(x => x.SelectedTimeIntervalCode, x => x.TimeIntervalList)) })
                { Condition = allowChanges.Negate().Evaluate() });


            // Begin date and time sit side by side. The calendar is limited by MinDate "now", and
            // the time picker moves in 15-minute steps up to a MaxTime of "24:00".
            ElementsBuilder.AddChild(new HorizontalPanel(
                new LabelInput(new Label(NlsStringUIX.Translate("NewAbsenceRequest_BeginDate", "Begin Date")), KOBuilder.LoMobiscroll<NewAbsenceRequestViewModel>(x => x.BeginDate,
                new MobiscollConfig() { Types = { MobiscrollTypes.Calendar }, MinDate = "now"})),
                new LabelInput(new Label(NlsStringUIX.Translate("NewAbsenceRequest_BeginHour", "Begin Time")), new InputField()
                {
                    Input = new BaseInputField() { KOBind = KOBuilder.LoMobiscroll<NewAbsenceRequestViewModel>(x => x.BeginTime,
                        new MobiscollConfig() { Types = { MobiscrollTypes.Time}, StepMinute = 15, MaxTime = "24:00"})
                        .AddDisable(AdditionalCondition.Evaluate()) },
                    InputType = InputType.Text
                })
            )
            { Condition = allowChanges.Evaluate() });

            // In read-only mode the begin date and the hour-minute time are combined into one line
            // joined by " - " through TryJoin.
            ElementsBuilder.AddChild(new LabelText(new Label(NlsStringUIX.Translate("NewAbsenceRequest_Begin", "Begin")),
                    new TextField() { KOBind = KOBuilder.Text(TryJoin(" - ", ToDateString<NewAbsenceRequestViewModel>(x => x.BeginDate), ToHourMinutesString<NewAbsenceRequestViewModel>(x => x.BeginTime))) })
                { Condition = allowChanges.Negate().Evaluate() });

            // Mirrors the begin row for the end values, with one difference: the end date picker
            // is shown only when AllowMultipleDaySelection holds, so single-day requests show just
            // the end time.
            ElementsBuilder.AddChild(new HorizontalPanel(
                new LabelInput(new Label(NlsStringUIX.Translate("NewAbsenceRequest_EndDate", "End Date")), KOBuilder.LoMobiscroll<NewAbsenceRequestViewModel>(x => x.EndDate,
                new MobiscollConfig() { Types = { MobiscrollTypes.Calendar }, MinDate = "now" }))
                { Condition = KoUnwrap<NewAbsenceRequestViewModel>(x => x.AllowMultipleDaySelection) },
                new LabelInput(new Label(NlsStringUIX.Translate("NewAbsenceRequest_EndHour", "End Time")), new InputField()
                {
                    Input = new BaseInputField() { KOBind = KOBuilder.LoMobiscroll<NewAbsenceRequestViewModel>(x => x.EndTime,
                        new MobiscollConfig() { Types = { MobiscrollTypes.Time }, StepMinute = 15, MaxTime = "24:00" })
                        .AddDisable(AdditionalCondition.Evaluate()) },
                    InputType = InputType.Text
                })
            )
            { Condition = allowChanges.Evaluate() });


            // Read-only end line, built the same way as the begin line.
            ElementsBuilder.AddChild(new LabelText(new Label(NlsStringUIX.Translate("NewAbsenceRequest_End", "End")),
                    new TextField() { KOBind = KOBuilder.Text(TryJoin(" - ", ToDateString<NewAbsenceRequestViewModel>(x => x.EndDate), ToHourMinutesString<NewAbsenceRequestViewModel>(x => x.EndTime))) })
                { Condition = allowChanges.Negate().Evaluate() });

            // The time zone appears only when ShowTimeZone is true; it is then editable or
            // read-only depending on allowChanges.
            ElementsBuilder.AddChild(new LabelSelect(new Label(NlsStringUIX.Translate("NewAbsenceRequest_TimeZone", "TimeZone")), new Select() { KOBind = KOBuilder.LOVSelect<NewAbsenceRequestViewModel>(x => x.TimeZone, x => x.TimeZoneLov) })
            { Condition = And.from(ShowTimeZone.Evaluate(), allowChanges.Evaluate()).Evaluate() });
            // Read-only time zone text, taken from TimeZoneLov through the selected TimeZone code.
            ElementsBuilder.AddChild(new LabelText(new Label(NlsStringUIX.Translate("NewAbsenceRequest_TimeZone", "TimeZone")),
                    new TextField() { KOBind = KOBuilder.Text(ToLOVText<NewAbsenceRequestViewModel>(x => x.TimeZone, x => x.TimeZoneLov)) })
                { Condition = And.from(ShowTimeZone.Evaluate(), allowChanges.Negate().Evaluate()).Evaluate() });


            // Description uses two-way binding updated after each keydown, so the view model sees
            // every keystroke rather than only committed changes.
            ElementsBuilder.AddChild(new LabelInput(new Label(NlsStringUIX.Translate("NewAbsenceRequest_Description", "Description")),
                KOBuilder.Input<NewAbsenceRequestViewModel>(x => x.Description, KOBindmodeType.twoway, KOValueUpdateType.afterkeydown), true)
                { Condition = allowChanges.Evaluate() });
            // FillIfEmptyTxt supplies display text when Description is empty, so the read-only row
            // is never left blank.
            ElementsBuilder.AddChild(new LabelText(new Label(NlsStringUIX.Translate("NewAbsenceRequest_Description", "Description")),
                    new TextField() { KOBind = KOBuilder.Text(FillIfEmptyTxt<NewAbsenceRequestViewModel>(x => x.Description)) })
                { Condition = allowChanges.Negate().Evaluate() });

            // Comment has no editable form. It is shown only in read-only mode, and only when
            // Comment is neither null nor empty.
            ElementsBuilder.AddChild(new LabelText(new Label(NlsStringUIX.Translate("NewAbsenceRequest_Comment", "Comment")),
                    new TextField() { KOBind = KOBuilder.Text(FillIfEmptyTxt<NewAbsenceRequestViewModel>(x => x.Comment)) })
                { Condition = And.from(allowChanges.Negate(), new PValue(StringNullOrEmpty<NewAbsenceRequestViewModel>(x => x.Comment)).Negate()).Evaluate() });

            //Deleting Absence order form


            ElementsBuilder.AddChild(new LabelSelect(new Label(NlsStringUIX.Translate("NewAbsenceRequest_Select_Notice", "Select Notice")), new Select() { KOBind = KOBuilder.LOVSelect<NewAbsenceRequestViewModel>(x => x.SelectedNoticeCode, x => x.DeletingNoticeList) })
                   { Condition = ShowNoticeForDeletingAccepted.Evaluate() });

            // The deletion notice text input and the notice selector above it share the same
            // condition, ShowNoticeForDeletingAccepted, so they appear together.
            ElementsBuilder.AddChild(new LabelInput(new Label(NlsStringUIX.Translate("NewAbsenceRequest_DeletingNotice", "Deleting Notice")),
                KOBuilder.Input<NewAbsenceRequestViewModel>(x => x.DeletingNotice, KOBindmodeType.twoway, KOValueUpdateType.afterkeydown), true)
                { Condition = ShowNoticeForDeletingAccepted.Evaluate() });
        }

        /// <summary>
        /// Builds two headers under complementary conditions on CreatingNewAbsence: the create
        /// title for a new request and the edit title otherwise.
        /// </summary>
        protected override void BuildHeader()
        {
            var isAddFormActive = new PValue(KoUnwrap<NewAbsenceRequestViewModel>(x => x.CreatingNewAbsence));
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("NewAbsenceRequest_TitleCreate", "Create Absence Request"), this.Html.Body).Condition = isAddFormActive.Evaluate();
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("NewAbsenceRequest_TitleEdit", "Edit Absence Request"), this.Html.Body).Condition = isAddFormActive.Negate().Evaluate();
        }
        #endregion overrides
    }
}
