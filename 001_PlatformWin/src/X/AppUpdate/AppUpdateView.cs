/*
 * Declares the page shown during an application update. It points at its embedded script, sets its
 * titles and builds one row. That row pairs a translated "Progress:" label with a text field bound
 * to AppUpdateViewModel.Progress, so the shown value follows the percentages the download reports.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace Platform_Win.X.AppUpdate
{
	public class AppUpdateView : BasePage
	{
		public override void SetJSFilePath()
		{
			AddJSFilePath( "Platform_Win.X.AppUpdate.AppUpdateView.js" );
		}

		public override string SetPageTitle()
		{
			return "Applicatin update";
		}

		protected override void Build(MainPanel mainPanel)
		{
			mainPanel.AddChild( new VerticalPanel()
			{
				Children =
				{
					new LeftAndRightText(
						new TextField
						{
							NlsText = NlsStringUIX.Translate( "AppUpdate.Progress", "Progress:" ),
						},
						new TextField
						{
							KOBind = KOBuilder.Text< AppUpdateViewModel >( x => x.Progress )
						} )

				}
			} );			
		}

		protected override void BuildHeader()
		{
			UIXViewUtility.BuildKonomaHeader( NlsStringUIX.Translate( "Application.update", "Application update" ), Html.Body );
		}
	}
}
