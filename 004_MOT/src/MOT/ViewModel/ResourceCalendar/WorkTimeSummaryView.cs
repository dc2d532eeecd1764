/*
 * Builds a Knockout-bound summary page for WorkTimeSummaryViewModel. Build adds a "no items" text
 * plus three collapsible panels for ended, planned and absence entries, each shown only while its
 * collection has items. Each panel holds a foreach list whose rows show a date header only when
 * the date changes, then a title with a time on the right. The binding strings call JavaScript
 * helpers by name: sameDateString, isEndedPlanned, getDateString, getDurationString and
 * getInterval. BuildHeader adds one header per Type value, and only the matching one is visible.
 */
using System;
using System.Collections.Generic;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.Sql.calendar;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;

#nullable enable
namespace MOT.ViewModel.ResourceCalendar;

public class WorkTimeSummaryView : BasePage
{
	public override void SetJSFilePath() => AddJSFilePath("MOT.ViewModel.ResourceCalendar.WorkTimeSummaryView.js");

	public override string SetPageTitle()
	{
		return "WorkTimeSummaryView";
	}

	protected override void Build(MainPanel mainPanel)
	{
		// KOHelpers.Any returns a JavaScript expression string; the ?? "" keeps the interpolation
		// below from inserting null.
		string anyWorkTimes = KOHelpers.Any((WorkTimeSummaryViewModel x) => x.WorkTimes) ?? "";
		string anyPlannedTimes = KOHelpers.Any((WorkTimeSummaryViewModel x) => x.PlannedTimes) ?? "";
		string anyAbsenceTimes = KOHelpers.Any((WorkTimeSummaryViewModel x) => x.AbsenceTimes) ?? "";
		TextField textField = new TextField(NlsStringUIX.Translate("WorktimeSummary_NoItems", "No Items"));
		// Each Any expression is wrapped in parentheses so the negation applies to the whole
		// expression. The text is visible only when all three collections are empty.
		textField.Condition = $"!({anyWorkTimes}) && !({anyPlannedTimes}) && !({anyAbsenceTimes})";
		mainPanel.AddChild(textField);

		CollapsablePanel endedPanel = new CollapsablePanel(new TextField(NlsStringUIX.Translate("ResourceWorktimeSummary_EndedEntries", "Ended calendars")));
		endedPanel.Condition = anyWorkTimes ?? "";
		// The spread inserts both alternative lists from _workTimeSummaryCategoryDayBuilder, then
		// the total row.
		endedPanel.Children =
		[
			.. _workTimeSummaryCategoryDayBuilder(),
			new LabelText(new Label(NlsStringUIX.Translate("ResourceWorktimeSummary_TotalHours", "Total Hours")), new TextField
			{
				KOBind = KOBuilder.Text(KOHelpers.ToReadableHourMinutes((WorkTimeSummaryViewModel x) => x.TotalWorkTime))
			})
		];
		mainPanel.AddChild(endedPanel);

		CollapsablePanel plannedPanel = new CollapsablePanel(new TextField(NlsStringUIX.Translate("ResourceWorktimeSummary_PlannedEntries", "Planned calendars")));
		plannedPanel.Condition = anyPlannedTimes ?? "";
		plannedPanel.Children.Add(_workTimeSummaryPlannedBuilder());
		mainPanel.AddChild(plannedPanel);

		CollapsablePanel absencePanel = new CollapsablePanel(new TextField(NlsStringUIX.Translate("ResourceWorktimeSummary_AbsenceEntries", "Absences")));
		absencePanel.Condition = anyAbsenceTimes ?? "";
		absencePanel.Children.Add(_workTimeSummaryCategoryBuilder());
		mainPanel.AddChild(absencePanel);
	}

	private IElement[] _workTimeSummaryCategoryDayBuilder()
	{
		// One PValue serves both conditions, once plain and once negated, so for any Type exactly
		// one of the two lists renders. Day view uses the day list; every other Type uses
		// durationList.
		PValue pValue = new PValue(KOHelpers.KoUnwrap((WorkTimeSummaryViewModel x) => x.Type) + " == 'day'");
		List dayList = _dayListBuilder(KOBuilder.Foreach((WorkTimeSummaryViewModel x) => x.WorkTimes));
		dayList.Condition = pValue.Evaluate();
		List durationList = _listBuilder(KOBuilder.Foreach((WorkTimeSummaryViewModel x) => x.WorkTimes), "WorkTimes", "getDurationString");
		durationList.Condition = pValue.Evaluate(negate: true);
		return new IElement[2] { dayList, durationList };
	}

	private IElement _workTimeSummaryCategoryBuilder()
	{
		return _listBuilder(KOBuilder.Foreach((WorkTimeSummaryViewModel x) => x.AbsenceTimes), "AbsenceTimes", "getDurationString");
	}

