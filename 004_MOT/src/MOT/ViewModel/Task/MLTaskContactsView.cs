/*
 * Builds a page that lists a task's contacts. The main panel is bound to the "MTask" object, and a
 * vertical panel repeats once for each entry in the task's Contacts. Each contact gets a
 * collapsible section labelled with its contact type string. The section holds five rows, each
 * made by a protected virtual builder: an icon next to a vertical stack of bound fields for name,
 * address, phones, email, and language and media type. The builders' bindings are typed on
 * MTaskContact because they run inside the per-contact foreach context.
 */
#region using

using System.Collections.Generic;
using MOT.Communication.Datatypes.Task;
using AppBase.UIXView.KOBinding;
using AppBase.UIXView.KOBinding.JS;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using static EvviRel.AppBase.UIXView.KOBinding.KOHelpers;

#endregion

namespace MOT.ViewModel.Task
{
    public class MLTaskContactsView : BasePage
    {
        #region public

        public const string HtmlViewConst = "/task/TaskContacts.html";

        public MLTaskContactsView()
        {
        }

        public override string SetPageTitle()
        {
            return "UIX.mLogistics.MLTaskContactsView";
        }

        public override void SetJSFilePath()
        {
            // Registers the page script by its resource name instead of a relative path.
            AddJSFilePath("MOT.ViewModel.Task.MLTaskContactsView.js");
        }

        public override FooterConfig SetFooterConfig()
        {
            // NoFooter set to true makes the page render without a footer.
            return new FooterConfig()
            {
                NoFooter = true  
            };
        }

        #endregion public

        #region protected

        protected override void BuildHeader()
        {
            // The header title is translated from the "TaskContactsView_Title" key, with
            // "Contacts" passed alongside as the default text.
            UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("TaskContactsView_Title", "Contacts"), Html.Body);
        }

        /// <summary>
        /// Shows the job title only when IsValidValue accepts it. The name line joins first and
        /// last name with a space, and the first-name part falls back to "--" when empty.
        /// </summary>
        protected virtual IPanel UserInfoPanelBuilder()
        {
            HorizontalPanel userInfoContainer = new HorizontalPanel(
                new Icon(IconType.User),
                new VerticalPanel(
                    new TextField(KoUnwrap<MTaskContact>(x => x.JobTitle))
                    { 
                        Condition = KOHelpers.IsValidValue<MTaskContact>(x => x.JobTitle)
                    },
                    new TextField(TryJoin(" ",
                        FillIfEmptyTxt<MTaskContact>(x => x.ContactInformation.FirstName, "--"),
                        KoUnwrap<MTaskContact>(x => x.ContactInformation.LastName)))
                )
            );
            return userInfoContainer;
        }

        /// <summary>
        /// The first line joins street and house number, and the second joins zipcode and city.
        /// Street and city fall back to "--" when empty, so each line keeps some visible text.
        /// </summary>
        protected virtual IPanel LocationInfoPanelBuilder()
        {
            HorizontalPanel locationInfoContainer = new HorizontalPanel(
                new Icon(IconType.Package),
                new VerticalPanel(
                    new TextField(TryJoin(" ",
                        FillIfEmptyTxt<MTaskContact>(x => x.ContactInformation.Street, "--"),
                        KoUnwrap<MTaskContact>(x => x.ContactInformation.HouseNr)
                    )),
                    new TextField(TryJoin(" ",
                        KoUnwrap<MTaskContact>(x => x.ContactInformation.Zipcode),
                        FillIfEmptyTxt<MTaskContact>(x => x.ContactInformation.City, "--")
                    ))
                )
            );

            return locationInfoContainer;
        }

