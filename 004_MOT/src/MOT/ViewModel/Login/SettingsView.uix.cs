/*
 * Builds the element tree for each settings section, using binding expressions that name
 * view-model members. The server address area switches between one picker button and an inline
 * list, depending on how many addresses there are. The address field is either an input or
 * read-only text, depending on ServerAddressEditable. The OTP input appears only when TOTPEnabled
 * is true. A column of action buttons includes a hidden credentials section for sending logs, and
 * a dropdown picks the photo resolution. Each method builds new elements, and they act only
 * through the bindings they carry.
 */
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using System.Collections.Generic;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;

namespace MOT.ViewModel.Login
{
    public partial class SettingsView : BasePage
    {
        public const string HtmlViewConst = "/settings/SettingsView.html";
        protected IPanel CreateServerAddressesSection()
        {
            var table = new VerticalPanel();
            // The two conditions are exact opposites, so only one branch renders. If
            // MaxElemAsList() inserts 5 into the expressions, six addresses show a single button
            // that calls OnChangeLocation, while five or fewer are listed directly.
            table.AddChildren(
                new ConditionalElement($"ServerAddresses().length > {Splash.JSFunctions.MaxElemAsList()}")
                {
                    new Button(NlsStringUIX.Translate("Settings_ChangeServer", "Select a server address"), TypographyUtility.TypographyStyle.Meta)
                    {
                        Id = "ChgSvrAddrBtn",
                        KOBind = KOBuilder.Click("OnChangeLocation")
                    }
                }
,
                new ConditionalElement($"ServerAddresses().length <= {Splash.JSFunctions.MaxElemAsList()}")
                {
                    new EvviRel.AppBase.UIXView.Panels.List(ListStyle.None, false)
                    {
                        // The foreach repeats the ListItem once per address. Inside it the binding
                        // context is the address entry itself, which is why the click handler is
                        // reached through $parent.
                        Hoverable = true,
                        KOBind = KOBuilder.Foreach("ServerAddresses"),
                        Children =
                        {
                            new ListItem()
                            {
                                Padding = new ElementPadding(5, 3),
                                KOBind = KOBuilder.MarkingClick("$parent.SelectAddress"),
                                Children =
                                {
                                    new TextField()
                                    {
                                        // Each row shows Name and Address joined by " - ", so an
                                        // entry named Main with address srv01 reads "Main -
                                        // srv01". Ellipses cuts off text that is too wide for the
                                        // row.
                                        Ellipses = true
                                    }.SetKOBind(KOBuilder.Text($"{KOHelpers.KoUnwrap("Name")} + ' - ' + {KOHelpers.KoUnwrap("Address")}"))
                                }
                            }
                        }
                    }
                }
            );
            return table;
        }

        protected virtual IPanel CreateServerAddressEditSection()
        {
            var panel = new Panel();
            // Both children depend on ServerAddressEditable, and the second is negated. When
            // editable, the page shows a floating-label input bound to ServerAddress. Otherwise it
            // shows a title whose click runs OnAddressClick, above a label that only displays
            // ServerAddress.
            panel.AddChild(
                 new ConditionalElement("ServerAddressEditable")
                 {

                     new LabelInput(new Label(NlsStringUIX.Translate("Settings_ServerAddress", "Address"), TypographyUtility.TypographyStyle.Meta), KOBuilder.Input("ServerAddress"))
                     {
                         Id = "addressInput",
                         FloatingLabel = true
                     }
                 });
            panel.AddChild(
                    new ConditionalElement("ServerAddressEditable") { Negate = true }
                    .AddChild(
                    new Title(NlsStringUIX.Translate("Settings_ServerAddress", "Address"), TypographyUtility.TypographyStyle.ParagraphBold)
                    {
                        LabelKOBind = KOBuilder.Click("OnAddressClick")
                    })
                    .AddChild(
                       new Label()
                       {
                           LabelKOBind = KOBuilder.Text("ServerAddress")
                       }
                     )
                );
            return panel;
        }

        protected virtual BaseElement CreateOTPSection()
        {
            // The whole OTP panel, title included, sits inside the TOTPEnabled condition, so
            // nothing from this section renders when it is false.
            var td = new ConditionalElement("TOTPEnabled");
            var panel = new Panel();
            panel.AddChild(new Title(NlsStringUIX.Translate("Settings_TOTPURI", "Time based OTP"), TypographyUtility.TypographyStyle.ParagraphBold));
            panel.AddChild(new InputField()
            {
                Id = "totpuri",
                KOBind = KOBuilder.Input("TOTPUri")
            });
            td.AddChild(panel);
            return td;
        }

