/*
 * Builds the layout of the stock reservation page: a list of three rows bound to
 * MLReserveMaterialViewModel showing the material key as a heading, its description and a numeric
 * quantity input with the unit of measure as a badge. Unlike the order page it has no conditional
 * rows and no delivery fields, and it reads MaterialMaster directly from its view model. The
 * constructor adds an extra script tag to the page header, and the description and quantity labels
 * reuse the order page's translation keys.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace MOT.ViewModel.AvailabilityCheck
{
	public class MLReserveMaterialView : BasePage
	{
		public const string HtmlViewConst = "/logistics/new/StockReservation.html";

		public MLReserveMaterialView() : base()
		{
			// HeaderExt carries raw markup for the page header; here it loads one additional
			// external script.
			HeaderExt = @"<script src=""http://this.is.fake/js/matdesc.js""></script>";
		}//end of constructor MLReserveMaterialView

		public override void SetJSFilePath()
		{
			AddJSFilePath("MOT.ViewModel.AvailabilityCheck.MLReserveMaterialView.js");
		}//end of method SetJSFilePath

		public override string SetPageTitle()
		{
			// Returns the same title string as the page's own bound view name.
			return "StockReservationView";
		}//end of method SetPageTitle

		protected override void BuildHeader()
		{
			UIXViewUtility.BuildKonomaHeader(new Title(NlsStringUIX.Translate("StockReservation_Title", "Reservation"), TypographyUtility.TypographyStyle.Heading2), Html.Body);
		}//end of method BuildHeader

		protected override void Build(MainPanel mainPanel)
		{
			mainPanel
				.AddChild(new List(ListStyle.None)
				{
					Children =
					{
						new ListItem(
							new LabelText(
								new Label(NlsStringUIX.Translate("StockReservationView_MaterialKey", "Material Key")),
								new TextField
								{
									Style = TypographyUtility.TypographyStyle.Heading3,
									KOBind = KOBuilder.Text<MLReserveMaterialViewModel>(x=>x.MaterialMaster.MaterialKey),
								}
							)
						),
						new ListItem(
							new LabelText(
								new Label(NlsStringUIX.Translate("StockOrder_Description", "Description")),
								new TextField
								{
									KOBind = KOBuilder.Text<MLReserveMaterialViewModel>(x=>x.MaterialMaster.Description),
								}
							)
						),
						new ListItem(
							new LabelInput(
								new Label(NlsStringUIX.Translate("StockOrder_Quantity", "Quantity")),
								KOBuilder.Input<MLReserveMaterialViewModel>(x=>x.Quantity),
								false,
								InputType.Number
							)
							{
								// The badge shows the unit next to the quantity so the entered
								// number is read in that unit.
								Badge = new Badge(new TextField(KOHelpers.KoUnwrap<MLReserveMaterialViewModel>(x=> x.MaterialMaster.UnitOfMeasure))),
							}
						)
					}
				});
		}//end of method Build
	}//end of class MLReserveMaterialView
}//end of namespace MOT.ViewModel.AvailabilityCheck
