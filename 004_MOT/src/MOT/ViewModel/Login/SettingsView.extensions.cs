/*
 * Supplies the settings page's page-level setup and overall layout. It registers the page script,
 * sets a fixed title and turns off the footer action bar. It then builds a header with a back
 * command, a footer showing the application version, and a main body. The body stacks five
 * sections, built by methods in the other part of this partial class, in the order they should
 * appear.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using System;

namespace MOT.ViewModel.Login
{
    public partial class SettingsView
    {
        public override void SetJSFilePath()
        {
            AddJSFilePath("MOT.ViewModel.Login.SettingsView.js");
        }

        /// <summary>
        /// The title is returned as a fixed string and is not passed through translation, unlike
        /// the header text and footer label.
        /// </summary>
        public override string SetPageTitle() => "MOT.SettingsView";

        public override FooterConfig SetFooterConfig() =>
            new()
            {
                ShowActionBar = false,
            };
        protected override void BuildHeader()
        {
            // The header title is translated with "Settings" as the fallback, and the back button
            // runs the view model's BackCommand.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("Settings_Title", "Settings"), Html.Body, false, KOBuilder.Command("BackCommand"));
        }

        protected override void BuildFooter()
        {
            Html.Body.Elements.Add(new Footer(FooterConfig)
            {
                Padding = StylesBuilder.Padding(ElementLength.SpacingUnit.normal),
                Children =
                {
                    new HorizontalPanel()
                    {
                        XAlignment = LayoutAlignment.Center,
                        Children =
                        {
                            new TextField()
                            {
                                // The text binding joins the translated label, a space and the
                                // unwrapped ApplicationVersion value, so a version of 3.1 is shown
                                // as "Application Version 3.1".
                                Style = TypographyUtility.TypographyStyle.Meta,
                            }.SetKOBind(KOBuilder.Text($"'{NlsStringUIX.Translate("Settings_ApplicationVersion", "Application Version")}' + ' ' + {KOHelpers.KoUnwrap("ApplicationVersion")}"))
                        }
                    }
                 }
            });
        }

        protected override void Build(MainPanel mainPanel)
        {
            // The sections appear on screen in the order of these AddChild calls, and Fit with a
            // normal gap lets the column fill the main panel with even spacing.
            mainPanel.AddChild(new VerticalPanel()
            {
                Fit = true,
                Gap = Gap.Normal
            }.AddChild(CreateServerAddressesSection())
                .AddChild(CreateServerAddressEditSection())
                .AddChild(CreateOTPSection())
                .AddChild(CreateButtonsSection())
                .AddChild(CreatePhotoResolutionSection())
            );
        }
    }
}
