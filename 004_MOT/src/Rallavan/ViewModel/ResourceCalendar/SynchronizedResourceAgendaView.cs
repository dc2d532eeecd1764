/*
 * Builds the agenda page's element tree and binds it to SynchronizedResourceAgendaViewModel
 * through KO bindings. The overrides supply the page title, the page's JS file, a translated
 * header and a fixed header that shows the AgendaFrom and AgendaTo dates. Build nests two lists:
 * the outer one repeats over GroupedCalendarItems as collapsible groups, and the inner one repeats
 * over each group's CalendarItems. ListItemBuilder and RowsBuilder produce the element for a
 * single calendar item.
 */
using MOT.Query;
using MOT.Sql.calendar;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
namespace Rallavan.ViewModel.ResourceCalendar
{
    public class SynchronizedResourceAgendaView : EvviRel.AppBase.UIXView.BasePage
    {
        public SynchronizedResourceAgendaView() : base()
        {
            // HeaderExt carries raw markup into the page header, here one extra script element.
            base.HeaderExt = "<script src='http://this.is.fake/js/converters.js'></script>";
        }
        public override string SetPageTitle()
        {
            return "MOT.ViewModel.ResourceCalendar.SynchronizedResourceAgendaView";
        }
        public override void SetJSFilePath()
        {
            this.AddJSFilePath("MOT.ViewModel.ResourceCalendar.SynchronizedResourceAgendaView.js");
        }
        protected override void BuildHeader()
        {
            EvviRel.AppBase.UIXView.UIXViewUtility.BuildKonomaHeader(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("AgendaView_Title","Agenda View"), base.Html.Body);
        }
        protected override void BuildMainPanelFixedHeader(ref EvviRel.AppBase.UIXView.Panels.FlexPanel.VerticalPanel fixedHeader)
        {
            // Builds one row with two label-and-value pairs laid out as columns, From and To, each
            // showing a view-model date through ToDateString. The lambdas are compiled property
            // references, so renaming AgendaFrom or AgendaTo updates these bindings or breaks the
            // build.
            fixedHeader.AddChildren(new EvviRel.AppBase.UIXView.Elements.Base.IElement[]{EvviRel.AppBase.UIXView.UIXBuilder.TextualElementsRow(new EvviRel.AppBase.UIXView.Elements.Base.ITextualElement[]{new EvviRel.AppBase.UIXView.Elements.Composed.LabelText(new EvviRel.AppBase.UIXView.Elements.Base.Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("From","From"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Label), new EvviRel.AppBase.UIXView.Elements.Base.TextField(EvviRel.AppBase.UIXView.KOBinding.KOHelpers.ToDateString<MOT.ViewModel.ResourceCalendar.SynchronizedResourceAgendaViewModel>((MOT.ViewModel.ResourceCalendar.SynchronizedResourceAgendaViewModel x) => x.AgendaFrom, true), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), EvviRel.AppBase.UIXView.Elements.Composed.LabelTextLayout.column, null), new EvviRel.AppBase.UIXView.Elements.Composed.LabelText(new EvviRel.AppBase.UIXView.Elements.Base.Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("To","To"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Label), new EvviRel.AppBase.UIXView.Elements.Base.TextField(EvviRel.AppBase.UIXView.KOBinding.KOHelpers.ToDateString<MOT.ViewModel.ResourceCalendar.SynchronizedResourceAgendaViewModel>((MOT.ViewModel.ResourceCalendar.SynchronizedResourceAgendaViewModel x) => x.AgendaTo, true), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), EvviRel.AppBase.UIXView.Elements.Composed.LabelTextLayout.column, null)})});
        }
        protected override void Build(EvviRel.AppBase.UIXView.Panels.FlexPanel.MainPanel mainPanel)
        {
            // The outer list has no list style, and its Foreach binding over GroupedCalendarItems
            // is one-way.
            EvviRel.AppBase.UIXView.Panels.List list = new EvviRel.AppBase.UIXView.Panels.List(EvviRel.AppBase.UIXView.Panels.ListStyle.None, false);
            list.KOBind = EvviRel.AppBase.UIXView.KOBinding.KOBuilder.Foreach<MOT.ViewModel.ResourceCalendar.SynchronizedResourceAgendaViewModel>((MOT.ViewModel.ResourceCalendar.SynchronizedResourceAgendaViewModel x) => x.GroupedCalendarItems, EvviRel.AppBase.UIXView.KOBinding.KOItems.KOBindmodeType.oneway);
            System.Collections.Generic.List<EvviRel.AppBase.UIXView.Elements.Base.ListItem> children = list.Children;
            // Each group is a collapsible panel titled by the group's KeyStringValue, shown as --
            // when empty. KeyStringValue is given as a string, so renaming that property neither
            // updates this binding nor causes a compile error.
            EvviRel.AppBase.UIXView.Panels.FlexPanel.CollapsablePanel collapsablePanel = new EvviRel.AppBase.UIXView.Panels.FlexPanel.CollapsablePanel(new EvviRel.AppBase.UIXView.Elements.Base.TextField(EvviRel.AppBase.UIXView.KOBinding.KOHelpers.FillIfEmptyTxt("KeyStringValue", "--"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.ParagraphBold), false, false);
            collapsablePanel.Fit = true;
            System.Collections.Generic.List<EvviRel.AppBase.UIXView.Elements.Base.IElement> children2 = collapsablePanel.Children;
            EvviRel.AppBase.UIXView.Panels.List list2 = new EvviRel.AppBase.UIXView.Panels.List(EvviRel.AppBase.UIXView.Panels.ListStyle.None, false);
            // Inside the outer Foreach the binding context is a GroupedCalendarItems, which is why
            // this lambda is typed on it rather than on the page view model.
            list2.KOBind = EvviRel.AppBase.UIXView.KOBinding.KOBuilder.Foreach<MOT.ViewModel.ResourceCalendar.GroupedCalendarItems>((MOT.ViewModel.ResourceCalendar.GroupedCalendarItems x) => x.CalendarItems, EvviRel.AppBase.UIXView.KOBinding.KOItems.KOBindmodeType.oneway);
            // The single item built here is the per-entry content of the inner Foreach, so the
            // bindings inside it are written against ICalendarItem.
            list2.Children.Add(this.ListItemBuilder());
            children2.Add(list2);
            // The outer list gets exactly one child, the collapsible panel, which its Foreach
            // repeats for every group.
            children.Add(new EvviRel.AppBase.UIXView.Elements.Base.ListItem(collapsablePanel));
            mainPanel.AddChild(list);
        }
        private EvviRel.AppBase.UIXView.Elements.Base.ListItem ListItemBuilder()
        {
            // Builds the element for one calendar item: a left border whose color is bound to the
            // item's Color, the text rows on the left and a report-count badge on the right.
            EvviRel.AppBase.UIXView.Elements.Base.ListItem listItem = new EvviRel.AppBase.UIXView.Elements.Base.ListItem();
            listItem.Styles = EvviRel.AppBase.UIXView.Elements.Styles.StylesBuilder.BorderLeft(EvviRel.AppBase.UIXView.Elements.Styles.ElementLength.SpacingUnit.smaller);
            // The click binding targets SelectedItem on the root, which Root reaches from inside
            // the nested Foreach contexts, while the border color comes from the current item.
            listItem.KOBind = EvviRel.AppBase.UIXView.KOBinding.KOBuilder.MarkingClick(EvviRel.AppBase.UIXView.KOBinding.KOHelpers.Root("SelectedItem")).AddStyle(EvviRel.AppBase.UIXView.KOBinding.KOItems.KOStyleProperty.borderColor, EvviRel.AppBase.UIXView.KOBinding.KOHelpers.KoUnwrap<MOT.Sql.calendar.ICalendarItem>((MOT.Sql.calendar.ICalendarItem x) => x.Color));
            System.Collections.Generic.List<EvviRel.AppBase.UIXView.Elements.Base.IElement> children = listItem.Children;
            // The badge shows FilledReportsCounter and uses that same value as its Condition, so
            // whether it appears follows the counter. These bindings are strings on $data, the
            // current calendar item, and the compiler does not check them.
            children.Add(EvviRel.AppBase.UIXView.UIXBuilder.LeftRightInfoPanel(new EvviRel.AppBase.UIXView.Elements.Base.IElement[]{this.RowsBuilder()}, new EvviRel.AppBase.UIXView.Elements.Base.IElement[]{new EvviRel.AppBase.UIXView.Elements.Base.Badge(new EvviRel.AppBase.UIXView.Elements.Base.TextField(EvviRel.AppBase.UIXView.KOBinding.KOHelpers.KoUnwrap("$data.FilledReportsCounter"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), null){Condition = EvviRel.AppBase.UIXView.KOBinding.KOHelpers.KoUnwrap("$data.FilledReportsCounter"), Variant = EvviRel.AppBase.UIXView.Elements.Base.BadgeVariant.defaultBadge}}));
            return listItem;
        }
        /// <summary>
        /// Protected virtual so that a derived page can replace the text rows while keeping the
        /// item's border, click binding and badge.
        /// </summary>
        protected virtual EvviRel.AppBase.UIXView.Panels.FlexPanel.VerticalPanel RowsBuilder()
        {
            EvviRel.AppBase.UIXView.Panels.FlexPanel.VerticalPanel verticalPanel = new EvviRel.AppBase.UIXView.Panels.FlexPanel.VerticalPanel();
            verticalPanel.Fit = true;
            System.Collections.Generic.List<EvviRel.AppBase.UIXView.Elements.Base.IElement> children = verticalPanel.Children;
            EvviRel.AppBase.UIXView.Elements.Base.TextField textField = new EvviRel.AppBase.UIXView.Elements.Base.TextField();
            textField.Style = EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Label;
            textField.KOBind = EvviRel.AppBase.UIXView.KOBinding.KOBuilder.Text<MOT.Sql.calendar.ICalendarItem>((MOT.Sql.calendar.ICalendarItem t) => t.Title, null, EvviRel.AppBase.UIXView.KOBinding.KOItems.KOBindmodeType.oneway);
            children.Add(textField);
            System.Collections.Generic.List<EvviRel.AppBase.UIXView.Elements.Base.IElement> children2 = verticalPanel.Children;
            // The TaskId row is bound by property name and carries a Condition, so its display
            // depends on IsValidValue of the current item's TaskId.
            EvviRel.AppBase.UIXView.Elements.Base.TextField taskIdField = new EvviRel.AppBase.UIXView.Elements.Base.TextField
            {
                KOBind = EvviRel.AppBase.UIXView.KOBinding.KOBuilder.Text("TaskId", EvviRel.AppBase.UIXView.KOBinding.KOItems.KOBindmodeType.oneway, null),
                Condition = EvviRel.AppBase.UIXView.KOBinding.KOHelpers.IsValidValue(EvviRel.AppBase.UIXView.KOBinding.KOHelpers.Data("TaskId"))
            };
            children2.Add(taskIdField);
            System.Collections.Generic.List<EvviRel.AppBase.UIXView.Elements.Base.IElement> children3 = verticalPanel.Children;
            textField = new EvviRel.AppBase.UIXView.Elements.Base.TextField();
            // The last row formats Begin and End together through one helper, and reuses the
            // textField variable for a new element.
            textField.KOBind = EvviRel.AppBase.UIXView.KOBinding.KOBuilder.Text(EvviRel.AppBase.UIXView.KOBinding.KOHelpers.ToDateTimeStringWithCollapsedDateIfEquals<MOT.Sql.calendar.ICalendarItem>((MOT.Sql.calendar.ICalendarItem x) => x.Begin, (MOT.Sql.calendar.ICalendarItem x) => x.End), EvviRel.AppBase.UIXView.KOBinding.KOItems.KOBindmodeType.oneway, null);
            children3.Add(textField);
            return verticalPanel;
        }
    }
}
