/*
 * Builds the switch-profile page. It has a heading-only header, a text field for the current
 * profile, a select list of the available profiles, and a button, with no footer. The text field
 * is bound to SwitchProfileViewModel.CurrentProfile. The select's value is bound to NewProfile and
 * its options to Profiles. The button is bound to the view model's SwitchCommand, so the view
 * model does all the work.
 */
using AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace MOT.ViewModel.Login
{
	public class SwitchProfileView : BasePage
    {
        /// <summary>
        /// Path of the HTML page for this view.
        /// </summary>
        public const string HtmlViewConst = "/settings/SwitchProfile.html";

        public SwitchProfileView() : base()
        {
        }

        public override void SetJSFilePath()
        {
            // Registers the script resource the page loads.
            base.AddJSFilePath( "FENTEVEX.ViewModel.Login.SwitchProfileView.js" );
        }

        public override string SetPageTitle()
        {
            return "UIX.FENTEVEX.ViewModel.Login.SwitchProfileView";
        }
        
        public override FooterConfig SetFooterConfig()
        {
            // NoFooter removes the footer, so the button in the body is the only action.
            return new FooterConfig()
            {
                NoFooter = true
            };
        }

        protected override void BuildHeader()
        {
            // Header
            var title = new Title("SwitchProfile_Title".UIXTranslate("Switch Profile"), TypographyUtility.TypographyStyle.Heading1);

            // The header holds only the translated title, added to the HTML body.
            var header = UIXViewUtility.BuildKonomaHeader(title, this.Html.Body);
        }
        
        protected override void Build(MainPanel mainPanel)
        {	
            var container = new VerticalPanel();

            var currentProfile = new TextField("SwitchProfile_CurrentProfile".UIXTranslate("Current profile"), TypographyUtility.TypographyStyle.Paragraph);
            // Two-way input binding to the current profile name.
            currentProfile.KOBind = KOBuilder.Input<SwitchProfileViewModel>(x => x.CurrentProfile);
            container.Children.Add(currentProfile);

            var profileSelect = new Select();
            // The selected value goes to NewProfile, and the options come from the Profiles
            // collection.
            profileSelect.KOBind = KOBuilder.Select<SwitchProfileViewModel>( h => h.NewProfile, h => h.Profiles );
            container.Children.Add
            (
                new LabelSelect
                (
                    new Label( "SwitchProfile_Profile".UIXTranslate( "Profile" ), TypographyUtility.TypographyStyle.Smallest ),
                    profileSelect
                )
            );

            var switchButton = new Button( "SwitchProfile_ExecuteButton".UIXTranslate( "Switch Profile" ), TypographyUtility.TypographyStyle.Smallest ) 
            { 
                Style = EvviRel.AppBase.UIXView.Elements.Base.ButtonStyle.Primary
            };
            // Bound by name, so it must match the SwitchCommand property of the view model.
            switchButton.KOBind = KOBuilder.Command( "SwitchCommand" );
            container.Children.Add(switchButton);

            mainPanel.AddChild(container);
        }
    }
}
