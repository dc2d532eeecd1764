/*
 * Builds the page for searching service masters. A fixed header holds a search input bound to
 * SearchFilter, with a search icon that calls Search, and a select bound to SelectedOrdering over
 * OrderingsList. The main panel repeats one clickable row per entry of List, showing its Key and
 * Description. Bindings are typed against ServiceMasterSearchViewModel, so they resolve against
 * members declared there.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Panels;
using MOT.ViewModel.Report;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using MOT.Storage.OM;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;
using AppBase.UIXView.Elements.Base;

namespace MOT.ViewModel.Services
{
    public class ServiceMasterSearchView : BasePage
    {
        /// <summary>
        /// The view model uses this path as its StackMark.
        /// </summary>
        public const string HtmlPage = "/task/logistics/ServiceMasterSearch.html";

        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Services.ServiceMasterSearchView.js");
        }

        public override string SetPageTitle()
        {
            return "MOT.ViewModel.Task.Report.ServiceMasterSearchView";
        }

        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.AddChild(new List(ListStyle.None, false)
            {
                Hoverable = true,
                KOBind = KOBuilder.Foreach<ServiceMasterSearchViewModel>(x => x.List),
                Children =
                {
                    new ListItem
                    {
                        // $index is the row's position in List and is passed unchanged to
                        // SelectListItem, which indexes List with it.
                        KOBind = KOBuilder.Click(KOHelpers.Root("SelectListItem($index)")),
                        Children =
                        {
                            new VerticalPanel
                            {
                                Children =
                                {
                                    new TextField { Style = TypographyStyle.Paragraph, KOBind = KOBuilder.Text<ServiceMaster>(x => x.Key) },
                                    new TextField { KOBind = KOBuilder.Text<ServiceMaster>(x => x.Description) }
                                }
                            }
                        }
                    }
                }
            });
        }

        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            // When the UIX style is enabled, typing does not refresh, because RefreshListFromInput
            // returns early. The search icon's Search click is then what runs the query.
            fixedHeader.AddChild(new LabelInput(new Label(NlsStringUIX.Translate("ServiceMasterSearchView_Search", "SearchFilter"), TypographyStyle.Paragraph), new InputField(KOBuilder.Input(KOHelpers.Root<ServiceMasterSearchViewModel>(x => x.SearchFilter))))
            {
                FloatingLabel = true,
                IconPosition = PositionEnum.trailing,
                Icon = new Icon(IconType.Search) { KOBind = KOBuilder.Click("Search") }
            });

            // Each option shows an Ordering's Description and stores its Key in SelectedOrdering.
            fixedHeader.AddChild(new Select
            {
                Flex = FlexLength.FlexFit(),
                KOBind = KOBuilder.Select<ServiceMasterSearchViewModel, Ordering>(x => x.SelectedOrdering, x => x.OrderingsList, x => x.Key, x => x.Description)
            });
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ServiceMasterSearch.Title", "Service Report"), Html.Body);
        }

    }
}
