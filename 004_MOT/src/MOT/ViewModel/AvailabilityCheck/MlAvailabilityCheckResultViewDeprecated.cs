/*
 * Lays out the deprecated availability-check result page as a header, a list of material details
 * and a collapsible "Materials" panel. The panel repeats one row template for each ResultList
 * entry of the deprecated result view model through a knockout foreach binding. The condition
 * strings are binding expressions evaluated in the page. Virtual hooks let subclasses add detail
 * rows, per-row content and a map button; by default they add the warehouse rows or nothing.
 */
using System.Collections.Generic;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using Jint.Native;
using EvviRel.AppBase.UIXView.KOBinding;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;

namespace MOT.ViewModel.AvailabilityCheck
{
	public class MlAvailabilityCheckResultViewDeprecated : BasePage
	{
		public const string HtmlViewConst = "/logistics/AvailabilityCheckResponseView.html";

		#region fields and property

		/// <summary>
		/// Binding expression that holds when ResultList has entries. It gates the materials list
		/// and, negated, the "No Material Available" text, so at most one of the two shows.
		/// </summary>
		protected string anyResultList = KOHelpers.Any<MlAvailabilityCheckResultViewModelDeprecated>((x) => x.ResultList);
		/// <summary>
		/// Row visibility condition; by default it is the literal "true".
		/// </summary>
		protected string notMyPosition = "true";
		/// <summary>
		/// Name of the root method a row click calls; it matches SelectEntry on the deprecated
		/// result view model.
		/// </summary>
		protected string selectEntryFName = "SelectEntry";

		#endregion

		#region Construction

		public MlAvailabilityCheckResultViewDeprecated()
		{
		}
		#endregion

		#region implementation of ViewModels

		public override void SetJSFilePath()
		{
			this.AddJSFilePath("MOT.ViewModel.AvailabilityCheck.MlAvailabilityCheckResultViewDeprecated.js");
		}

		public override string SetPageTitle()
		{
			return "AvailabilityCheckResponseView";
		}
		#endregion


		protected override void BuildHeader()
		{
			UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("AvailabilityCheckResponseView_Title", "Availability Check"), Html.Body);
		}

		#region available material specifics

		/// <summary>
		/// Default detail rows: two mutually exclusive warehouse rows chosen by
		/// SelectedWarehouse.Id(), then the vanstock flag. A negative id shows "All Warehouses",
		/// and any other id shows the warehouse's Name1.
		/// </summary>
		protected virtual List<ListItem> getExtraMaterialInfo() {
			return new() {
					new ListItem(	new LabelText(	new Label(NlsStringUIX.Translate("AvailabilityCheckResponseView_Warehouse", "Warehouse"), TypographyStyle.Paragraph),
												new TextField(NlsStringUIX.Translate("AvailabilityCheckResponseView_AllWarehouses", "All Warehouses"), TypographyStyle.Paragraph), 
												LabelTextLayout.row, null)) {
							Condition = "(SelectedWarehouse.Id() < 0)"
						},
					new ListItem(	new LabelText(	new Label(NlsStringUIX.Translate("AvailabilityCheckResponseView_Warehouse", "Warehouse"), TypographyStyle.Paragraph),
													new TextField("SelectedWarehouse.Name1()", TypographyStyle.Paragraph), LabelTextLayout.row, null)) {
							Condition = "!(SelectedWarehouse.Id() < 0)"
						},
						new ListItem(	new LabelText(	new Label(NlsStringUIX.Translate("AvailabilityCheckResponseView_SearchInVanstock", "Search in Vanstock"), TypographyStyle.Paragraph),
														new TextField("SearchInVanstock()", TypographyStyle.Paragraph), LabelTextLayout.row, null)) };
		}

		/// <summary>
		/// Hook whose element is appended to each result row's left panel; the default returns
		/// null.
		/// </summary>
		protected virtual IElement getExtraLocationInfo() {
			return null;
		}

		/// <summary>
		/// Hook whose element leads each row's right-hand panel, ahead of the quantity badge; the
		/// default returns null.
		/// </summary>
		protected virtual IElement getExtraLocationAction() {
			return null;
		}

		/// <summary>
		/// Hook for a button placed under the materials list inside the panel; the default returns
		/// null.
		/// </summary>
		protected virtual Button getMapButton() {
			return null;
		}

		#endregion

		protected override void Build(MainPanel mainPanel)
		{
			mainPanel.Gap = Gap.Smallest;

			var extraMaterialInfos = new List<ListItem>();
			// The hook is called once for the null check and again for its items, so an override
			// runs twice.
			if (this.getExtraMaterialInfo() != null)
			{
				extraMaterialInfos.AddRange(this.getExtraMaterialInfo());
			}

			// The description row always comes after any rows the hook supplies.
			extraMaterialInfos.Add(new ListItem(	new LabelText(	new Label(NlsStringUIX.Translate("AvailabilityCheckResponseView_MaterialDescription", "Description"), TypographyStyle.Paragraph),
													new TextField("SelectedMaterial.Description()", TypographyStyle.Paragraph), LabelTextLayout.row, null)));

			mainPanel.AddChild(new List(ListStyle.None) { Children = extraMaterialInfos });

			mainPanel.AddChild(
				new CollapsablePanel(NlsStringUIX.Translate("AvailabilityCheckResponseView_Materials", "Materials"), null, false, false) {
				Children = {
				new List(ListStyle.None) {
				// Foreach repeats the ListItem template below for each ResultList entry, and the
				// whole list is hidden unless anyResultList holds.
				Hoverable = true, KOBind=KOBuilder.Foreach<MlAvailabilityCheckResultViewModelDeprecated>((x) => x.ResultList, KOBindmodeType.none), Condition=anyResultList,
				Children = new() {
				new ListItem(UIXBuilder.InfosAndActionPanel(new VerticalPanel(){ Children = 
					{
						new Label(KOHelpers.TryJoin(" - ", KOHelpers.KoUnwrap<MOT.Communication.Datatypes.Warehousing.MAvailableMaterial>((x)=> x.StorageLocationName), KOHelpers.Root("AdditionalStockInfos($data)")), TypographyStyle.Paragraph),
						new TextField(KOHelpers.FillIfEmptyTxt(KOHelpers.ToDateTimeString((MOT.Communication.Datatypes.Warehousing.MAvailableMaterial x) => x.ExpectedDeliveryDate), "--"), TypographyStyle.Paragraph),
						this.getExtraLocationInfo()
					}}, 
					new HorizontalPanel(){ Wrap=true, Children={this.getExtraLocationAction(),
															 new Badge(BadgeVariant.informational, 
														new TextField(KOHelpers.TryJoin<MOT.Communication.Datatypes.Warehousing.MAvailableMaterial>(" / ", (x) => x.Quantity, (x) => x.TotalQuantity), TypographyStyle.Paragraph), null)}}, null)) {
					// A click on a row goes through MarkingClick to the root SelectEntry handler.
					Condition=notMyPosition, KOBind=KOBuilder.MarkingClick(KOHelpers.Root(selectEntryFName))
				}}},
				this.getMapButton(),
				new TextField(NlsStringUIX.Translate("AvailabilityCheckResponseView_NoMaterialAvailable", "No Material Available"), TypographyStyle.Meta)
				{ Condition = new AppBase.UIXView.KOBinding.JS.PValue(anyResultList).Negate().Evaluate() }
				}});
		}
	}
}