	private IElement _workTimeSummaryPlannedBuilder()
	{
		// Planned rows show getInterval(Begin, End) on the right instead of a duration.
		return _listBuilder(KOBuilder.Foreach((WorkTimeSummaryViewModel x) => x.PlannedTimes), "PlannedTimes", "getInterval");
	}

	/// <summary>
	/// Unlike _listBuilder, the header of an ended entry shows its Title rather than a date range.
	/// The header condition is hard-wired to the WorkTimes array.
	/// </summary>
	private List _dayListBuilder(KODataBind koBind)
	{
		List list = new List(ListStyle.None);
		list.KOBind = koBind;
		// Only one of the two headers can render for a row, because their isEndedPlanned tests are
		// mutually exclusive.
		list.AddChild(new TextField
		{
			Style = TypographyStyle.Meta,
			Padding = StylesBuilder.PaddingTop(),
			Condition = And.from(firstOrNotSameDateCondition("WorkTimes"), "isEndedPlanned( $data )").Evaluate(),
			KOBind = KOBuilder.Text(KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.Title))
		});
		list.AddChild(new TextField
		{
			Style = TypographyStyle.Meta,
			Padding = StylesBuilder.PaddingTop(),
			Condition = And.from(firstOrNotSameDateCondition("WorkTimes"), "!(isEndedPlanned( $data ))").Evaluate(),
			KOBind = KOBuilder.Text($"getDateString({KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.Begin)}, {KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.End)})")
		});
		// The row always renders: Title on the left, getDurationString(Begin, End) on the right.
		list.AddChild(new LeftAndRightText(new TextField
		{
			KOBind = KOBuilder.Text(KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.Title))
		}, new TextField
		{
			KOBind = KOBuilder.Text($"getDurationString({KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.Begin)}, {KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.End)})")
		}));
		return list;
	}

	/// <summary>
	/// nameOfList must be a root-level array property, since it is spliced into "$root." + list for
	/// the date comparison. jsTimePrintF is the name of the JavaScript function called with Begin
	/// and End.
	/// </summary>
	private List _listBuilder(KODataBind koBind, string nameOfList, string jsTimePrintF)
	{
		List list = new List(ListStyle.None);
		list.KOBind = koBind;
		// For ended entries, the header range spans FirstWorkStart to LastWorkEnd; other entries
		// use Begin and End.
		list.AddChild(new TextField
		{
			Style = TypographyStyle.Meta,
			Padding = StylesBuilder.PaddingTop(),
			Condition = And.from(firstOrNotSameDateCondition(nameOfList), "isEndedPlanned( $data )").Evaluate(),
			KOBind = KOBuilder.Text($"getDateString({KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.FirstWorkStart)}, {KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.LastWorkEnd)})")
		});
		list.AddChild(new TextField
		{
			Style = TypographyStyle.Meta,
			Padding = StylesBuilder.PaddingTop(),
			Condition = And.from(firstOrNotSameDateCondition(nameOfList), "!(isEndedPlanned( $data ))").Evaluate(),
			KOBind = KOBuilder.Text($"getDateString({KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.Begin)}, {KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.End)})")
		});
		list.AddChild(new LeftAndRightText(new TextField
		{
			KOBind = KOBuilder.Text(KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.Title))
		}, new TextField
		{
			KOBind = KOBuilder.Text($"{jsTimePrintF}({KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.Begin)}, {KOHelpers.KoUnwrap((QrPlannedCalendar x) => x.End)})")
		}));
		return list;
	}

	private string firstOrNotSameDateCondition(string list, bool negate = false)
	{
		// Example for three rows: row 0 always gets a header. Row 1 gets one only when
		// sameDateString($root.WorkTimes, 0, 1) is false, so consecutive same-date rows share one
		// header.
		return new PValue("($index() == 0 || !sameDateString( $root." + list + ", $index()-1, $index() ))").Evaluate(negate);
	}

	protected override void BuildHeader()
	{
		// Each header is appended to the body with its own strict-equality condition on Type. A
		// Type other than day, week or month shows no header.
		UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ResourceWorktimeSummary_DayTitle", "Overview Day Calendar Items"), base.Html.Body).Condition = KOHelpers.KoUnwrap((WorkTimeSummaryViewModel x) => x.Type) + " === 'day'";
		UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ResourceWorktimeSummary_WeekTitle", "Overview Week Calendar Items"), base.Html.Body).Condition = KOHelpers.KoUnwrap((WorkTimeSummaryViewModel x) => x.Type) + " === 'week'";
		UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ResourceWorktimeSummary_MonthTitle", "Overview Month Calendar Items"), base.Html.Body).Condition = KOHelpers.KoUnwrap((WorkTimeSummaryViewModel x) => x.Type) + " === 'month'";
	}
}
