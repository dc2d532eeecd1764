/*
 * Configures the UIX version of the HTML page renderer. Builder installs the UIX page-head
 * renderer, and RegisterElements maps each element type to the renderer instance that will draw
 * it. The base registrations run first, and then this class adds its own mapping per type, mostly
 * UIX renderers plus a few standard ones. Each registration creates its own renderer instance, and
 * that instance is reused for every element of its type on the page. This matters for renderers
 * that keep state between calls, such as the input-field renderer.
 */
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.Elements.Composed;
using AppBase.UIXView.Renderers.uix;
using EvviRel.AppBase.HtmlBinding.Converters;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Renderers.uix;

namespace EvviRel.AppBase.UIXView.Renderers.uix
{
	public class UIXHtmlPageRenderer : StandardHtmlPageRenderer
	{
		/// <summary>
		/// Only the head renderer is set here; the element renderers are set up in
		/// RegisterElements.
		/// </summary>
		public override void Builder()
		{
			HtmlPageHeadRenderer = new UIXHtmlPageHeadRenderer();
		}


        public override void RegisterElements()
		{
			// The base registrations run first, so the entries below are added after the standard
			// set.
			base.RegisterElements();

			// Elements
			RegisterElementRenderer(typeof(Icon), new IconRenderer());
			RegisterElementRenderer(typeof(Select), new UIXSelectRenderer());

			RegisterElementRenderer(typeof(LabelSelect), new UIXLabelSelect());
			RegisterElementRenderer(typeof(Checkbox), new UIXCheckboxRenderer());
			RegisterElementRenderer(typeof(RadioInput), new UIXRadioInputRenderer());
			// The label-input renderer looks up this exact instance and sets its one-shot callback
			// just before rendering, so InputField must be mapped here.
			RegisterElementRenderer(typeof(InputField), new UIXInputFieldRenderer());
			RegisterElementRenderer(typeof(Table), new UIXTableRenderer());
			// Head cells and body cells use the same renderer class but get separate instances.
			RegisterElementRenderer(typeof(TableBodyCell), new UIXTableCellRenderer());
			RegisterElementRenderer(typeof(TableHeadCell), new UIXTableCellRenderer());
			RegisterElementRenderer(typeof(TableRow), new UIXTableRowRenderer());
			RegisterElementRenderer(typeof(TableHead), new UIXTableItemRenderer());
			RegisterElementRenderer(typeof(TableBody), new UIXTableItemRenderer());
			RegisterElementRenderer(typeof(List), new UIXListRenderer());
			RegisterElementRenderer(typeof(LabelInput), new UIXLabelInputRenderer());
			RegisterElementRenderer(typeof(ListItem), new ListItemRenderer());
			RegisterElementRenderer(typeof(Switch), new UIXSwitchRenderer());
			RegisterElementRenderer(typeof(VerticalPanel), new UIXVerticalPanelRenderer());
			RegisterElementRenderer(typeof(HorizontalPanel), new UIXHorizontalPanelRenderer());
			RegisterElementRenderer(typeof(LabelText), new UIXLabelTextRenderer());
			RegisterElementRenderer(typeof(LeftAndRightText), new UIXLabelTextRenderer());
			RegisterElementRenderer(typeof(Button), new UIXButtonRenderer());
			RegisterElementRenderer(typeof(Tooltip), new TooltipRenderer());
			RegisterElementRenderer(typeof(ModalPanel), new UIXModalRenderer());
			RegisterElementRenderer(typeof(CollapsablePanel), new UIXCollapsablePanelRenderer());
			RegisterElementRenderer(typeof(CardPanel), new UIXCardPanelRenderer());
			RegisterElementRenderer(typeof(LabelRadios), new UIXLabelRadiosRenderer());
			RegisterElementRenderer(typeof(MainMenuItem), new UIXMenuItemRenderer());
			RegisterElementRenderer(typeof(MainPanel), new UIXVMainPanelRenderer());
			RegisterElementRenderer(typeof(FAB), new UIXFABRenderer());
			// Barcode inputs reuse the label-input rendering, with their own renderer instance.
			RegisterElementRenderer(typeof(BarcodeLabelInput), new UIXLabelInputRenderer());
			RegisterElementRenderer(typeof(EmbeddedFrame), new EmbeddedFrameRenderer());

			// Standard renderers
			RegisterElementRenderer(typeof(ActionBar), new ActionBarRenderer());
			RegisterElementRenderer(typeof(Menu), new MenuRenderer());
			RegisterElementRenderer(typeof(Label), new LabelRenderer());
			RegisterElementRenderer(typeof(Hyperlink), new HyperlinkRenderer());
		}
	}
}
