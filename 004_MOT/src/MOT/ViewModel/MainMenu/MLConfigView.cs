/*
 * Builds the configuration page: a translated header plus a main panel of three buttons whose
 * clicks are bound to commands of MlConfigViewModel, with the page title key and script path
 * supplied through base-class overrides.
 */
using System.Collections.Generic;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace MOT.ViewModel.MainMenu
{
	public class MLConfigView : BasePage
	{

		public const string HtmlViewConst = "/Configuration.html";

		public MLConfigView()
		{

		}

		public override string SetPageTitle()
		{
			return "UIX.mLogistics.MLConfigView";
		}

		public override void SetJSFilePath()
		{
			AddJSFilePath("MOT.ViewModel.MainMenu.MLConfigView.js");
		}

		protected override void BuildHeader()
		{
			// The translated title, with an English fallback, is placed into the page body.
			UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("ConfigView_Title", "Configuration"), Html.Body);
		}

		protected override void Build(MainPanel mainPanel)
		{
			// The first two buttons use fixed translated text, while the third takes its label
			// from the view model's EnableNewUIXCommandTitle through an unwrapped binding.
			mainPanel.Children = new List<IElement>
			{
				new Button(NlsStringUIX.Translate("Configuration_ChangePassword", "Change Password"), TypographyUtility.TypographyStyle.Button){KOBind = (KOBuilder.MarkingCommand<MlConfigViewModel>(x=> x.ChangePasswordCommand))},

				new Button(NlsStringUIX.Translate("Configuration__LogsLabel", "Send Log files"), TypographyUtility.TypographyStyle.Button){KOBind = (KOBuilder.MarkingCommand<MlConfigViewModel>(x=> x.SendLogToServerCommand))},

				new Button
				{
					KOBind = (KOBuilder.MarkingCommand<MlConfigViewModel>(x=> x.EnableNewUIXCommand)),
                    Label = new Label( KOHelpers.KoUnwrap<MlConfigViewModel>(x => x.EnableNewUIXCommandTitle), TypographyUtility.TypographyStyle.Button)
				}
			};
		}
	}
}
