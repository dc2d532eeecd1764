/*
 * Builds the change-password page: a policy text, three masked password inputs and a warning
 * label, all bound by property name to ChangePasswordViewModel, plus a script file and a page
 * title registered through the base page overrides. Each input writes to its view-model property
 * on every key press. Each input also has a trailing icon whose click handler and CSS condition
 * are looked up by name on the binding root, so these names must match what the script and view
 * model expose.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Renderers.standard;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace MOT.ViewModel.ChangePassword
{


    public class ChangePasswordView : BasePage
    {
        public const string HtmlViewConst = "/settings/ChangePassword.html";

        public override void SetJSFilePath()
        {
            this.AddJSFilePath("FENTEVEX.ViewModel.ChangePassword.ChangePasswordView.js");
        }

        public override string SetPageTitle()
        {
            return "UIX.FENTEVEX.ViewModel.ChangePassword.ChangePasswordView";
        }

        public override FooterConfig SetFooterConfig()
        {
            return new FooterConfig()
            {
                NoFooter = false,
            };
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(
                new Title(NlsStringUIX.Translate("ChangePassword_Title", "Change Password"),
                    TypographyUtility.TypographyStyle.Heading3), 
                    Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            MainPanel main = mainPanel;
            // Create elements and add them to the page
            VerticalPanel page = new VerticalPanel()
            {
                Children =
                {
                    new TextField() { KOBind = KOBuilder.Text<ChangePasswordViewModel>((x => x.PwPolicyDescription), null), Condition = KOHelpers.IsNotEmptyArray<ChangePasswordViewModel>((x => x.PwPolicyDescription)) },
                    CreatePasswordInput("ActualPassword", NlsStringUIX.Translate("ChangePassword_ActualPassword", "Actual Password"),"actualpassword","onActualPasswordClick", "IsActualPasswordHidden"),
                    CreatePasswordInput("NewPassword", NlsStringUIX.Translate("ChangePassword_NewPassword","New Password"),"newpassword","onNewPasswordClick", "IsNewPasswordHidden"),
                    CreatePasswordInput("NewPasswordConfirmed", NlsStringUIX.Translate("ChangePassword_NewPasswordConfirmed","Confirm New Password"),"newpasswordconfirmed","onNewPasswordConfirmedClick", "IsNewPasswordConfirmedHidden"),

                    // Error Message
                    new LabelText(       
                        new Label(NlsStringUIX.Translate("Warning", "Warning"), TypographyUtility.TypographyStyle.Smallest),
                        new TextField() { KOBind = KOBuilder.Text<ChangePasswordViewModel>(((x) => x.ErrorMsg), null) }
                        )
                    {
                        // The warning is shown only while ErrorMsg is non-empty. The view model
                        // clears it on every password edit, so it disappears as soon as the user
                        // types again.
                        Condition = KOHelpers.StringNotEmpty<ChangePasswordViewModel>((x => x.ErrorMsg)),
                        State = new ElementState(ElementStatesEnum.critical)
                    },
                }
            };
            main.AddChild(page);
        }

        /// <summary>
        /// The property argument names the view-model member for the two-way binding. The id
        /// becomes the DOM id of the input, eventClick names a handler on the binding root, and
        /// observable names a root observable that the icon's CSS condition calls.
        /// </summary>
        private IBindableElement CreatePasswordInput(string property, NlsStringUIX text, string id, string eventClick, string observable)
        {
            // The binding is two-way and updates after key down, so each keystroke reaches the
            // view-model setter, which re-evaluates whether Ok is enabled.
            KODataBind kod_textInput = KOBuilder.Input(property, KOBindmodeType.twoway, KOValueUpdateType.afterkeydown);
            LabelInput inp = new(new Label(text, TypographyUtility.TypographyStyle.Smallest), kod_textInput);
            inp.InputField.Input.Id = id;
            // The field starts masked as a password input.
            inp.InputField.Input.SetInputType(InputType.Password);

            inp.IconPosition = PositionEnum.trailing;
            // The icon defaults to VisibleOff, and the Visible font class is applied under the
            // condition "!observable()". That means it appears while the named root observable
            // returns a falsy value.
            inp.Icon = new Icon(IconType.VisibleOff)
            {
                KOBind = KOBuilder.Click("$root." + eventClick).AddCSS(Icon.GetFontIconName(IconType.Visible), "!"+KOHelpers.Root(observable)+"()"),
            };

            return inp;
        }
    }
}
