/*
 * Lays out the HTML page for the yes/no/cancel dialog, whose bindings read from
 * YesNoCancelDialogVM. The body shows Message centred in bold paragraph style. The header shows
 * Title, and its label and icon get CSS classes chosen through an unwrapped cssClass value. The
 * page loads the VM's script file and takes YesNoCancelDialog as its page title.
 */
using KOItems = EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using System.Linq.Expressions;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.UIXView.Renderers;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace AppBase.X.UIX
{
	public class YesNoCancelDialogView : BasePage
	{
		public override void SetJSFilePath() { AddJSFilePath("AppBase.X.UIX.YesNoCancelDialogVM.js"); }
		public override string SetPageTitle() { return "YesNoCancelDialog"; }

		protected override void Build(MainPanel mainPanel)
		{
			mainPanel.AddChild(new VerticalPanel
			{
			Fit = true,
			YAlignment = LayoutAlignment.Center,
			XAlignment = LayoutAlignment.Center,
			Children =
				{
					new TextField{Style = TypographyUtility.TypographyStyle.ParagraphBold, KOBind = KOBuilder.Text<YesNoCancelDialogVM>(x=> x.Message)},
				}
			});
		}

		protected override void BuildHeader()
		{
			// Each Css/AddCSS pair ties a message-type class name to an expression made of the
			// unwrapped cssClass plus a status background class; the three pairs cover Info, Error
			// and Warn.
			var title = new Title()
			{
				LabelKOBind = KOBuilder.Css(GetMessageTypeClass(MessageType.Info), KOHelpers.KoUnwrap("cssClass") + " status-label-bg-info")
				.AddCSS(GetMessageTypeClass(MessageType.Error), KOHelpers.KoUnwrap("cssClass") + " status-label-bg-warning")
				.AddCSS(GetMessageTypeClass(MessageType.Warn), KOHelpers.KoUnwrap("cssClass") + " status-label-bg-danger")
			};

			// The header is built with this title first; its icon and text binding are assigned
			// afterwards on the same object.
			UIXViewUtility.BuildKonomaDialogHeader(title, base.Html.Body);

			title.Icon = new Icon(IconType.Info)
			{
				KOBind = KOBuilder.Css(global::EvviRel.AppBase.UIXView.Elements.Base.Icon.GetFontIconName(IconType.Info), KOHelpers.KoUnwrap("cssClass") + " status-label-bg-info")
								.AddCSS(global::EvviRel.AppBase.UIXView.Elements.Base.Icon.GetFontIconName(IconType.CloseCircle), KOHelpers.KoUnwrap("cssClass") + " status-label-bg-warning")
								.AddCSS(global::EvviRel.AppBase.UIXView.Elements.Base.Icon.GetFontIconName(IconType.Warning), KOHelpers.KoUnwrap("cssClass") + " status-label-bg-danger")
			};

			// The property name comes from the lambda, so renaming the VM's Title property keeps
			// this binding in step; the bind mode is none.
			title.TextField.KOBind = KOBuilder.Text(KOHelpers.NameOf<YesNoCancelDialogVM>(m => m.Title), KOItems.KOBindmodeType.none);
		}

		/// <summary>
		/// Example: Warn gives "warn", while Info and any type not listed fall through to "info".
		/// </summary>
		private string GetMessageTypeClass(MessageType type) { switch (type) { case MessageType.Error: { return "error"; } case MessageType.Warn: { return "warn"; } case MessageType.Info:default: { return "info"; } } }
	}
}
