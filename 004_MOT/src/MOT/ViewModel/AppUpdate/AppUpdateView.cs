/*
 * Defines the application-update page. It sets the page title key and the script path and builds a
 * header with a translated title and a back command. The body holds a small-gap vertical panel
 * with two label and field pairs. The fields are bound by property name to
 * AppUpdateViewModel.CurrentVersion and NewVersion.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using System;
using TypographyStyle = EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility.TypographyStyle;

namespace MOT.ViewModel.AppUpdate
{
    public class AppUpdateView : BasePage
    {
        /// <summary>
        /// Returns a fixed key-like string, not a translated text.
        /// </summary>
        public override String SetPageTitle()
        {
            return "UIX.AppUpdate";
        }

        public override void SetJSFilePath()
        {
            // Registers the page script by its dotted resource-style name.
            AddJSFilePath("MOT.ViewModel.AppUpdate.AppUpdate.js");
        }

        protected override void BuildHeader()
        {
            // The header title is translated; the header has no expander icon.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("AppUpdate_Title", "Application update"), Html.Body, false, UIXViewUtility.backCommand);
        }


        /// <summary>
        /// The bindings use nameof, so renaming either view model property without updating these
        /// bindings fails to compile.
        /// </summary>
        protected override void Build(MainPanel mainPanel)
        {
            mainPanel.AddChild(
                new VerticalPanel
                {
                    Gap = Gap.Small,
                    Children =
                    {
                        new LabelText(
                            new Label(NlsStringUIX.Translate("Appupdate_CurrentVersion", "Current version"), TypographyStyle.Paragraph),
                            new TextField
                            {
                                KOBind = KOBuilder.Text(nameof(AppUpdateViewModel.CurrentVersion))
                            }),
                        new LabelText(
                            new Label(NlsStringUIX.Translate("Appupdate_NewVersion", "New version"), TypographyStyle.Paragraph),
                            new TextField
                            {
                                KOBind = KOBuilder.Text(nameof(AppUpdateViewModel.NewVersion))
                            })
                    }
                });
        }
    }
}
