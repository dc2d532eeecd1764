/*
 * Builds a centered, dark-mode login page from three stacked panels: a logo panel, a login form
 * panel and a footer panel. Every control inside them comes from the builder field, which the
 * panel methods query one control at a time. The order of calls in each method is therefore the
 * on-screen order. Build runs the three panel methods, and the form panel itself nests the button
 * row.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace MOT.ViewModel.Login
{
    public class LoginView : BasePage
    {
        public const string HtmlViewConst = "/settings/LoginView.html";

        /// <summary>
        /// Each page instance gets its own builder from the application's view-model factory when
        /// the field initializer runs, before the constructor body; its MaxPanelWidth caps both the
        /// logo and form panels.
        /// </summary>
        protected LoginObjBuilder builder = MLApplication.MLInstance.MLViewModelFactory.CreateLoginObjBuilder();

        public LoginView()
        {

        }

        public override string SetPageTitle()
        {
            return "UIX.LoginView";
        }

        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Login.LoginView.js");
        }

        protected override void BuildHeader()
        {
            /* does not need a header */
        }

        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.XAlignment = LayoutAlignment.Center;
            mainPanel.YAlignment = LayoutAlignment.Center;

            mainPanel.CSS.Add("login");
            mainPanel.CSS.Add("lo-login");
            mainPanel.ScrollableOffsettedShadow = false;
            mainPanel.Padding = StylesBuilder.PaddingXY(ElementLength.SpacingUnit.larger, ElementLength.SpacingUnit.normal);
            mainPanel.Gap = Gap.Normal;
            // The array order sets the layout, so the logo sits above the form and the footer
            // comes last.
            mainPanel.Children.AddRange(new IElement[] { getLogoPanel(), getLoginPanel(), getCopyrightPanel() });

            Html.DarkMode(true);
        }

        protected VerticalPanel getLogoPanel()
        {
            var res = new VerticalPanel() { XAlignment = LayoutAlignment.Center, MaxWidth = builder.MaxPanelWidth };

            res.Children.Add(builder.getAppLogo());
            res.Children.Add(builder.getAppTitle());

            return res;
        }

        protected VerticalPanel getLoginPanel()
        {
            // The width follows the content but never exceeds the builder's maximum, so the form
            // is only as wide as its widest control.
            var res = new VerticalPanel() { Gap = Gap.Normal, Width = ElementLength.Fit(), MaxWidth = builder.MaxPanelWidth };

            res.Children.Add(builder.getUsernameInput());
            res.Children.Add(builder.getPasswordInput());
            res.Children.Add(builder.getOTPInput());
            res.Children.Add(builder.getProfilesSelect());
            res.Children.Add(builder.getFingerprintButton());
            res.Children.Add(builder.getOIDCButton());
            res.Children.Add(getButtonsPanel());

            return res;
        }

        protected IPanel getButtonsPanel()
        {
            // Buttons line up at the end edge and wrap onto further lines when the row is too
            // narrow for all four.
            var res = new HorizontalPanel() { XAlignment = LayoutAlignment.End, YAlignment = LayoutAlignment.Center, Wrap = true };

            res.Children.Add(builder.getLoginButton());
            res.Children.Add(builder.getChangeOIDCPwdButton());
            res.Children.Add(builder.getToggleCorporateLoginButton());
            res.Children.Add(builder.getSettingsButton());

            return res;
        }

        protected IPanel getCopyrightPanel()
        {
            var res = new VerticalPanel() { Gap = Gap.Small, Flex = FlexLength.FlexAuto(false), XAlignment = LayoutAlignment.Center, YAlignment = LayoutAlignment.End };

            res.Children.Add(builder.getEvviRelLogo());
            res.Children.Add(builder.getCopyright());

            return res;
        }
    }
}
