/*
 * URL form field whose OpenUrl command opens the field value. An email address goes to the
 * platform email sender, and a value starting with I: opens in an in-app web view. Anything else
 * opens in the external browser.
 */
using System.Text;
using System.Text.RegularExpressions;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;

namespace MOT.ViewModel.Forms.Components {
	public class UiUrl : UIFieldBase {
		const string emailpattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
		public RelayCommand OpenUrl { get; set; }

		public string IconPath { get; set; }

		public UiUrl() {
			OpenUrl = new RelayCommand(OnOpenUrl);
			IconPath = "images/Browser_30.png";
		}

		
		private void OnOpenUrl(object userData) {
			// An empty value falls back to the field's default value; if that is empty too, an
			// error is shown and nothing opens.
			if (ValueStr.IsNullOrEmpty()) {
				Value = Field.DefaultValue;
			}

			var actUrl = ValueStr;
			
			if (actUrl.IsNullOrEmpty()) {
				Logger.error("UiUrl.OnOpenUrl: No url set in the form");
				MApplication.Instance.ShowMessage(MApplication.Translate("Error","Error"),MApplication.Translate("UiUrl.OnOpenUrl_NoUrl", "No url set"));
				return;
			}

			//looks for email format
			if (Regex.IsMatch(actUrl, emailpattern, RegexOptions.IgnoreCase) && !actUrl.StartsWith("mailto")) {
				actUrl = "mailto:" + actUrl;
			}

			if (actUrl.ToLowerInvariant()
			    .StartsWith("mailto")) {
				MLApplication.MLInstance.Platform.SendEmail(ValueStr,"","");
				return;
			}
			// The text is escaped only when it is not a well-formed absolute URI or fails the
			// UTF-8 encoding check.
			if (!System.Uri.IsWellFormedUriString(actUrl, System.UriKind.Absolute) ||
			    !StringUtils.IsEncodingRight(actUrl, Encoding.UTF8))
				actUrl = System.Uri.EscapeUriString(actUrl);
			
			Logger.info($"Opening Url :{actUrl}");
			if(actUrl.StartsWith("I:")) {
				var vm = new UrlFormViewModel();
				// A UrlFormViewModel already on top is left first, so opening again replaces the
				// in-app page instead of stacking another.
				if(MLApplication.MLInstance.Platform.ScreenStack.LastViewModel is UrlFormViewModel) {
					EvviRel.AppBase.X.XApplication.Instance.BackToPreviousScreen();
				}
				var xcs = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(actUrl, vm);
				EvviRel.AppBase.X.XApplication.Instance.NavigateTo(xcs, EvviRel.AppBase.Gui.NavigationType.Back);
				
				return;
			}
			MApplication.Instance.Platform.OpenUrlInBrowser(actUrl);
		}
	}
}
