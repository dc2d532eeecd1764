/*
 * Builds a delivery detail page from UI elements whose properties are client-side binding
 * expressions, written as strings or produced by KOHelpers and KOBuilder. Build stacks a delivery
 * header panel above a collapsible list that repeats one template for each delivery line. The
 * header binds against the root DeliveryViewModelNew, while the material panels bind against a
 * single DeliveryLineWrapper, so they only work inside that repeated template. The panel builders
 * are virtual, so a subclass can replace one section and keep the rest of the layout. Clicks call
 * root functions by name: SelectDeliveryLine, ExpandDeliveryLine and OpenAdditionalMaterialInfos.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using MOT.Communication.Datatypes.Warehousing.Delivery;
using AppBase.UIXView.KOBinding.JS;
using AppBase.UIXView.Elements.Base;

namespace MOT.ViewModel.Delivery
{
	public class DeliveryViewNew : EvviRel.AppBase.UIXView.BasePage
	{
		public const string HtmlViewConst = "/logistics/new/DeliveryView.html";

		/// <summary>
		/// Binding path to the task data of the first delivery line only, so the task rows show the
		/// first line's values even when there are several lines.
		/// </summary>
		private const string taskInfo = "Delivery.DeliveryLines()[0].TaskInfo";

		/// <summary>
		/// A JavaScript array join, so a street "Main 1", city "Town" and zip "1234" render as
		/// "Main 1, Town, 1234".
		/// </summary>
		private const string taskInfoLoc = "[Delivery.DeliveryLines()[0].TaskInfo.Street(), Delivery.DeliveryLines()[0].TaskInfo.City(), Delivery.DeliveryLines()[0].TaskInfo.ZipCode()].join(', ')";

		/// <summary>
		/// One condition string shared by the three task rows, so they appear or hide together
		/// depending on the first line's TaskInfo.
		/// </summary>
		private string taskInfoCond = KOHelpers.IsValidValue(taskInfo);

		/// <summary>
		/// True when the line's ExpectedSN is a valid value and compares greater than "0". It is
		/// used to lock the serial number input when a serial is already expected.
		/// </summary>
		private IPredicate deliveryLineSN = And.from(KOHelpers.IsValidValue<DeliveryLineWrapper>(x => x.DeliveryLine.ExpectedSN), (new PValue(KOHelpers.KoUnwrap<DeliveryLineWrapper>(x => x.DeliveryLine.ExpectedSN))).GreatThan(new PValue("0")).Evaluate());

		public override string SetPageTitle()
		{
			return "UIX.mLogistics.DeliveryViewNew";
		}

		public override void SetJSFilePath()
		{
			AddJSFilePath("FENTEVEX.ViewModel.Delivery.DeliveryViewNew.js");
		}

		protected override void BuildHeader()
		{
			UIXViewUtility.BuildKonomaHeader(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("DeliveryView_Title", "Delivery"), Html.Body);
		}

		protected virtual IPanel getDeliveryInfosPanel()
		{
			// Every row binds against the root view model. Most text fields show "--" when the
			// value is empty.
			VerticalPanel verticalPanel = new VerticalPanel();
			verticalPanel.Children.Add(new LabelText(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("DeliveryView_SourceStoragaLocation", "Source storage location"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), new TextField(KOHelpers.FillIfEmptyTxt<DeliveryViewModelNew>(x => x.Delivery.SourceStoragaLocName, "--"))));
			verticalPanel.Children.Add(new LabelText(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("DeliveryView_DestStoragaLocation", "Destination storage location"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), new TextField(KOHelpers.FillIfEmptyTxt<DeliveryViewModelNew>(x => x.Delivery.DestStorageLocName, "--"))));
			verticalPanel.Children.Add(new LabelText(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("DeliveryView_DeliveryDate", "Delivery Date"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), new TextField(KOHelpers.ToDateString<DeliveryViewModelNew>(x => x.Delivery.ExpectedDeliveryDate, true))));
			// The raw binding path has no "--" fallback and relies on taskInfoCond to hide the row
			// when TaskInfo is missing.
			verticalPanel.Children.Add(new LabelText(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("Delivery_ExternalTask", "External Task Id"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), new TextField("Delivery.DeliveryLines()[0].TaskInfo.TaskExtId1"))
			{
				Condition = taskInfoCond
			});
			verticalPanel.Children.Add(new LabelText(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("Delivery_ExecutionLocation", "Execution Location"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), new TextField(taskInfoLoc))
			{
				Condition = taskInfoCond
			});
			// The html binding reads AppointmentDate from the current context, not from the
			// TaskInfo path, but the row's visibility still follows taskInfoCond.
			verticalPanel.Children.Add(new LabelText(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("TaskOverview_AppointmentDate", "Termin"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), new TextField
			{
				KOBind = KOBuilder.Html("AppointmentDate")
			})
			{
				Condition = taskInfoCond
			});
			verticalPanel.Children.Add(new LabelText(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("TaskOverview_BarcodeMessage", "Barcode Message"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), new TextField(KOHelpers.FillIfEmptyTxt<DeliveryViewModelNew>(x => x.BarcodeMsg, "--"))
			{
				State = new ElementState(ElementStatesEnum.none)
			}));
			return verticalPanel;
		}

		protected virtual IPanel getMaterialInfosPanel()
		{
			// Binds against a DeliveryLineWrapper, so it only works in the per-line template that
			// Build creates.
			VerticalPanel verticalPanel = new VerticalPanel();
			// Joins the material key and the fixed place layout with " - ", for example "M100 -
			// A-01".
			verticalPanel.Children.Add(new TextField(KOHelpers.TryJoin<DeliveryLineWrapper>(" - ", x => x.DeliveryLine.MaterialMaster.MaterialKey, x => x.DeliveryLine.FixedPlaceLayout)));
			verticalPanel.Children.Add(new TextField(KOHelpers.FillIfEmptyTxt<DeliveryLineWrapper>(x => x.DeliveryLine.MaterialMaster.Description, "--")));
			// Static translated text that shows only when the line's DemandCancelled flag is
			// truthy.
			verticalPanel.Children.Add(new TextField(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("DeliveryView_DemandCancelled", "Demand Cancelled"))
			{
				Condition = KOHelpers.KoUnwrap((DeliveryLineWrapper x) => x.DeliveryLine.DemandCancelled),
				State = new ElementState(ElementStatesEnum.none)
			});
			return verticalPanel;
		}

		protected virtual IPanel getMaterialExtraInfosPanel()
		{
			VerticalPanel verticalPanel = new VerticalPanel();
			// The whole input block appears only for lines whose Open value is truthy.
			verticalPanel.Condition = KOHelpers.KoUnwrap((DeliveryLineWrapper x) => x.Open);
			// The serial input is shown only for serial-managed materials. It is disabled while
			// deliveryLineSN holds, so a preset expected serial cannot be overwritten.
			verticalPanel.Children.Add(new LabelInput(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("DeliveryView_SerialNr", "Serial Nr"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), KOBuilder.Disable(deliveryLineSN.Evaluate()).AddInput(KOHelpers.KoUnwrap((DeliveryLineWrapper x) => x.DeliveryLine.ReceivedSN)))
			{
				Condition = KOHelpers.KoUnwrap((DeliveryLineWrapper x) => x.DeliveryLine.MaterialMaster.SerialNumberManaged)
			});
			// The numeric input writes ReceivedQuantity, which is the left side of the "received /
			// expected" badge in the list.
			verticalPanel.Children.Add(new LabelInput(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("DeliveryView_Quantity", "Quantity"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), KOBuilder.Input((DeliveryLineWrapper x) => x.DeliveryLine.ReceivedQuantity), false, EvviRel.AppBase.UIXView.Elements.Base.InputType.Number));
			// Binds the selected value to the line's ReasonCode. Options come from the root
			// ReasonsList, with "Code" and "Text" naming the option fields.
			verticalPanel.Children.Add(new AppBase.UIXView.Elements.Composed.LabelSelect(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("DeliveryView_Reason", "Reason"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta), new EvviRel.AppBase.UIXView.Elements.Base.Select(KOBuilder.Select(KOHelpers.NameOf((DeliveryLineWrapper x) => x.DeliveryLine.ReasonCode), KOHelpers.Root((DeliveryViewModelNew x) => x.ReasonsList), "Code", "Text"))));
			return verticalPanel;
		}

		protected override void Build(MainPanel mainPanel)
		{
			VerticalPanel verticalPanel = new VerticalPanel();
			verticalPanel.Gap = Gap.Normal;
			verticalPanel.Children.Add(getDeliveryInfosPanel());
			verticalPanel.Children.Add(new CollapsablePanel(new Label(EvviRel.AppBase.UIXView.Elements.Base.NlsStringUIX.Translate("DeliveryView_MaterialList", "Material List"), EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle.Meta))
			{
				// Hides the whole material section when DeliveryLines is empty, so no empty
				// collapsible header appears.
				Condition = KOHelpers.IsNotEmptyArray((DeliveryViewModelNew x) => x.DeliveryLines),
				Children =
				{
					new List(EvviRel.AppBase.UIXView.Panels.ListStyle.None)
					{
						// The foreach repeats the single ListItem below once per delivery line,
						// and each copy binds to that line's wrapper.
						KOBind = KOBuilder.Foreach((DeliveryViewModelNew x) => x.DeliveryLines),
						Hoverable = true,
						Gap = Gap.Small,
						Children =
						{
							new ListItem
							{
								Children =
								{
									new VerticalPanel(Gap.Small)
									{
										Fit = true,
										Children =
										{
											new VerticalPanel
											{
												// Clicking the line area passes the current line
												// ($data) to SelectDeliveryLine. The chevron and
												// filter icons inside stop bubbling, so their clicks
												// do not also select the line.
												KOBind = KOBuilder.MarkingClick(KOHelpers.Root("SelectDeliveryLine($data)")),

												Children =
												{
													UIXBuilder.InfosAndActionPanel(getMaterialInfosPanel(), new HorizontalPanel
													{
														Children =
														{
															new Badge(BadgeVariant.informational, new TextField(KOHelpers.TryJoin<DeliveryLineWrapper>(" / ", x => x.DeliveryLine.ReceivedQuantity, x => x.DeliveryLine.ExpectedQuantity)), new TextField(KOHelpers.KoUnwrap((DeliveryLineWrapper x) => x.DeliveryLine.MaterialMaster.UnitOfMeasure))),
															new Icon(EvviRel.AppBase.UIXView.Elements.Base.IconType.Chevrondown)
															{
																KOBind = KOBuilder.Click(KOHelpers.Root("ExpandDeliveryLine")).AddStopBubble(true)
															},
															new Icon(EvviRel.AppBase.UIXView.Elements.Base.IconType.Filter)
															{
																KOBind = KOBuilder.Click(KOHelpers.Root("OpenAdditionalMaterialInfos")).AddStopBubble(true)
															}
														}
													})
												}
											}, getMaterialExtraInfosPanel()
										}
									}
								}
							}
						}
					}
				}
			});
			// Only this outer panel is attached, and every section above is nested inside it.
			mainPanel.AddChild(verticalPanel);
		}
	}
}
