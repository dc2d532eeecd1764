/*
 * Hosts a legacy screen as a page: its script receives Src when the JavaScript view model loads,
 * and the page has no title, a fixed main-panel id and the legacy header.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
namespace AppBase.X.UIX
{
	public class LegacyScreenWrapperView: BasePage
	{
		
		private string _src;

		public string Src
		{
			get => _src;
			set => _src = value;
		}
		public void SetSrc(string src)
		{
			this.Src = src;
		}

		public override void SetJSFilePath()
		{
			this.AddJSFilePath("/pages/legacy-screen-wrapper.js");
		}

		protected override void LoadJSViewModel(BasePage bp, string embeddedResource)
		{
			base.LoadJSViewModel(bp, embeddedResource);
			// Src is read here, so set it before loading; the placeholder becomes a cs2js call
			// carrying its value.
			this.JSViewModel = this.JSViewModel.Replace("[KONOMAPAGETITLE]", "cs2js('Src', '" + this.Src + "');");
		}
		
		public override string SetPageTitle()
		{
			return "";
		}
		protected override void Build(MainPanel mainPanel)
		{
			mainPanel.Id = "legacyScreenWrapper";
		}

		protected override void BuildHeader()
		{
			UIXViewUtility.BuildKonomaLegacyHeader(Html.Body);
		}
	}    
}
