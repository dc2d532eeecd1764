/*
 * Builds the knockout-bound markup of the network location search page for
 * NetworkLocationSearchViewModel. A fixed header holds a search input and an ordering select. The
 * body lists the locations, each item clickable, plus a message shown when the list is empty.
 */
using MOT.ViewModel.Services;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using System.Linq.Expressions;
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using MOT.Managers;
using MOT.Storage.OM;
using MOT.ViewModel.Report;
using System.Collections.Generic;
using System.Linq;

namespace MOT.ViewModel.Services
{
    public class NetworkLocationSearchView : BasePage
    {
        /// <summary>
        /// Same path the view model uses as its stack mark.
        /// </summary>
        public const string HtmlPage = "/networklocation/NetworkLocationSearch.html";

        public override void SetJSFilePath()
        {
            // Names the embedded script resource loaded with the page.
            base.AddJSFilePath("MOT.ViewModel.NetworkLocation.NetworkLocationSearchView.js");
        }


        public override string SetPageTitle()
        {
            return "MOT.ViewModel.NetworkLocation.NetworkLocationSearchView";
        }


        protected override void Build(MainPanel mainPanel)
        {
            // The main panel holds the result list and an empty-data message; that message is
            // bound by its Condition to show only while List is empty.
            mainPanel.AddChildren(new IElement[] {
                new List(ListStyle.None) {
                    // The foreach binding repeats the item template for each element of List, so
                    // the text bindings inside are written against NetworkLocation.
                    Hoverable=true,
                    KOBind=KOBuilder.Foreach<NetworkLocationSearchViewModel>(x => x.List),
                    Children= {
                        new ListItem {
                            // The click passes the item's unwrapped zero-based $index to
                            // SelectListItem.
                            KOBind=KOBuilder.Click("SelectListItem("+KOHelpers.KoUnwrap("$index")+")"),
                            Children= {
                                new VerticalPanel {
                                    // Each row shows the location name as a paragraph above the
                                    // station in bold.
                                    Children= {
                                        new TextField(KOBuilder.Text<NetworkLocation>(x => x.LocationName),TypographyUtility.TypographyStyle.Paragraph),
                                        new TextField(KOBuilder.Text<NetworkLocation>(x => x.Station),TypographyUtility.TypographyStyle.ParagraphBold)

                                    }
                                },
                            }
                        }
                    }
                },
                new TextField(NlsStringUIX.Translate("UIX.EmptyTable.NoDataToShown","No data to shown"),EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta) {
                    Condition=new PValue(KOHelpers.IsEmptyArray<NetworkLocationSearchViewModel>(x => x.List)).Evaluate()
                }
            });
        }


        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("NetworkLocationSearchView_Title", "Network Location Search"), this.Html.Body);
        }
        

        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            // The input writes to SearchFilter, and the select binds SelectedOrdering to
            // OrderingsList, using Key as the value and Description as the text.
            fixedHeader.AddChildren(new IElement[] {
                new LabelInput(new Label(NlsStringUIX.Translate("NetworkLocationSearchView_Search","Search")),new InputField(KOBuilder.Input<NetworkLocationSearchViewModel>(x=>x.SearchFilter))) {
                    // Clicking the trailing search icon calls the view model's Search method.
                    FloatingLabel=true,
                    IconPosition=PositionEnum.trailing,
                    Icon=new Icon(IconType.Search){
                        KOBind=KOBuilder.Click("Search")
                    }
                },
                new Select {
                    KOBind=KOBuilder.Select<NetworkLocationSearchViewModel,MOT.ViewModel.Report.Ordering>(x=>x.SelectedOrdering,x => x.OrderingsList, x => x.Key, x => x.Description, null)
                },
            });
        }
    }
}
