/*
 * Declares the "materials of the day" page as knockout-bound elements. It repeats a list item over
 * the view model's `DayMatarialsList`. Each row shows the text from the view model's `printRow`,
 * the description, and a badge with quantity, van quantity and unit. An info icon calls
 * `OpenAdditionalMaterialInfos` with the row's `MaterialId`.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView;

using MOT.Sql.logistics;

namespace MOT.ViewModel.MaterialsDayList
{
    using EvviRel.AppBase.UIXView.Elements.Base;
    using EvviRel.AppBase.UIXView.KOBinding;
    using EvviRel.AppBase.UIXView.Panels;
    using EvviRel.AppBase.UIXView.Panels.FlexPanel;
    using EvviRel.AppBase.UIXView.Renderers.standard;

    using Label = EvviRel.AppBase.UIXView.Elements.Base.Label;
    using TextField = EvviRel.AppBase.UIXView.Elements.Base.TextField;
    using TypographyStyle = EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle;

    public class MLMaterialsDayListView :BasePage
    {
        /// <summary>
        /// Path of the HTML page this layout is rendered for.
        /// </summary>
        public const string HtmlViewConst = "/logistics/MaterialsDayList.html";

        public MLMaterialsDayListView() : base() {}

        public override void SetJSFilePath()
        {
            this.AddJSFilePath("MOT.ViewModel.MaterialsDayList.MLMaterialsDayListView.js");
        }

        public override string SetPageTitle()
        {
            // The page title is the class name itself, not a translated text.
            return nameof(MLMaterialsDayListView);
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("Materials_Of_The_Day", "Materials of the Day"), base.Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            var group1 = new List();
            // Binds the repeat against the page view model's list, so every child below is
            // evaluated per row.
            group1.KOBind = KOBuilder.Foreach<MLMaterialsDayListViewModel>(x => x.DayMatarialsList);

            var infoPanel = new VerticalPanel();
            // The first line calls the root view model's `printRow` with the current row, so key
            // and serial formatting stays in C# and works for both row types.
            infoPanel.Children.Add(new TextField("$root.printRow($data)", TypographyStyle.ParagraphBold));
            infoPanel.Children.Add(new TextField(KOHelpers.KoUnwrap<QrMaterialOfTheDay>(x => x.Description), TypographyStyle.Paragraph));

            // Click command for the info icon, carrying the current row's `MaterialId`.
            var detailCommand = "OpenAdditionalMaterialInfos(" + KOHelpers.KoUnwrap<QrMaterialOfTheDay>(x => x.MaterialId) + ")";

            var actionPanel = new HorizontalPanel();
            // The badge's first text combines `Quantity` and `VanQuantity` separated by "/",
            // followed by the unit of measure.
            actionPanel.Children.Add(new Badge(BadgeVariant.informational,
                                                new TextField(KOHelpers.TryJoin<QrMaterialOfTheDay>
                                                ("/", x => x.Quantity, x => x.VanQuantity), TypographyStyle.Paragraph),
                                                new TextField(KOHelpers.KoUnwrap<QrMaterialOfTheDay>(x => x.UnitOfMeasure), TypographyStyle.Paragraph)));
            

            actionPanel.Children.Add(new Icon(IconType.Info) { KOBind = KOBuilder.Click(KOHelpers.Root(detailCommand)), });

            group1.Children.Add(new ListItem(UIXBuilder.InfosAndActionPanel(infoPanel, actionPanel)));
            mainPanel.AddChild(group1);
        }

        
    }
}
