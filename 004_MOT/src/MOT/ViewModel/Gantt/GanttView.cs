/*
 * Builds the resource planning page that hosts a Gantt chart. The fixed header holds a filter card
 * with From and To date pickers, a divisions row showing how many divisions are selected with
 * reset and edit actions, and a Search button. The main panel holds the chart container and a
 * floating button that toggles the grid. Like its sibling pages, the class only emits markup and
 * Knockout bindings: FilterFrom, FilterTo, Divisions, SelectedDivisionsCounter and the commands
 * live on GanttViewModel. The script added in SetJSFilePath supplies root functions such as
 * CloseFilter and toggleGrid.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using AppBase.UIXView.Elements.Base;
using TypographyStyle = EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle;

namespace MOT.ViewModel.Gantt
{
    public class GanttView : BasePage
    {
        public GanttView()
        {
            // Loads the Gantt chart script and its stylesheet for this page.
            HeaderExt = @"
	            <script src=""../js/gantt/dhtmlxgantt.js""></script>
   	            <link href=""../css/gantt/dhtmlxgantt.css"" rel=""stylesheet"">";
            // The styles are appended with += after the assignment above; doing the assignment
            // after this would drop them. They hide the tree file and folder icons and set hover
            // and selected row backgrounds to inherit, so rows do not change colour when pointed
            // at or selected.
            HeaderExt += @"
                <style type=""text/css"">
                    .gantt_file,
                    .gantt_folder_open,
                    .gantt_folder_closed {
	                    display: none;
                    }

                    .gantt_grid_data .gantt_row.odd:hover, .gantt_grid_data .gantt_row:hover {
                        background-color: inherit;
                    }

                    .gantt_grid_data .gantt_row.gantt_selected, .gantt_grid_data .gantt_row.odd.gantt_selected, .gantt_task_row.gantt_selected {
                        background-color: inherit;
                    }
                  </style>";
        }

        public override string SetPageTitle()
        {
            return "MOT.ViewModel.Gantt.GanttView";
        }

        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Gantt.GanttView.js");
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("GanttView_Resource_Planning", "Resource Planning"), Html.Body);
        }

        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            fixedHeader.AddChildren(
                new CardPanel(NlsStringUIX.Translate("Gantt_Filters", "Filters"))
                {
                    Id = "filters",
                    Children =
                    {
                        new HorizontalPanel
                        {
                            // Wrap lets the two date inputs flow onto separate lines when the card
                            // is narrow.
                            Wrap = true,
                            Children =
                            {
                                new LabelInput(new Label(NlsStringUIX.Translate("Gantt_From", "From")),
                                    KOBuilder.LoMobiscroll<GanttViewModel>( x => x.FilterFrom, new MobiscollConfig
                                    {
                                        Types = { MobiscrollTypes.Date }
                                    }),
                                    false,
                                    EvviRel.AppBase.UIXView.Elements.Base.InputType.LoDate
                                ),
                                new LabelInput(new Label(NlsStringUIX.Translate("Gantt_To", "To")),
                                    KOBuilder.LoMobiscroll<GanttViewModel>( x => x.FilterTo, new MobiscollConfig
                                    {
                                        Types = { MobiscrollTypes.Date }
                                    }),
                                    false,
                                    EvviRel.AppBase.UIXView.Elements.Base.InputType.LoDate)
                                {
                                     // The To date is rendered disabled, so the user can read it
                                     // but not change it here. Only From is editable in this card.
                                     Disabled = true
                                }
                            }
                        },
                        new List(ListStyle.None)
                        {
                            Hoverable = true,
                            Condition = KOHelpers.Any<GanttViewModel>(x => x.Divisions),
                            Children =
                            {
                                new ListItem(
                                    UIXBuilder.LeftRightInfoPanel(
                                        new HorizontalPanel
                                        {
                                            Gap = EvviRel.AppBase.UIXView.Panels.FlexPanel.Gap.Smallest,
                                            Children =
                                            {
                                                new TextField(NlsStringUIX.Translate("Gantt_Divisions", "Divisions"),
                                                    TypographyStyle.Meta),
                                                new HorizontalPanel
                                                {
                                                    Children =
                                                    {
                                                        new Badge(new TextField
                                                        {
                                                            KOBind = KOBuilder.Text(
                                                                KOHelpers.KoUnwrap<GanttViewModel>(x => x.SelectedDivisionsCounter))
                                                        })
                                                        {
                                                            // The badge shows only while
                                                            // SelectedDivisionsCounter is truthy, so a count of
                                                            // 0 hides it. With 3 selected divisions it reads 3,
                                                            // and the close icon beside it also appears because
                                                            // 3 > 0. That icon runs ResetDivisionCommand.
                                                            Variant = BadgeVariant.defaultBadge,
                                                            Condition = KOHelpers.KoUnwrap<GanttViewModel>(x => x.SelectedDivisionsCounter)
                                                        },
                                                        new Icon(IconType.CloseCircle)
                                                        {
                                                            KOBind = KOBuilder.Command<GanttViewModel>(x => x.ResetDivisionCommand),
                                                            Condition =
                                                                KOHelpers.KoUnwrap<GanttViewModel>(x => x.SelectedDivisionsCounter)
                                                                + " > 0"
                                                        }
                                                    }
                                                }
                                            }
                                        },
                                        new HorizontalPanel
                                        {
                                            Children =
                                            {
                                                new Icon(IconType.Edit)
                                                {
                                                    // The edit icon runs SetDivisionCommand. The whole
                                                    // divisions row is conditioned on Divisions having
                                                    // any entries, so neither action appears while the
                                                    // list is empty.
                                                    KOBind = KOBuilder.Command<GanttViewModel>(x => x.SetDivisionCommand)
                                                }
                                            }
                                        }
                                    )
                                )
                            }
                        },
                        new Button(NlsStringUIX.Translate("SearchCalendars_ConfirmFilterCommand", "Search"),
                            TypographyStyle.Smallest)
                        {
                            Width = ElementLength.FitContent(),
                            KOBind = KOBuilder.Command<GanttViewModel>(x => x.ConfirmFilterCommand)
                                .AddClick(KOHelpers.Root("CloseFilter"))
                        }
                    }
                }
            );
        }

        /// <summary>
        /// The main area is one full-size container holding the floating grid toggle and the empty
        /// chart host panel.
        /// </summary>
        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.AddChild(
                new Panel
                {
                    Id = "gantt-container",
                    Height = ElementLength.Fit(),
                    Width = ElementLength.Fit(),
                    Children =
                    {
                        new FAB(FABPosition.TopLeft)
                        {
                            // Inline offsets place the floating button near the top-left corner.
                            // The zIndex of 1 lifts it above the chart panel that shares the
                            // container, so it stays clickable over the chart.
                            Styles =
                            {
                                new HtmlStyle(HtmlStyle.HtmlStyleType.top, "1rem"),
                                new HtmlStyle(HtmlStyle.HtmlStyleType.left, "0.5rem"),
                                new HtmlStyle(HtmlStyle.HtmlStyleType.zIndex, "1")
                            },
                            Icon = new Icon(IconType.Layers),
                            KOBind = KOBuilder.Click(KOHelpers.Root("toggleGrid()")),
                        },
                        new Panel
                        {
                            Id = "gantt_here",
                            Height = ElementLength.Fit(),
                            Width = ElementLength.Fit()
                        }
                    }
                }
            );
        }
    }
}
