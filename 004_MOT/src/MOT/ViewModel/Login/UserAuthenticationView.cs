/*
 * Lays out the authentication page as a heading plus four rows in the main panel: an error text
 * bound to ErrorMsg, the current Username shown read-only, a password input, and a bottom-aligned
 * warning about unsent messages. Visibility of the error and warning rows follows knockout
 * conditions on the view model, and the password field works with the root handlers onPressEnter,
 * onPWDClick and IsPasswordHidden.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Messaging;
using MOT.Model;
using MOT.Synchronization;
using System.Collections.Generic;
using System.Linq;
using AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Panels;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace MOT.ViewModel.Login
{
    public class UserAuthenticationView : BasePage
    {
        public UserAuthenticationView() { }

        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Login.UserAuthenticationView.js");
        }

        public override string SetPageTitle()
        {
            return "UIX.MOT.ViewModel.Login.UserAuthenticationView";
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(
                new Title(NlsStringUIX.Translate("UserAuthentication", "Authentication"), TypographyUtility.TypographyStyle.Heading3),
                Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.AddChild(
                new LabelText(null,
                              new TextField(KOHelpers.KoUnwrap<UserAuthenticationViewModel>(x => x.ErrorMsg), TypographyUtility.TypographyStyle.Paragraph)
                              {
                                  State = new ElementState(ElementStatesEnum.critical)
                              })
                {
                    // The error row renders only while the unwrapped ErrorMsg is truthy, so a null
                    // or empty message hides it; the critical state styles the text.
                    Condition = KOHelpers.KoUnwrap<UserAuthenticationViewModel>(x => x.ErrorMsg)
                });

            mainPanel.AddChild(
                new LabelText(
                    new Label(NlsStringUIX.Translate("UserAuthentication_Username", "Username")),
                    new TextField
                    {
                        Style = TypographyUtility.TypographyStyle.Label,
                        KOBind = KOBuilder.Text<UserAuthenticationViewModel>(x => x.Username)
                    }));

            // Bound by the plain name "Password" rather than a lambda, so the name is not
            // compile-checked against UserAuthenticationViewModel; keypresses go to the root
            // onPressEnter handler.
            LabelInput passwordInput = new LabelInput(new Label(NlsStringUIX.Translate("UserAuthentication_Password", "Password")),
                KOBuilder.Input("Password").AddEvent(KOEventType.keypress, "$root.onPressEnter"));
            // The input gets the id "password" and the shared login attributes from
            // LoginObjBuilder, and renders masked as a password type.
            passwordInput.InputField.Input.Id = "password";
            passwordInput.InputField.InputType = InputType.Password;
            passwordInput.InputField.Input.Attributes.AddRange(LoginObjBuilder.LoginInputAttr);
            passwordInput.InputField.IconPosition = PositionEnum.trailing;
            // The eye icon calls onPWDClick; the VisibleOff glyph class is added while
            // IsPasswordHidden() is false, so the icon reflects whether the password is shown.
            passwordInput.InputField.Icon = new Icon(IconType.Visible)
            {
                KOBind = KOBuilder.Click("$root.onPWDClick")
                                  .AddCSS(Icon.GetFontIconName(IconType.VisibleOff), "!" + KOHelpers.Root("IsPasswordHidden") + "()")
            };
            mainPanel.AddChild(passwordInput);

            // End alignment with Fit places the warning at the bottom of the panel.
            mainPanel.AddChild(new VerticalPanel
            {
                YAlignment = LayoutAlignment.End,
                Fit = true,
                Children =
                {
                    new LabelText(null,
                                    new TextField(NlsStringUIX.Translate("UserAuthentication_UnsentMessagesWarning", "There are unsent messages. If you logout now, data might be lost."), TypographyUtility.TypographyStyle.Meta)
                                    {
                                        State = new ElementState(ElementStatesEnum.warning)
                                    })
                                    {
                                        // Or.from joins the two unwrapped flags into one
                                        // condition, so the warning appears when either
                                        // PostponeAllowed or LogoutAllowed is truthy.
                                        Condition = Or.from(new PValue(KOHelpers.KoUnwrap<UserAuthenticationViewModel>(x => x.PostponeAllowed)), new PValue(KOHelpers.KoUnwrap<UserAuthenticationViewModel>(x => x.LogoutAllowed))).Evaluate()
                                    }
                }

            });
        }
    }
}
