/*
 * Builds the controls of a login screen, each bound through KO bindings to properties and commands
 * of the view model behind it. Each getter returns a new element whose visibility Condition comes
 * from two predicates read from the view model's ShowCorporateLogin and CorporateLoginEnabled
 * values. When ShowCorporateLogin is false, the username, password, OTP, login and fingerprint
 * controls show. When it is true, the corporate (OIDC) buttons show instead. The caller composes
 * the returned elements into the page, and subclasses may override the virtual getters for the
 * logo, title and login-type toggle.
 */
using System.Collections.Generic;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase;
using EvviRel.AppBase.UIXView.Elements;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace MOT.ViewModel.Login;

public class LoginObjBuilder
{
    /// <summary>
    /// This static list is shared by every builder instance and is appended to the username,
    /// password and OTP inputs. It switches off the browser's autocapitalization, autocomplete,
    /// autocorrect and spellcheck on those inputs.
    /// </summary>
    public static List<HtmlAttribute> LoginInputAttr = new List<HtmlAttribute>()
    {
        new(HtmlAttribute.HtmlAttributeType.autocapitalize, "off"),
        new(HtmlAttribute.HtmlAttributeType.autocomplete, "off"),
        new(HtmlAttribute.HtmlAttributeType.autocorrect, "off"),
        new(HtmlAttribute.HtmlAttributeType.spellcheck, "off"),
    };
        
    /// <summary>
    /// Negated, this gates the username and password controls. Used as is, it gates the corporate
    /// buttons, so the two groups never show together.
    /// </summary>
    protected IPredicate ShowCorporateLogin= new PValue( KOHelpers.KoUnwrap("ShowCorporateLogin"));

    protected IPredicate CorporateLoginEnabled = new PValue(KOHelpers.KoUnwrap("CorporateLoginEnabled"));

    public ElementLength MaxPanelWidth = new(20d);
        

        
    public virtual Image getAppLogo()
    {
        // The image source is bound to the view model's LogoSvg value rather than to a fixed path.
        var logoImage = new Image()
        {
            KOBind = KOBuilder.Attr("src", "LogoSvg"),
            MaxHeight = new(15d),
            Width = ElementLength.Fit()
        } ;
        return logoImage;
    }
        
    public virtual Title getAppTitle()
    {
        // The base builder supplies no title, so any caller must accept null.
        return null;
    }
        
    internal IElement getEvviRelLogo()
    {
        var logoImage = new Image()
        {
            Src = "/images/evvirel-logo_large_dark.svg",
            MaxHeight = new(2d),
            Width = ElementLength.Fit()
        };
        return logoImage;
    }

    internal IElement getCopyright()
    {
        var lblCopyright = new TextField(NlsStringUIX.Translate("Copyright", "Copyright © 2012-2024 EvviRel AG."),
            TypographyUtility.TypographyStyle.Meta);
        return lblCopyright;
    }

    public Button getLoginButton()
    {
        Button btn = new Button(NlsStringUIX.Translate("Login_ExecuteButton", "Login"))
        {
            Style = ButtonStyle.Primary
        };
        // The Condition holds the predicate's evaluated expression, so the button shows only while
        // the corporate login is hidden.
        btn.Condition = ShowCorporateLogin.Negate().Evaluate();
        btn.KOBind = KOBuilder.Command("LoginCommand");
        return btn;
    }

    public Button getOIDCButton()
    {
        Button btn = new Button(NlsStringUIX.Translate("Login_OidcLogin", "Corporate Login"));
        // This needs all three parts to hold: corporate mode is shown, corporate login is enabled,
        // and the change-password command is not visible. Together with getChangeOIDCPwdButton,
        // which requires that command to be visible, only one of the two OIDC buttons shows at a
        // time.
        btn.Condition = And.from(new List<IPredicate>()
        {
            ShowCorporateLogin,
            CorporateLoginEnabled,
            new PValue("ChangeOIDCPasswordCommand.IsVisible()").Negate()
        }).Evaluate();
        // This binds a click to the root-level DoCorporateLogin function instead of a command.
        btn.KOBind = KOBuilder.Click(KOHelpers.Root("DoCorporateLogin"));
        btn.Style = ButtonStyle.Primary;
        return btn;
    }
      
    public Button getChangeOIDCPwdButton()
    {
        Button btn = new Button(NlsStringUIX.Translate("Login_OidcChangePwd", "Change Password"))
        {
            Style = ButtonStyle.Secondary
        };
        btn.Condition = And.from(new List<IPredicate>()
        {
            ShowCorporateLogin,
            new PValue("ChangeOIDCPasswordCommand.IsVisible()")
        }).Evaluate();
        btn.KOBind = KOBuilder.Command(KOHelpers.KoUnwrap("ChangeOIDCPasswordCommand"));
        return btn;
    }
        
