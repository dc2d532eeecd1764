using EvviRel.AppBase.ViewModel;

namespace EvviRel.AppBase
{
	/// <summary>
	/// Page names under which MApplication registers the framework's own dialog views: the legacy
	/// screen wrapper is the page WebViewCacheManager renders legacy pages through, the yes/no/cancel
	/// dialog is opened by that name (YesNoCancelDialogVM), the picker dialog by its view's page.
	/// </summary>
	internal static class LabelContants
	{
		public const string MessageDialogViewName = "uix-investor-dashboard";
		public const string YesNoCancelDialogViewName = "YesNoCancelDialog";
		public const string MobiscrollDialogViewName = LoMobiscrollDialogView.HtmlViewConst;
	}
}