        /// <summary>
        /// The first link is a fallback. Its condition ANDs the negation of Phone, Phone2, Phone3
        /// and Phone4, so it appears only when none of the four has a value, and then shows "--".
        /// The next four links each show one number, and only when IsValidValue accepts that
        /// number.
        /// </summary>
        protected virtual IPanel PhoneInfoPanelBuilder()
        {
            HorizontalPanel phoneInfoContainer = new HorizontalPanel(
                new Icon(IconType.Phone),
                new VerticalPanel(
                    new Hyperlink(Hyperlink.HyperlinkType.tel, FillIfEmptyTxt<MTaskContact>(x => x.ContactInformation.Phone, "--"))
                    {
                        Condition = And.from(new List<IPredicate>
                            {
                                new PValue(KOHelpers.KoUnwrap<MTaskContact>(x => x.ContactInformation.Phone)).Negate(),
                                new PValue(KOHelpers.KoUnwrap<MTaskContact>(x => x.ContactInformation.Phone2)).Negate(),
                                new PValue(KOHelpers.KoUnwrap<MTaskContact>(x => x.ContactInformation.Phone3)).Negate(),
                                new PValue(KOHelpers.KoUnwrap<MTaskContact>(x => x.ContactInformation.Phone4)).Negate()
                            })
                            .Evaluate()
                    },
                    new Hyperlink(Hyperlink.HyperlinkType.tel, KOHelpers.KoUnwrap<MTaskContact>(x => x.ContactInformation.Phone))
                    {
                        Condition = KOHelpers.IsValidValue<MTaskContact>(x => x.ContactInformation.Phone)
                    },
                    new Hyperlink(Hyperlink.HyperlinkType.tel, KOHelpers.KoUnwrap<MTaskContact>(x => x.ContactInformation.Phone2))
                    {
                        Condition = KOHelpers.IsValidValue<MTaskContact>(x => x.ContactInformation.Phone2)
                    },
                    new Hyperlink(Hyperlink.HyperlinkType.tel, KOHelpers.KoUnwrap<MTaskContact>(x => x.ContactInformation.Phone3))
                    {
                        Condition = KOHelpers.IsValidValue<MTaskContact>(x => x.ContactInformation.Phone3)
                    },
                    new Hyperlink(Hyperlink.HyperlinkType.tel, KOHelpers.KoUnwrap<MTaskContact>(x => x.ContactInformation.Phone4))
                    {
                        Condition = KOHelpers.IsValidValue<MTaskContact>(x => x.ContactInformation.Phone4)
                    }
                )
            );
            return phoneInfoContainer;
        }

        protected virtual IPanel EmailInfoPanelBuilder()
        {
            // Unlike the other rows, the email link has no Condition, so this row is rendered for
            // every contact.
            HorizontalPanel emailInfoContainer = new HorizontalPanel(
                new Icon(IconType.Mail),
                new VerticalPanel(
                    new Hyperlink(Hyperlink.HyperlinkType.mailto, KOHelpers.KoUnwrap<MTaskContact>(x => x.ContactInformation.Email))
                )
            );
            return emailInfoContainer;
        }

        protected virtual IPanel SettingsInfoPanelBuilder()
        {
            // Language and media type each get their own line, shown only when IsValidValue
            // accepts the value. The row's icon is still rendered when both are hidden.
            HorizontalPanel settingsInfoContainer = new HorizontalPanel(
                new Icon(IconType.Play),
                new VerticalPanel(
                    new TextField(KoUnwrap<MTaskContact>(x => x.ContactInformation.Language))
                    {
                        Condition = KOHelpers.IsValidValue<MTaskContact>(x => x.ContactInformation.Language)
                    },
                    new TextField(KoUnwrap<MTaskContact>(x => x.ContactInformation.MediaType))
                    {
                        Condition = KOHelpers.IsValidValue<MTaskContact>(x => x.ContactInformation.MediaType)
                    }
                 )
            );
            return settingsInfoContainer;
        }

        protected override void Build(MainPanel mainPanel)
        {
            // Sets normal spacing between the main panel's children.
            mainPanel.Gap = Gap.Normal;
            // Binding the main panel to "MTask" makes the Foreach below resolve Contacts on the
            // task.
            mainPanel.KOBind = KOBuilder.With("MTask");

            // Foreach over Contacts repeats this panel's children once per contact. Inside it,
            // each KoUnwrap<MTaskContact> expression refers to the current contact.
            IPanel contactsGroup = new VerticalPanel()
            {
                KOBind = KOBuilder.Foreach<MTask>(x => x.Contacts),
                Gap = Gap.Normal,
                Children =
                {
                   new CollapsablePanel(new Label(KoUnwrap<MTaskContact>(x => x.ContactTypeString), TypographyUtility.TypographyStyle.Smallest),
                    defaultCollapsed: false,
                    doNotCollapse: false)
                   {
                         // The builders are called once here, and their output becomes the
                         // template repeated for every contact. ListStyle.None stacks the rows in
                         // fixed order: user, location, phone, email, settings. An override of any
                         // builder changes that row for all contacts.
                         Children =
                        {
                            new EvviRel.AppBase.UIXView.Panels.List(ListStyle.None)
                            .AddChild(UserInfoPanelBuilder())
                            .AddChild(LocationInfoPanelBuilder())
                            .AddChild(PhoneInfoPanelBuilder())
                            .AddChild(EmailInfoPanelBuilder())
                            .AddChild(SettingsInfoPanelBuilder())
                        }
                    }
                }
            };

            // The contacts group is the main panel's only child added here, so everything below
            // the header comes from this foreach.
            mainPanel.AddChild(contactsGroup);
        }

        #endregion protected
    }
}
