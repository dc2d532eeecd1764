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
    /// Page of the user's absence requests (AbsenceRequestViewModel), grouped by day; a click on a
    /// request opens it for editing.
    /// </summary>
    public class AbsenceRequestView : BasePage
    {
        public override void SetJSFilePath() { }

        public override string SetPageTitle() => "AbsenceRequestView";

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("AbsenceRequest_Title", "Absence requests"), Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.AddChild(new TextField(NlsStringUIX.Translate("AbsenceRequest_NoItems", "No Items"))
            {
                Condition = "!(" + KOHelpers.Any<AbsenceRequestViewModel>(x => x.GroupedItems) + ")"
            });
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
                                KOBind = KOBuilder.Click("function(data) { $root.OnEditAbsenceRequest('' + data.Id); }"),
                                Children =
                                {
                                    new TextField() { KOBind = KOBuilder.Text<ICalendarItem>(x => x.Title) },
                                    new TextField() { KOBind = KOBuilder.Text(KOHelpers.ToDateTimeString("Begin") + " + ' - ' + " + KOHelpers.ToDateTimeString("End")) }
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
