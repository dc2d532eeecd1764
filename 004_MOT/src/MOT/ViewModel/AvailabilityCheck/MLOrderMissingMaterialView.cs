/*
 * Builds the layout of the material order page: a list of rows bound through Knockout-style
 * bindings to MLOrderMissingMaterialViewModel, showing material key, description, a numeric
 * quantity with its unit, an optional row supplied by subclasses, a delivery timing radio group, a
 * delivery date picker and a delivery instruction field. Most rows simply mirror view model
 * properties. The last three rows are conditional: timing and instruction share one condition
 * built from DeliveryTiming, the date row follows ShowDate. Date and instruction labels switch to
 * a critical style while their required value is still missing, matching the checks the view model
 * runs before sending the order.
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
using MOT.Communication.Datatypes.Lov;
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.KOBinding.JS;

namespace MOT.ViewModel.AvailabilityCheck
{
	public class MLOrderMissingMaterialView : BasePage
	{
		public const string HtmlViewConst = "/logistics/new/StockOrder.html";

		public MLOrderMissingMaterialView() : base()
		{
		}//end of constructor MLOrderMissingMaterialView

		public override void SetJSFilePath()
		{
			AddJSFilePath("MOT.ViewModel.AvailabilityCheck.MLOrderMissingMaterialView.js");
		}//end of method SetJSFilePath

		public override string SetPageTitle()
		{
			return "MLOrderMissingMaterialView";
		}//end of method SetPageTitle

		protected override void BuildHeader()
		{
			UIXViewUtility.BuildKonomaHeader(new Title(NlsStringUIX.Translate("StockOrder_Title", "Order"), TypographyUtility.TypographyStyle.Heading2), Html.Body);
		}//end of method BuildHeader

		/// <summary>
		/// Hook for subclasses to insert one extra row between the quantity row and the delivery
		/// timing row; the base page returns null and adds no extra content of its own.
		/// </summary>
		protected virtual ListItem getExtraListItem()
		{
			return null;
		}

		protected override void Build(MainPanel mainPanel)
		{
			// Shared by the timing row and the instruction row, so both appear or disappear
			// together; the view model's own timing and instruction checks likewise only apply
			// when DeliveryTiming has more than one entry.
			var expressionDeliveryTiming = KOHelpers.MoreThanOne<MLOrderMissingMaterialViewModel>(x => x.DeliveryTiming);
			// Evaluated into a client-side expression that is true only while
			// MandatoryDeliveryInstuction is set and the instruction text is null or empty; it
			// drives the critical style of the instruction label.
			var jsExpr = And.@from(KOHelpers.KoUnwrap<MLOrderMissingMaterialViewModel>(x => x.MandatoryDeliveryInstuction), KOHelpers.StringNullOrEmpty<MLOrderMissingMaterialViewModel>(x => x.MissingMaterial.CustomInfo.DeliveryInstruction)).Evaluate();

			mainPanel
				.AddChild(new List(ListStyle.None)
				{
					Children =
					{
						new ListItem(
							new LabelText(
								new Label(NlsStringUIX.Translate("StockOrderView_MaterialKey", "Material Key")),
								new TextField
								{
									Style = TypographyUtility.TypographyStyle.Heading3,
									KOBind = KOBuilder.Text<MLOrderMissingMaterialViewModel>(x=>x.MissingMaterial.MaterialMaster.MaterialKey),
								}
							)
						),
						new ListItem(
							new LabelText(
								new Label(NlsStringUIX.Translate("StockOrder_Description", "Description")),
								new TextField
								{
									KOBind = KOBuilder.Text<MLOrderMissingMaterialViewModel>(x=>x.MissingMaterial.MaterialMaster.Description),
								}
							)
						),
						new ListItem(
							new LabelInput(
								new Label(NlsStringUIX.Translate("StockOrder_Quantity", "Quantity")),
								KOBuilder.Input<MLOrderMissingMaterialViewModel>(x=>x.MissingMaterial.Quantity),
								false,
								InputType.Number
							)
							{
								// The unit badge reads UnitOfMeasure through MaterialMaster.Value,
								// unlike the key and description rows above, which bind
								// MaterialMaster members directly.
								Badge = new Badge(new TextField(KOHelpers.KoUnwrap<MLOrderMissingMaterialViewModel>(x=> x.MissingMaterial.MaterialMaster.Value.UnitOfMeasure))),
							}
						),
						getExtraListItem(),
						new ListItem(
							new VerticalPanel
							{
								Children =
								{
									new LabelText(new Label(NlsStringUIX.Translate("StockOrder_DeliveryTiming", "Delivery Timing")), null),
									new HorizontalPanel
									{
										KOBind = KOBuilder.Foreach<MLOrderMissingMaterialViewModel>(x => x.DeliveryTiming),
										Wrap=true,
										Children =
										{
											new RadioInput(
												new Label(KOHelpers.KoUnwrap<MLOVEntry>(x => x.Text)),
												new InputField { KOBind=KOBuilder.CheckedValue("$data.Code").AddChecked(KOHelpers.Root<MLOrderMissingMaterialViewModel>(x => x.SelectedDeliveryTimingMode)) }
											),
										}
									}
								}
							}
						)
						{
							// The radio group repeats once per DeliveryTiming entry; each radio's
							// value is the entry Code and its checked state is tied to the root
							// SelectedDeliveryTimingMode, so picking a radio writes that Code into
							// the view model and fires its setter.
							Condition = expressionDeliveryTiming,
						},
						new ListItem(
							new LabelInput(
								new Label(NlsStringUIX.Translate("StockOrder_DeliveryDate", "Delivery Date"))
								{
									LabelKOBind = KOBuilder.CssCritical(new PValue(KOHelpers.KoUnwrap<MLOrderMissingMaterialViewModel>(x => x.MissingMaterial.CustomInfo.DeliveryDate)).EqualTo(new PValue("null")).Evaluate()),
								},
								KOBuilder.LoMobiscroll<MLOrderMissingMaterialViewModel>(x => x.MissingMaterial.CustomInfo.DeliveryDate, new MobiscollConfig { Types = { MobiscrollTypes.Calendar } }),
								false,
								InputType.LoDate
							)
							{
								// Only shown while ShowDate is true; the label above turns
								// critical while the unwrapped DeliveryDate compares equal to the
								// string "null", that is before a date has been picked.
								Condition = KOHelpers.KoUnwrap<MLOrderMissingMaterialViewModel>(x=>x.ShowDate)
							}
						),
						new ListItem(
							new LabelInput(
								new Label(NlsStringUIX.Translate("StockOrder_DeliveryInstruction", "Bemerkung"))
								{
									LabelKOBind=KOBuilder.CssCritical(jsExpr)
								},
								new InputField(KOBuilder.Input<MLOrderMissingMaterialViewModel>(x=>x.MissingMaterial.CustomInfo.DeliveryInstruction), true)
							)
							{
								// Uses the same condition as the timing row, so the instruction
								// field is hidden whenever the timing choice is hidden.
								Condition = expressionDeliveryTiming,
							}
						)
					}
				});
		}//end of method Build
	}//end of class MLOrderMissingMaterialView
}//end of namespace MOT.ViewModel.AvailabilityCheck
