/*
 * Lays out the switch-user page: a translated heading built into the page body, then one main
 * panel holding a username input, a profile picker and a primary switch button, all bound by
 * knockout to SwitchUserViewModel. The page also registers its own script resource, returns a
 * title key and turns the footer off.
 */
using EvviRel.AppBase.Communication.Exceptions;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Notifications;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.X;
using MOT.Communication;
using MOT.Communication.Datatypes;
using MOT.Messaging;
using MOT.Storage;
using MOT.Synchronization;
using System.Linq;
using AppBase.UIXView.KOBinding;
using AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace MOT.ViewModel.Login
{
    /// <summary>
    /// Page that lets an authorised user switch to another account; the bound view model is
    /// SwitchUserViewModel, which holds the Enter handler (onPressEnter) and the command.
    /// </summary>
    public class SwitchUserView : BasePage
    {
        public const string HtmlViewConst = "/settings/SwitchUser.html";

        public SwitchUserView() { }

        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Login.SwitchUserView.js");
        }

        public override string SetPageTitle()
        {
            return "UIX.MOT.ViewModel.Login.SwitchUserView";
        }

        public override FooterConfig SetFooterConfig()
        {
            return new FooterConfig { NoFooter = true };
        }

        protected override void BuildHeader()
        {
            UIXViewUtility.BuildKonomaHeader(
                new Title(NlsStringUIX.Translate("SwitchUser_Title", "Switch User"), TypographyUtility.TypographyStyle.Heading3),
                Html.Body);
        }

        protected override void Build(MainPanel mainPanel)
        {
            // Bindings refer to view-model members by name: the lambdas to Username, Profile and
            // Profiles, and the strings "$root.onPressEnter" and "SwitchCommand", which the
            // compiler does not check, so renaming those members in SwitchUserViewModel breaks
            // this page.
            mainPanel.AddChildren(
                new LabelInput(new Label(NlsStringUIX.Translate("SwitchUser_Username", "Username")),
                    KOBuilder.Input<SwitchUserViewModel>(x => x.Username).AddEvent(KOEventType.keypress, "$root.onPressEnter")),
                new LabelSelect(
                    new Label(NlsStringUIX.Translate("SwitchUser_Profile", "Profile")),
                    new Select { KOBind = KOBuilder.Select<SwitchUserViewModel>(x => x.Profile, x => x.Profiles) })
                {
                    // The profile picker is hidden while Profiles is empty; the view model fills
                    // it during a switch attempt that has no profile yet, and with several
                    // profiles it cancels that attempt, so the user picks one here and presses the
                    // button again.
                    Condition = KOHelpers.IsNotEmptyArray<SwitchUserViewModel>(x => x.Profiles)
                },
                new Button(NlsStringUIX.Translate("SwitchUser_ExecuteButton", "Switch User"))
                {
                    Style = ButtonStyle.Primary,
                    Width = ElementLength.FitContent(),
                    KOBind = KOBuilder.Command("SwitchCommand")
                });
        }
    }
}
