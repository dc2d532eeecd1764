/*
 * Builds the absence request list page for AbsenceRequestViewModel as a tree of UI elements whose
 * Knockout bindings pull the data and call back into the view model. Month groups from
 * GroupedItems each show their date and then their requests, and each request shows its title,
 * time span and status label. A tap on a request or on its delete button calls the root view model
 * with the request's MotIdStr, so the request objects in the bound data must carry that property.
 */
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.Sql.calendar;

namespace MOT.ViewModel.AbsenceRequest
{
    /// <summary>
    /// Page of the user's absence requests (AbsenceRequestViewModel), grouped by month with their
    /// status; a click on a request opens it for editing, its delete button removes it (both by the
    /// request's MotIdStr, which the view model looks the request up by).
    /// </summary>
    public class AbsenceRequestView : BasePage
    {
        /// <summary>
        /// The page loads no script of its own; all behaviour comes from the bindings built below
        /// and from the view model.
        /// </summary>
        public override void SetJSFilePath() { }

        public override string SetPageTitle() => "AbsenceRequestView";

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("AbsenceRequest_Title", "Absence requests"), Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            // This placeholder is shown only while GroupedItems has no entries, because its
            // condition is the negation of the Any test.
            mainPanel.AddChild(new TextField(NlsStringUIX.Translate("AbsenceRequest_NoItems", "No Items"))
            {
                Condition = "!(" + KOHelpers.Any<AbsenceRequestViewModel>(x => x.GroupedItems) + ")"
            });
            // The outer list repeats over GroupedItems, so each list item is bound to a
            // GroupedCalendarItem and shows that group's date above an inner list of the group's
            // items.
            mainPanel.AddChild(new List()
            {
                KOBind = KOBuilder.Foreach<AbsenceRequestViewModel>(x => x.GroupedItems),
                Children =
                {
                    new ListItem()
                    {
                        Children =
                        {
                    new TextField() { KOBind = KOBuilder.Text(KOHelpers.ToDateString<GroupedCalendarItem>(x => x.Date)) },
                    new List()
                    {
                        KOBind = KOBuilder.Foreach<GroupedCalendarItem>(x => x.Items),
                        Children =
                        {
                            new ListItem()
                            {
                                // In the click handler, data is the request bound to this list
                                // item, and $root is the page's view model, where the edit handler
                                // lives.
                                KOBind = KOBuilder.Click("function(data) { $root.OnEditAbsenceRequest(data.MotIdStr); }"),
                                Children =
                                {
                                    new TextField() { KOBind = KOBuilder.Text<ICalendarItem>(x => x.Title) },
                                    new TextField() { KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString("Begin") + " + ' - ' + " + KOHelpers.ToDateTimeString("End")) },
                                    new TextField() { KOBind = KOBuilder.Text("StatusLabel") },
                                    new Button(NlsStringUIX.Translate("AbsenceRequest_Delete", "Delete"))
                                    {
                                        KOBind = KOBuilder.Click("function(data) { $root.OnRemoveAbsenceRequest(data.MotIdStr); }")
                                    }
                                }
                            }
                        }
                    }
                        }
                    }
                }
            });
        }
    }
}
