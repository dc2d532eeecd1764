/*
 * Drives a style test screen rendered in a web view. It exposes fixed sample strings, commands, a
 * value list and radio and checkbox properties for the page to bind to, along with handlers that
 * open the platform's message, confirm and yes/no/cancel dialogs. Each menu handler shows a dialog
 * and returns a canceled result. Opening the screen creates a fresh view model, wraps it in a
 * WebViewHandler and navigates to an HTML page: either the editable page or the read-only variant,
 * whose view marks its main panel read-only before building.
 */
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using EvviRel.AppBase.X;
using MOT.Communication.Datatypes.Lov;
using Newtonsoft.Json;

namespace MOT.ViewModel.Test
{
    public class UIXStyleTestViewModel : XViewModel
    {
        protected MMenuCommand MC1;
        protected MMenuCommand MC2;
        protected MMenuCommand MC3;
        protected MMenuCommand MC4;
        protected MMenuCommand MC5;
        protected MMenuCommand MC6;
        public string FafaPhone { get { return "5550100100"; } }
        public string FafaURL { get { return "www.sample-site.example"; } }
        public string FafaPhoneStr { get { return "Fafa Phone"; } }
        public RelayCommand RC1 { get; private set; }
        public RelayCommand RC2 { get; private set; }
        public RelayCommand RC3 { get; private set; }
        public List<MLOVEntry> LOV1 { get; set; }
        public MLOVEntry SelectedLOV1 { get; set; }
        public string SelectedRadioInput { get; set; }
        public bool Cbx1 { get; private set; }
        public bool Cbx2 { get; private set; }
        public bool Cbx3 { get; private set; }
        public bool Cbx4 { get; private set; }

        public RelayCommand PrimaryCmd { get; }
        public RelayCommand SecondaryCmd { get; }
        public RelayCommand GhostCmd { get; }

        public string Text { get; private set; }

        public string FafaFilter { get; internal set; }

        public RelayCommand OpenUIXStyleScreenCommand { get; private set; }
        public RelayCommand OpenUIXStyleScreenCommandReadOnly { get; private set; }

        /// <summary>
        /// Opens the yes/no/cancel dialog, then reports the menu event as canceled.
        /// </summary>
        private EventResult OnMC1(MEvent ev)
        {
            OpenYesNoCancelDialog(null);
            return EventResult.Canceled();
        }

        private EventResult OnMC2(MEvent ev)
        {
            MLApplication.MLInstance.ShowMessage("ShowMessage", "Show Message");
            return EventResult.Canceled();
        }

        private EventResult OnMC3(MEvent ev)
        {
            // No handler is passed for either the OK or the cancel button.
            MLApplication.MLInstance.ShowConfirmMessage("ShowConfirmMessage", "Show Confirm Message", null, null);
            return EventResult.Canceled();
        }

        public void OpenRC1(object userData)
        {

        }

        public void OpenDialogFromFab(object o)
        {
            MLApplication.MLInstance.ShowMessage("Fafa Test Title", "Fafa Test Message");
        }

        public void OpenYesNoCancelDialog(object o)
        {
            // No handler is passed for any of the three buttons.
            MLApplication.MLInstance.ShowYesNoCancelMessage("Fafa Test Title", "Fafa Test Message", null, null, null);
        }

        /// <summary>
        /// Adds the six menu commands to the screen in order, MC1 to MC6.
        /// </summary>
        public override void AssignMenuCommands(XScreen screen)
        {
            screen.AddMenuElement(MC1);
            screen.AddMenuElement(MC2);
            screen.AddMenuElement(MC3);
            screen.AddMenuElement(MC4);
            screen.AddMenuElement(MC5);
            screen.AddMenuElement(MC6);
        }

        /// <summary>
        /// Navigates to a new instance rather than this one, so the opened screen starts with its
        /// own default state and its own handler.
        /// </summary>
        public void OpenUIXStyleScreen(object userData)
        {
            var item = new UIXStyleTestViewModel();
            WebViewHandler wvh = new WebViewHandler(item);
            XScreen s = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen("/test/UIXStyleTest.html", item, wvh);
            XApplication.Instance.NavigateTo(s, NavigationType.Back);
        }

        public void OpenUIXStyleScreenReadOnly(object userData)
        {
            var item = new UIXStyleTestViewModel();
            WebViewHandler wvh = new WebViewHandler(item);
            // Uses the read-only view's page constant instead of a literal path.
            XScreen s = MLApplication.MLInstance.XViewFatory.CreateWebViewScreen(UIXStyleTestViewReadOnly.HtmlViewConst, item, wvh);
            XApplication.Instance.NavigateTo(s, NavigationType.Back);
        }
    }

    internal class UIXStyleTestViewReadOnly : UIXStyleTestView
    {
        /// <summary>
        /// The new modifier hides the base class's constant of the same name, so references through
        /// this type get the read-only page.
        /// </summary>
        public new const string HtmlViewConst = "/test/UIXStyleTestReadOnly.html";
        protected override void Build(EvviRel.AppBase.UIXView.Panels.FlexPanel.MainPanel mainPanel)
        {
            // The flag is set before base.Build so the panel is already read-only when the base
            // view builds its content.
            mainPanel.PanelReadOnly = true;
            base.Build(mainPanel);
        }
    }
}
