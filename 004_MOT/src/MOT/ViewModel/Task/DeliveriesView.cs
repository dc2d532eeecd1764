/*
 * Builds the deliveries page as a tree of UI elements bound through KO expressions to a
 * DeliveriesViewModel, and registers its script path as MOT.ViewModel.Delivery.DeliveriesView.js.
 * The fixed header holds a barcode input that passes its value to the view model's
 * onProcessBarcode, plus a storage location select. The main panel shows a no-deliveries text
 * while Deliveries is empty. Otherwise it shows a navigation list with one row per delivery. Each
 * row shows storage location, external id, expected delivery date, state and, when present, the
 * external task id of the first delivery line. Clicking a row hands that delivery to the root view
 * model's SelectDelivery.
 */
using System.Linq.Expressions;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using MOT.ViewModel.Delivery;
using AppBase.UIXView.KOBinding.JS;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;


namespace MOT.ViewModel.Task
{
    public class DeliveriesView : EvviRel.AppBase.UIXView.BasePage
    {
        public const string HtmlViewConst = "/logistics/DeliveriesView.html";

        public DeliveriesView()
        {
        }

        public override string SetPageTitle()
        {
            return "UIX.mLogistics.DeliveriesView";
        }
        
        
        public override void SetJSFilePath()
        {
            base.AddJSFilePath("MOT.ViewModel.Delivery.DeliveriesView.js");
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("DeliveriesView_Title", "Deliveries"), Html.Body);
        }

        protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
        {
            // The barcode input is bound to Filter and ScanSuffix and reports through
            // ViewModel.onProcessBarcode. Its default label is replaced with a translated Barcode
            // caption in the SubTitle2 style.
            var input = UIXBuilder.BarcodeLabelInput("Filter", "ScanSuffix", "ViewModel.onProcessBarcode");
            input.Label = new Label(NlsStringUIX.Translate("Barcode","Barcode"), TypographyStyle.SubTitle2);
            fixedHeader.AddChild(input);

           
            // The two predicates are joined with And, so the select stays hidden while
            // StorageLocations is unset or has no entries. When shown, it binds
            // SelectedDestinationId and uses the Id and Text1 fields of each storage location as
            // option value and text.
            fixedHeader.AddChild(new Select
            {
                Condition = And.from(new System.Collections.Generic.List<IPredicate>
                {
                    new PValue(KOHelpers.IsValidValue<DeliveriesViewModel>(x => x.StorageLocations)),
                    new PValue(KOHelpers.Any<DeliveriesViewModel>(x => x.StorageLocations))
                }).Evaluate(),
                KOBind = KOBuilder.Select<DeliveriesViewModel>(x => x.SelectedDestinationId, x => x.StorageLocations, "Id", "Text1")
            });
        }
        
        protected override void Build(MainPanel mainPanel)
        {
            // The message and the list below use the same IsNotEmptyArray test on Deliveries,
            // negated here, so only one of them is shown at a time.
            mainPanel.AddChild(new TextField(NlsStringUIX.Translate("DeliveriesView_NoDeliveries", "Keine Lieferungen"), TypographyStyle.Paragraph)
                                            { Condition = new PValue(KOHelpers.IsNotEmptyArray<DeliveriesViewModel>(x => x.Deliveries)).Negate().Evaluate() });

            // The foreach binding repeats the single ListItem once per delivery. Inside it, the
            // external task id is read as DeliveryLines[0].TaskInfo.TaskExtId1. That field is
            // shown only when DeliveryLines is set, has at least one entry and that path holds a
            // valid value, so a delivery without lines shows no external task id.
            mainPanel.AddChild(new List(ListStyle.Navigation)
            {
                Condition = KOHelpers.IsNotEmptyArray<DeliveriesViewModel>(x => x.Deliveries),
                KOBind = KOBuilder.Foreach<DeliveriesViewModel>(x => x.Deliveries),           
                Hoverable = true,
                Gap = Gap.Small,
                Children =
                {
                    new ListItem()
                    {
                        // Inside the foreach, $data is the current delivery and Root reaches the
                        // page's view model, so a click passes the clicked delivery to
                        // SelectDelivery.
                        KOBind = KOBuilder.MarkingClick(KOHelpers.Root("SelectDelivery($data)")),
                        Children =
                        {
                            UIXBuilder.TextualElementsRow(new ITextualElement[]
                            {
                                new LabelText(new Label(NlsStringUIX.Translate("Delivery_StoragaLocation", "Storage Location"), TypographyStyle.SubTitle2),
                                              new TextField(KOHelpers.CanBeEmptyTxt<MDelivery>(x => x.DestStorageLocName), TypographyStyle.Paragraph)),

                                new LabelText(new Label(NlsStringUIX.Translate("Delivery_ExternalId", "External Id"), TypographyStyle.SubTitle2),
                                              new TextField(KOHelpers.KoUnwrap<MDelivery>(x => x.ExternalId), TypographyStyle.Paragraph)),

                                new LabelText(new Label(NlsStringUIX.Translate("Delivery_DeliveryDate", "Delivery Date"), TypographyStyle.SubTitle2),
                                              new TextField(KOHelpers.ToDateString<MDelivery>(x => x.ExpectedDeliveryDate, true), TypographyStyle.Paragraph)),

                                new LabelText(new Label(NlsStringUIX.Translate("Delivery_State", "State"), TypographyStyle.SubTitle2),
                                              new TextField(KOHelpers.KoUnwrap<MDelivery>(x => x.State), TypographyStyle.Paragraph)),

                                new LabelText(new Label(NlsStringUIX.Translate("Delivery_ExternalTask", "External Task Id"), TypographyStyle.SubTitle2),
                                              new TextField(KOHelpers.KoUnwrap<MDelivery>(x => x.DeliveryLines) + "[0].TaskInfo.TaskExtId1", TypographyStyle.Paragraph)
                                              {
                                                  Condition = And.from(new System.Collections.Generic.List<IPredicate>
                                                  {
                                                      new PValue(KOHelpers.IsValidValue<MDelivery>(x => x.DeliveryLines)),
                                                      new PValue(KOHelpers.Any<MDelivery>(x => x.DeliveryLines)),
                                                      new PValue(KOHelpers.IsValidValue<MDelivery>(x => x.DeliveryLines) + "[0].TaskInfo.TaskExtId1")
                                                  }).Evaluate()
                                              })
                            })
                        }
                    },
                }});
        }
    }
}
