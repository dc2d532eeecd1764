/*
 * Declares the layout of the material-demands page as a tree of knockout-bound elements. An outer
 * list repeats over the view model's `MaterialDemandsList`, showing one collapsible panel per
 * demand, headed by its destination name. Inside each panel, a list repeats over that demand's
 * `DemandLines`. Each line shows the material key and description, a badge with quantity and unit,
 * and info and trash icons. The icons invoke root commands with the line's `Id`. Subclasses can
 * change the line info, the badge and whether deletion shows through the virtual getters and
 * `canBeDeleted`.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView;

using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.ViewModel.Delivery;

namespace MOT.ViewModel.MaterialsDayList
{
    using EvviRel.AppBase.UIXView.Elements.Base;
    using EvviRel.AppBase.UIXView.KOBinding;
    using EvviRel.AppBase.UIXView.Panels;
    using EvviRel.AppBase.UIXView.Panels.FlexPanel;
    using EvviRel.AppBase.UIXView.Renderers.standard;

    using MOT.Communication.Datatypes.Warehousing;
    using MOT.Communication.Datatypes.Warehousing.Delivery;
    using MOT.Sql.logistics;

    using System.Collections.Generic;

    using Label = EvviRel.AppBase.UIXView.Elements.Base.Label;
    using TextField = EvviRel.AppBase.UIXView.Elements.Base.TextField;
    using TypographyStyle = EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle;


    public class MLMaterialDemandsView : BasePage
    {
        /// <summary>
        /// Path of the HTML page this layout is rendered for.
        /// </summary>
        public const string HtmlViewConst = "/task/logistics/MaterialDemands.html";

        public MLMaterialDemandsView() : base() { }
        
        public override void SetJSFilePath()
        {
            // Adds the script file that accompanies this page; it is registered under the `Demand`
            // namespace path.
            this.AddJSFilePath("MOT.ViewModel.Demand.MLMaterialDemandsView.js");
        }

        public override string SetPageTitle()
        {
            // The page title is the class name itself, not a translated text.
            return nameof(MLMaterialDemandsView);
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("Demands_Title","Material Demands"), base.Html.Body);
        }

        /// <summary>
        /// Used as the display `Condition` of the trash icon, as a string expression; it is static,
        /// so changing it affects every instance of this page.
        /// </summary>
        protected static string canBeDeleted = "true";

        /// <summary>
        /// Bindings here are relative to a single demand line, since this element sits inside the
        /// `DemandLines` repeat.
        /// </summary>
        protected virtual IElement getMaterialDemandInfo()
        {
            var infoPanel = new VerticalPanel();
            infoPanel.Children.Add(new EvviRel.AppBase.UIXView.Elements.Base.Label(KOHelpers.KoUnwrap<IMaterialDemandLine>(x => x.MaterialMaster.MaterialKey),TypographyStyle.ParagraphBold));
            infoPanel.Children.Add(new TextField(KOHelpers.KoUnwrap<IMaterialDemandLine>(x => x.MaterialMaster.Description), TypographyStyle.Paragraph));
            return infoPanel;

        }
        /// <summary>
        /// The badge shows the line's quantity next to the material's unit of measure.
        /// </summary>
        protected virtual IElement getBadge()
        {
            return new Badge(BadgeVariant.informational,new TextField(KOHelpers.KoUnwrap<IMaterialDemandLine>(x => x.Quantity), TypographyStyle.Paragraph),new TextField(KOHelpers.KoUnwrap<IMaterialDemandLine>(x => x.MaterialMaster.UnitOfMeasure), TypographyStyle.Paragraph));
        }

        protected override void Build(MainPanel mainPanel)
        {
            
            // The outer repeat is bound against the page view model's list of demands.
            var group1 = new List(default(ListStyle), false);
            group1.KOBind = KOBuilder.Foreach<MLMaterialDemandsViewModel>(x => x.MaterialDemandsList);
            group1.Gap = EvviRel.AppBase.UIXView.Panels.FlexPanel.Gap.Small;
            
            // The panel header binds to the current demand's `DestinationName`.
            var collPanel = new CollapsablePanel(
                new Label(KOHelpers.KoUnwrap<IMaterialDemand>(x => x.DestinationName), TypographyStyle.ParagraphBold),
             false,false);
            collPanel.Fit = true;
            var list1 = new List();
            // The inner repeat runs inside each demand, so every collapsible panel lists only its
            // own lines.
            list1.KOBind = KOBuilder.Foreach<IMaterialDemand>(
                    x => x.DemandLines);
            
           
            var materialDemandInfo = getMaterialDemandInfo();


            // Command texts name a root method followed by the line's `Id` property name, so the
            // click passes the clicked line's id.
            var deleteCommand = "OnCancelMaterialDemandLine(" + KOHelpers.NameOf<IMaterialDemandLine>(x => x.Id) + ")";
            var detailCommand = "OpenAdditionalMaterialInfos(" + KOHelpers.NameOf<IMaterialDemandLine>(x => x.Id) + ")";

            var actionPanel = new HorizontalPanel();
            actionPanel.Children.Add(getBadge());
            actionPanel.Children.Add(new Icon(IconType.Info) { KOBind = KOBuilder.Click(KOHelpers.Root(detailCommand)), });
            actionPanel.Children.Add(new Icon(IconType.Trash) { Condition = canBeDeleted, KOBind = KOBuilder.Click(KOHelpers.Root(deleteCommand)), });

            // A single list item acts as the template; the foreach binding on `list1` repeats it
            // once per demand line.
            var listitem =
                new ListItem(UIXBuilder.InfosAndActionPanel(materialDemandInfo, actionPanel)
                );
            list1.Children.Add(
                    listitem
                    );
            
            collPanel.Children.Add(list1);
            
            group1.Children.Add(new ListItem(collPanel));
            
            
            mainPanel.AddChild(group1);
            
        }
    }
}