    public Button getFingerprintButton()
    {
        Button btn = new Button(NlsStringUIX.Translate("BiometricLogin_ExecuteButton", "Fingerprint"));
        // The button shows only in password mode while BiometricLoginActive is true. The binding
        // adds a visible binding on the same value.
        btn.Condition = And.from(ShowCorporateLogin.Negate(),new PValue(KOHelpers.KoUnwrap("BiometricLoginActive"))).Evaluate();;
        btn.KOBind = KOBuilder.Command("BiometricLoginCommand").AddVisible("BiometricLoginActive");
        btn.Style = ButtonStyle.Primary;
        return btn;
    }

    public virtual Button getToggleCorporateLoginButton()
    {
        Button btn = new Button(NlsStringUIX.Translate("Login_SwitchLoginType", "Switch Login Type"));
        // The toggle depends only on CorporateLoginEnabled, so it shows in both login modes.
        btn.Condition = CorporateLoginEnabled.Evaluate();
        btn.KOBind = KOBuilder.Click(KOHelpers.Root("ToggleCorporateLogin"));
        btn.Style = ButtonStyle.Secondary;
        btn.Icon = new Icon(IconType.Login);
        return btn;
    }
        
    public Button getSettingsButton()
    {
        Button btn = new Button(NlsStringUIX.Translate("Login_SettingsButton", "Settings"));
        btn.KOBind = KOBuilder.Command("SettingsCommand");
        btn.Style = ButtonStyle.Secondary;
        btn.Icon = new Icon(IconType.Settings);
        return btn;
    }
        
    public IBindableElement getProfilesSelect()
    {
        Select sel = new Select();
        // The select shows only when Profiles is a valid value with more than one entry. With zero
        // or one profile there is nothing to choose.
        sel.Condition = new PValue(KOHelpers.IsValidValue("Profiles")).And(new PValue(KOHelpers.KoUnwrap("Profiles")+".length>1")).Evaluate();;
        // The selected value binds to Profile and the options bind to Profiles, with each string
        // used as both option text and value.
        sel.KOBind = KOBuilder.Select<LoginViewModel, string>(x => x.Profile, x => x.Profiles, x => x, x => x);
        return sel;
    }

    public IBindableElement getOTPInput()
    {
        // Pressing a key in the field calls $root.onPressEnter, which is also wired to the
        // username and password inputs.
        var bindSecondFactor = KOBuilder.Input("SecondFactor").AddEvent(KOEventType.keypress, "$root.onPressEnter");
        var packUsername = new LabelInput(new Label(NlsStringUIX.Translate("Login_OTP", "OTP")) , bindSecondFactor);
        packUsername.InputField.Input.Attributes.AddRange(LoginInputAttr);
        // The OTP field needs both password mode and SecondFactorEnabled.
        packUsername.Condition = And.from(ShowCorporateLogin.Negate(),new PValue(KOHelpers.KoUnwrap("SecondFactorEnabled"))).Evaluate();
        return packUsername;
    }
        
    public IBindableElement getPasswordInput()
    {
        var bindPassword = KOBuilder.Input("Password").AddEvent(KOEventType.keypress, "$root.onPressEnter");
        var packPassword = new LabelInput(new Label(NlsStringUIX.Translate("Login_Password", "Password")) , bindPassword);
        packPassword.Condition = ShowCorporateLogin.Negate().Evaluate();
        packPassword.InputField.Input.Id = "password";
        packPassword.InputField.Input.SetInputType(InputType.Password);
        packPassword.InputField.Input.Attributes.AddRange(LoginInputAttr);
        packPassword.IconPosition = PositionEnum.trailing;
        // The icon starts as VisibleOff. The CSS binding adds the Visible icon class while
        // IsPasswordHidden() is false, and a click calls onPWDClick.
        packPassword.Icon = new Icon(IconType.VisibleOff)
        {
            KOBind = KOBuilder.Click("$root.onPWDClick").AddCSS(Icon.GetFontIconName(IconType.Visible),
                "!" + KOHelpers.Root("IsPasswordHidden") + "()") 
        };
        return packPassword;
    }

    public IBindableElement getUsernameInput()
    {
        var bindUsername = KOBuilder.Input("Username").AddEvent(KOEventType.keypress, "$root.onPressEnter");
        var packUsername = new LabelInput(new Label(NlsStringUIX.Translate("Login_Username", "Username")) ,
            bindUsername);
        packUsername.InputField.Input.Attributes.AddRange(LoginInputAttr);
        packUsername.Condition = ShowCorporateLogin.Negate().Evaluate();
        return packUsername;
    }
}
