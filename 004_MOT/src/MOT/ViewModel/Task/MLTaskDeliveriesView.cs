/*
 * Renders a task's deliveries as a list bound to MLTaskDeliveriesViewModel.TaskDeliveriesList,
 * with one collapsible panel per delivery headed by its destination storage location name. Inside
 * each panel a second list is bound to that delivery's DeliveryLines. Each line row pairs the
 * material block from getMaterialDemandInfo with the quantity badge from getBadge. The binding
 * context narrows at each Foreach level, from the view model to an MDelivery to an MDeliveryLine,
 * which is why the helper methods type their expressions against MDeliveryLine. The MaterialMaster
 * paths they bind depend on the view model having set MaterialMaster on each line before the list
 * is filled.
 */
using System.Collections.Generic;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.Elements.Base;

namespace MOT.ViewModel.Task
{
    public class MLTaskDeliveriesView : BasePage
    {
        public const string HtmlViewConst = "/task/logistics/TaskDeliveries.html";

        public MLTaskDeliveriesView() : base()
        {
        }

        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Task.MLTaskDeliveriesView.js");
        }

        public override string SetPageTitle()
        {
            return "MLTaskDeliveriesView";
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("TaskDeliveriesView_Title", "Task Deliveries"), Html.Body);
        }

        /// <summary>
        /// Virtual so a derived page can replace the left-hand content of every line row; all three
        /// expressions are evaluated against a single MDeliveryLine, not the delivery or the view
        /// model.
        /// </summary>
        protected virtual IElement getMaterialDemandInfo()
        {
            var vertical = new VerticalPanel();

            vertical.Children.Add(new Label(KOHelpers.KoUnwrap<Communication.Datatypes.Warehousing.Delivery.MDeliveryLine>
                (x => x.MaterialMaster.MaterialKey), TypographyUtility.TypographyStyle.Heading3));

            vertical.Children.Add(new TextField(KOHelpers.KoUnwrap<Communication.Datatypes.Warehousing.Delivery.MDeliveryLine>
                (x => x.MaterialMaster.Description), TypographyUtility.TypographyStyle.Paragraph));

            // Condition names the line's DemandCancelled property, so the display of this
            // translated text follows that flag instead of being bound to a value.
            vertical.Children.Add(new TextField(NlsStringUIX.Translate("TaskDeliveriesView_DemandCancelled", "Demand Cancelled"), TypographyUtility.TypographyStyle.MetaBold)
            {
                Condition = KOHelpers.NameOf<Communication.Datatypes.Warehousing.Delivery.MDeliveryLine>
                                (x => x.DemandCancelled),
                State = new ElementState(ElementStatesEnum.none)
            });

            return vertical;
        }

        /// <summary>
        /// Shows the expected quantity next to the material's unit of measure inside one default
        /// badge; it is virtual like getMaterialDemandInfo.
        /// </summary>
        protected virtual IElement getBadge()
        {
            return new Badge(BadgeVariant.defaultBadge,
                        new TextField(KOHelpers.KoUnwrap<Communication.Datatypes.Warehousing.Delivery.MDeliveryLine>
                                    (x => x.ExpectedQuantity), TypographyUtility.TypographyStyle.Paragraph),
                        new TextField(KOHelpers.KoUnwrap<Communication.Datatypes.Warehousing.Delivery.MDeliveryLine>
                                    (x => x.MaterialMaster.UnitOfMeasure), TypographyUtility.TypographyStyle.Paragraph));

        }

        protected override void Build(MainPanel mainPanel)
        {

            var page = mainPanel;

            var list = new List(ListStyle.None);
            list.Gap = Gap.Small;

            // With Foreach, the children of this list form the template repeated for each delivery
            // in TaskDeliveriesList, so the single ListItem added below stands for every delivery
            // rather than one fixed row.
            list.KOBind = KOBuilder.Foreach<MLTaskDeliveriesViewModel>(x => x.TaskDeliveriesList);
            var list_items = list.Children;

            var collapse_panel = new CollapsablePanel(
                            new Label(KOHelpers.KoUnwrap<Communication.Datatypes.Warehousing.Delivery.MDelivery>
                                    (x => x.DestStorageLocName), TypographyUtility.TypographyStyle.Heading3)
                                , false, false);

            collapse_panel.Fit = true;

            var collapse_panel_all_chidren = collapse_panel.Children;

            var task_item_list = new List(ListStyle.None);

            // This is a nested foreach inside the delivery template, where the context is an
            // MDelivery, so its ListItem repeats once per delivery line.
            task_item_list.KOBind = KOBuilder.Foreach<Communication.Datatypes.Warehousing.Delivery.MDelivery>
                                        (x => x.DeliveryLines);

            // The helpers are called here, once, while the tree is built, so an override changes
            // the row shown for every line.
            task_item_list.Children.Add(new ListItem(UIXBuilder.InfosAndActionPanel(getMaterialDemandInfo(), getBadge(), null)));

            collapse_panel_all_chidren.Add(task_item_list);

            list_items.Add(new ListItem(collapse_panel));

            // Only the outer list is attached to the page; the collapsible panel and the inner
            // list reach the page through it.
            page.AddChild(list);


        }
    }
}
