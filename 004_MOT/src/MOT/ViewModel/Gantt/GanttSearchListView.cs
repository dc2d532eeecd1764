/*
 * Builds the division search page for the Gantt screen: a fixed header with a filter input, a
 * select-all checkbox and a total badge, and a main list that repeats one checkable row per entry
 * of ClonedDivisionsList. The class only declares markup and Knockout bindings, and the handlers
 * they name, such as SetAllSearchedDivisions and SetDivision, are resolved at runtime against the
 * view model in the script registered by SetJSFilePath. Bindings typed on GanttViewModel read
 * page-level state, while the row bindings typed on QrGanttDivision read each list item.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.Sql.gantt;
using AppBase.UIXView.Elements.Base;
using TypographyStyle = EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle;

namespace MOT.ViewModel.Gantt
{
    public class GanttSearchListView : BasePage
    {
        public GanttSearchListView()
        {
            // Extra head markup for this page: a converter script, the jQuery highlight plugin,
            // and jQuery UI with its stylesheet.
            HeaderExt = @"
	            <script src=""http://this.is.fake/js/converters.js""></script>
	            <script src=""../js/jquery.highlight-5.js""></script>
                <script src=""../js/jquery-ui.min.js""></script>
	            <link rel=""stylesheet"" href=""../css/jquery-ui.css""  type=""text/css"">";
        }

        public override string SetPageTitle()
        {
            return "MOT.ViewModel.Gantt.GanttSearchListView";
        }

        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Gantt.GanttSearchListView.js");
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("GanttSearchListView_Title", "Search"), Html.Body);
        }

        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            // The select-all checkbox is the inverse of IsSelectAllDivisionsVisible, so a false
            // flag shows it ticked. A click on its wrapping panel passes the current flag to the
            // root SetAllSearchedDivisions, and AddStopBubble marks that click so it does not
            // bubble further.
            fixedHeader.AddChildren(new VerticalPanel
            {
                Children =
                {
                    new LabelInput(new Label(NlsStringUIX.Translate("Filter", "Filter")),
                        KOBuilder.Input("DivisionsFilter"))
                    {
                        Icon = new Icon(IconType.Search),
                        FloatingLabel = true
                    },
                    UIXBuilder.LeftRightInfoPanel(
                        new Panel
                        {
                            KOBind = KOBuilder.Click(KOHelpers.Root(
                                    "SetAllSearchedDivisions("
                                    + KOHelpers.KoUnwrap<GanttViewModel>(x => x.IsSelectAllDivisionsVisible)
                                    + ")"
                                )).AddStopBubble(true)
                            , Children =
                            {
                                new Checkbox(new Label(NlsStringUIX.Translate("Gantt_SelectAll", "Select All")),
                                    KOBuilder.Checked(
                                        KOHelpers.KoUnwrap<GanttViewModel>(x => x.IsSelectAllDivisionsVisible)
                                        + " ? false : true"
                                    )
                                )
                            }
                        },
                        new HorizontalPanel
                        {
                            Children =
                            {
                                new Badge(new Label(NlsStringUIX.Translate("Total", "Total"), TypographyStyle.Meta),
                                    new TextField(
                                        KOHelpers.KoUnwrap<GanttViewModel>(x => x.DivisionsCounter),
                                        TypographyStyle.Smallest))
                                {
                                    // The badge text is bound to DivisionsCounter, so the total
                                    // follows the view model instead of being fixed when the page
                                    // is built.
                                    Variant = BadgeVariant.defaultBadge
                                },
                            }
                        }
                    )
                }
            });
        }

        protected override void Build(MainPanel mainPanel)
        {
             // Inside the foreach the binding context is each division, so the click handler is
             // written through Root to reach SetDivision on the page view model rather than on the
             // item.
             mainPanel.AddChildren(_buildSearchList(
                    KOBuilder.Foreach("ClonedDivisionsList"),
                    KOHelpers.Root("SetDivision"),
                    KOBuilder.Text(
                        KOHelpers.KoUnwrap<QrGanttDivision>(x => x.DivisionName)),
                    "highlightDivisions"
                )
            );
        }

        /// <summary>
        /// Assembles a search-result list whose single ListItem acts as the Knockout foreach
        /// template, so one row is rendered per item of the bound collection. The click handler,
        /// the row label binding and the element id come from the caller.
        /// </summary>
        private IElement _buildSearchList(
            KODataBind foreachList, string onCLick, KODataBind labelItemBind, string listElemId)
        {
            return new List(ListStyle.SearchResult)
            {
                KOBind = foreachList,
                Id = listElemId,
                Children =
                {
                    new ListItem
                    {
                        // A click anywhere on the row, checkbox included, goes to the one handler
                        // passed in.
                        KOBind = KOBuilder.Click(onCLick),
                        Children =
                        {
                            new HorizontalPanel
                            {
                                // The checkbox reads the item's own Checked observable, and the
                                // ternary turns its value into a strict true or false for the
                                // checked binding.
                                Children =
                                {
                                    new Checkbox {KOBind = KOBuilder.Checked("Checked() ? true :false")},
                                    new Label{ LabelKOBind = labelItemBind }
                                }
                            }
                        }
                    }
                }
            };
        }
    }
}
