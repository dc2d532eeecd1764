/*
 * Builds a report overview page as a tree of UI elements whose content and visibility come from
 * Knockout bindings against ReportListViewModel. Build lays out four children in order: a fallback
 * message, collapsible lists of mandatory and optional reports, and a collapsible list of filled
 * reports. Each list is a foreach binding over a view-model collection. Its rows forward clicks to
 * root-level handlers, passing the row index where a specific filled report must be identified.
 * Show/hide conditions are composed with PValue, And and Or and then evaluated, so they are tested
 * against the bound data at display time rather than when the tree is built.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using AppBase.UIXView.Elements.Base;
using System.Collections.Generic;
using AppBase.UIXView.KOBinding.JS;
using System.Linq;


namespace MOT.ViewModel.Report
{
    /// <summary>
    /// Page type that overrides BasePage hooks for the title, script path, header and body content.
    /// </summary>
    public class ReportListView : BasePage
    {
        public ReportListView() : base()
        {
        }

        public override string SetPageTitle()
        {
            return "UIX.mLogistics.ReportListView";
        }

        public override void SetJSFilePath()
        {
            base.AddJSFilePath(@"FENTEVEX.ViewModel.Report.ReportListView.js");
        }

        protected override void BuildHeader()
        {
            // The header title is translated with "Report" as the fallback text and built into
            // Html.Body.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ReportView_Title", "Report"), Html.Body);
        }

        /// <summary>
        /// Shared builder for the mandatory and optional sections. propertyName names the
        /// view-model collection to iterate, and condition names the binding that shows the whole
        /// panel; when condition is null, the panel's Condition is simply left null.
        /// </summary>
        protected IPanel ReportListPanelBuilder(string propertyName, NlsStringUIX title, string condition = null)
        {
            var reportColumn = new CollapsablePanel(new Label(title, TypographyStyle.Heading3) { })
            {
                Condition = condition,
                Children =
                {
                    new List()
                    {
                        // The collection is bound by a string name, so a misspelled name is not
                        // caught at compile time, unlike the lambda form used for FilledReports.
                        KOBind = KOBuilder.Foreach(propertyName, KOBindmodeType.twoway),
                        Children =
                        {
                            new ListItem()
                            {
                                // Clicking anywhere in a row calls the root SelectRow handler. The
                                // FAB below adds stop-bubble to its AddReport click so that
                                // tapping it does not also select the row.
                                KOBind = KOBuilder.Click(KOHelpers.Root("SelectRow")),
                                Children =
                                {
                                    UIXBuilder.LeftRightInfoPanel
                                    (
                                        new List<IElement>()
                                        {
                                            _buildInfoPanel(),
                                        }, 
                                        new List<IElement>()
                                        {
                                            new Badge(new TextField(NlsStringUIX.Translate("ReportView_Report_Edited", "Edited"), TypographyStyle.Meta), null)
                                            {
                                                // Edited shows only when the row is modified and its
                                                // status is not Fulfilled. The enum name is quoted,
                                                // so StatusBadge is compared against a string
                                                // literal. Example: a modified row with status
                                                // Required shows Edited and Required, while a
                                                // modified Fulfilled row shows only Fulfilled.
                                                Variant = BadgeVariant.defaultBadge,
                                                Condition = And.from(new PValue(KOHelpers.KoUnwrap<ReportListViewModel.ReportInstanceRow>(x => x.IsReportModified)), new PValue(KOHelpers.KoUnwrap<ReportListViewModel.ReportInstanceRow>(x => x.StatusBadge)).NotEqualTo(new PValue(KOHelpers.AddQuotes(ReportListViewModel.StatusBadgeType.Fulfilled.ToString())))).Evaluate()
                                            },
                                            new Badge(new TextField(NlsStringUIX.Translate("ReportView_Report_Required", "Required"), TypographyStyle.Meta), null)
                                            {
                                                // Required and Fulfilled each need an exact match on
                                                // StatusBadge, so any other status value shows
                                                // neither badge.
                                                Variant = BadgeVariant.critical,
                                                Condition = new PValue(KOHelpers.KoUnwrap<ReportListViewModel.ReportInstanceRow>(x => x.StatusBadge)).EqualTo(new PValue(KOHelpers.AddQuotes(ReportListViewModel.StatusBadgeType.Required.ToString()))).Evaluate()
                                            },
                                            new Badge(new TextField(NlsStringUIX.Translate("ReportView_Report_Fulfilled", "Fulfilled"), TypographyStyle.Meta), null)
                                            {
                                                Variant = BadgeVariant.success,
                                                Condition = new PValue(KOHelpers.KoUnwrap<ReportListViewModel.ReportInstanceRow>(x => x.StatusBadge)).EqualTo(new PValue(KOHelpers.AddQuotes(ReportListViewModel.StatusBadgeType.Fulfilled.ToString()))).Evaluate()
                                            },
                                        }
                                    ),
                                    new FAB(IconType.PlusCircle, FABPosition.BottomRight)
                                    {
                                        Condition = "ShowAddNew",
                                        State = new ElementState(ElementStatesEnum.none),
                                        Styles =
                                        {
                                            new HtmlStyle(HtmlStyle.HtmlStyleType.fontSize, "1.1rem")
                                        },
                                        KOBind = KOBuilder.Click(KOHelpers.Root("AddReport")).AddStopBubble(true)
                                    }
                                }
                            },
                        }
                    },
                }
            };

            return reportColumn;
        }

        /// <summary>
        /// Virtual hook for the left side of each configurable-report row; by default it shows only
        /// the row title as a heading.
        /// </summary>
        protected virtual IElement _buildInfoPanel()
        {
            return new Label(KOHelpers.KoUnwrap<ReportListViewModel.ReportInstanceRow>(x => x.Title),TypographyStyle.Heading3);
        }

        protected IPanel FilledReportsPanelBuilder()
        {
            var filledReportsColumn = new CollapsablePanel(new Label(NlsStringUIX.Translate("ReportView_FilledTitle", "Filled reports"), TypographyStyle.Heading3) { })
            {
                // The panel appears only when FilledReports holds a valid value with at least one
                // entry, so a missing or empty list hides the whole section.
                Condition = And.from(KOHelpers.IsValidValue<ReportListViewModel>(x=>x.FilledReports), KOHelpers.Any<ReportListViewModel>(x=>x.FilledReports)).Evaluate(),
                Children =
                {
                    new List()
                    {
                        // Each row's label joins Name and the date-time form of CreationTimeStamp
                        // with " - ".
                        KOBind = KOBuilder.Foreach<ReportListViewModel>(x=>x.FilledReports,KOBindmodeType.twoway),
                        Children =
                        {
                            new ListItem()
                            {
                                // $index is the row's position in FilledReports, which is how the
                                // root handler knows which report was clicked.
                                KOBind = KOBuilder.Click( KOHelpers.Root("OpenFilledReport($index)")),
                                Children =
                                {
                                    UIXBuilder.LeftRightInfoPanel
                                    (
                                        new List<IElement>()
                                        {
                                            new Label(KOHelpers.TryJoin(" - ", KOHelpers.KoUnwrap<FilledReport>(x=>x.Name), KOHelpers.ToDateTimeString<FilledReport>(x=>x.CreationTimeStamp)),TypographyStyle.Heading3),
                                        },
                                        _buildFilledReportRightInfoPanel()
                                    )
                                }
                            },
                        }
                    },
                }
            };
            return filledReportsColumn;
        }

        /// <summary>
        /// Virtual hook for the right side of a filled-report row: the download icon first, then
        /// the badges from _buildFilledReportStatusBadge. Overriding only that method therefore
        /// changes the badges and keeps the icon.
        /// </summary>
        protected virtual IEnumerable<IElement> _buildFilledReportRightInfoPanel()
        {
            var rightInfoPanel = new List<IElement>();
            // The download icon stops click bubbling so opening the document does not also trigger
            // the row's OpenFilledReport click. It shows only when DocumentAvailable holds a valid
            // value.
            rightInfoPanel.Add(new Icon(IconType.Download)
            {
                Condition = KOHelpers.IsValidValue<FilledReport>(x=>x.DocumentAvailable),
                Styles = { new HtmlStyle(HtmlStyle.HtmlStyleType.fontSize, "1.5rem") },
                KOBind = KOBuilder.Click(KOHelpers.Root("OpenDocument($index)")).AddStopBubble(true)
            });
            rightInfoPanel.AddRange(_buildFilledReportStatusBadge());
            return rightInfoPanel;
        }

        protected virtual IEnumerable<IElement> _buildFilledReportStatusBadge()
        {
            // The two conditions are exact negations of StoredOnServer, so each row shows either
            // Sent or Sending.
            return new IElement[2]
            {
                new Badge(new TextField(NlsStringUIX.Translate("ReportView_StoredOnServer", "Sent"), TypographyStyle.Meta), null)
                {
                     Variant = BadgeVariant.informational,
                     Condition = new PValue(KOHelpers.KoUnwrap<FilledReport>(x => x.StoredOnServer)).Evaluate()
                },
                new Badge(new TextField(NlsStringUIX.Translate("ReportView_InTransit", "Sending"), TypographyStyle.Meta), null)
                {
                     Variant = BadgeVariant.informational,
                     Condition = new PValue(KOHelpers.KoUnwrap<FilledReport>(x => x.StoredOnServer)).Negate().Evaluate()
                },
            };
        }

        /// <summary>
        /// Children are added in display order, so the fallback message sits above the three
        /// sections.
        /// </summary>
        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.Gap = Gap.Normal;
            // The message shows only when neither MandatoryVisible nor OptionalVisible is true and
            // there are no filled reports; the second test is the filled panel's own condition,
            // negated. Example: both flags false and FilledReports empty shows the message, while
            // a single filled report hides it.
            mainPanel.AddChild(new TextField(NlsStringUIX.Translate("ReportView_No_Reports_configured", "No reports configured"), TypographyStyle.Meta)
            {
                Condition = And.from(Or.from("MandatoryVisible","OptionalVisible").Negate().Evaluate(), And.from(KOHelpers.IsValidValue<ReportListViewModel>(x => x.FilledReports), KOHelpers.Any<ReportListViewModel>(x => x.FilledReports)).Negate().Evaluate()).Evaluate()
            });
            // Both strings are view-model names: MandatoryReports is the collection that is
            // iterated, and MandatoryVisible gates the panel.
            mainPanel.AddChild(ReportListPanelBuilder("MandatoryReports", NlsStringUIX.Translate("ReportView_MandatoryTitle", "Mandatory reports"),"MandatoryVisible"));
            // Same builder for optional reports, gated by OptionalVisible.
            mainPanel.AddChild(ReportListPanelBuilder("OptionalReports", NlsStringUIX.Translate("ReportView_OptionalTitle", "Optional reports"),"OptionalVisible"));
            // The filled-reports panel carries its own condition, so no names are passed in.
            mainPanel.AddChild(FilledReportsPanelBuilder());
        }
    }
}