        protected virtual IPanel CreateButtonsSection()
        {
            // The Clear Cache button always comes first, followed by the certificate, attachment,
            // log and scanner items in the order they are added.
            VerticalPanel verticalPanel = new VerticalPanel()
            {
                Children =
                {
                    _clearCacheBtnBuilder()
                }
            };

            verticalPanel.Children.Add(
               new Button(NlsStringUIX.Translate("Settings_ClearCertificatesButton", "Clear Certificates"), TypographyUtility.TypographyStyle.Meta)
               {
                   Condition = And.@from(KOHelpers.IsValidValue("ShowClearCertificate"), KOHelpers.KoUnwrap("ShowClearCertificate")).Evaluate().ToString(),
                   Style = EvviRel.AppBase.UIXView.Elements.Base.ButtonStyle.Primary,
                   KOBind = KOBuilder.Command("ClearClientCertificatesCommand")
               });
            verticalPanel.Children.Add(
                        new Button(NlsStringUIX.Translate("Settings_ClearAttachmentsButton", "Clear Attachments"), TypographyUtility.TypographyStyle.Meta)
                        {
                            Style = EvviRel.AppBase.UIXView.Elements.Base.ButtonStyle.Primary,
                            KOBind = KOBuilder.Command("ClearAttachmentsCommand")
                        }
                );
            // Unlike the other action buttons, this one is bound with a click handler
            // (onButtonClick) rather than a command.
            verticalPanel.Children.Add(
                        new Button(NlsStringUIX.Translate("Settings_LogsLabel", "Send Log files"), TypographyUtility.TypographyStyle.Meta)
                        {
                            Style = EvviRel.AppBase.UIXView.Elements.Base.ButtonStyle.Primary,
                            KOBind = KOBuilder.Click("onButtonClick")
                        }
            );

            var sendLogPanel = new Panel();
            // This button has no binding and is only used to display the prompt text above the
            // credential fields.
            sendLogPanel.AddChild(new Button(NlsStringUIX.Translate("SendLogUsernameAndPasswordTitle", "Credentials are needed for this operation"), TypographyUtility.TypographyStyle.Meta));
            sendLogPanel.AddChild(
                new BaseInputField()
                {
                    Id = "username",
                    PlaceHolder = NlsStringUIX.Translate("Login_Username", "Username"),
                    KOBind = KOBuilder.Input("Username").AddEvent(KOEventType.keypress, "$root.onPressEnter")
                });
            sendLogPanel.AddChild(
                new BaseInputField(InputType.Password)
                {
                    Id = "password",
                    PlaceHolder = NlsStringUIX.Translate("Login_Password", "Password"),
                    KOBind = KOBuilder.Input("Password").AddEvent(KOEventType.keypress, "$root.onPressEnter")
                });
            sendLogPanel.AddChild(
                new EvviRel.AppBase.UIXView.Elements.Base.Button
                {
                    KOBind = KOBuilder.Command("SendLogToServerCommand"),
                    Label = new Label(NlsStringUIX.Translate("Settings_SendLogButton", "Send"), TypographyUtility.TypographyStyle.Meta)
                });

            // The section starts with Visible set to false and has no binding that changes this.
            // Its Id, sendLogSection, is the only handle this code gives for showing it.
            verticalPanel.AddChild(
                new ListItem
                {
                    Id = "sendLogSection",
                    Visible = false,
                    Children =
                    {
                        sendLogPanel
                    }
                }
            );

            // Scanner Config
            verticalPanel.AddChild(
                    new Button(NlsStringUIX.Translate("MainMenu_BarcodeScannerConfig", "Barcode Scanner Config"), TypographyUtility.TypographyStyle.Meta)
                    {
                        Style = EvviRel.AppBase.UIXView.Elements.Base.ButtonStyle.Primary,
                        KOBind = KOBuilder.Command("BarcodeScannerConfigCommand")
                    }
            );

            var sectionPanel = new Panel();
            sectionPanel.AddChild(verticalPanel);
            return sectionPanel;
        }

        protected IPanel CreatePhotoResolutionSection()
        {
            // The select binds the chosen value to PhotoResolution and takes its options from
            // PhotoResolutions, using each option's Code and Text members.
            var photoSelect = new Select()
            {
                KOBind = KOBuilder.Select("PhotoResolution", "PhotoResolutions", "Code", "Text")
            };

            var panel = new Panel();
            panel.AddChild(photoSelect);
            return panel;
        }

        protected Button _clearCacheBtnBuilder()
        {
            // The button gets a fixed Id, ClearCacheBtn, and a trash icon, and it runs
            // ClearCacheCommand.
            return new Button(NlsStringUIX.Translate("Settings_ClearCacheButton", "Clear Cache"), TypographyUtility.TypographyStyle.Meta)
            {
                Id = "ClearCacheBtn",
                Style = EvviRel.AppBase.UIXView.Elements.Base.ButtonStyle.Primary,
                Icon = new Icon(IconType.Trash),
                KOBind = KOBuilder.Command("ClearCacheCommand")
            };
        }

    }
}
