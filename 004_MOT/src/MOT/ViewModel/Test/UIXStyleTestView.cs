/*
 * Builds a demonstration page of UI controls by overriding the base page hooks for script path,
 * title, header, fixed header and main content. The main content hook calls one private builder
 * per control family. Each builder creates a collapsible or card panel, fills it with variants of
 * one control and appends it to the main panel, so the call order in Build is the order on screen.
 * Controls are wired to UIXStyleTestViewModel through binding expressions: some come from lambdas
 * or nameof, others from plain strings. Most visible texts go through NlsStringUIX.Translate with
 * a key, and several keys are shared between sections.
 */
using AppBase.UIXView.DependecyProperty;
using AppBase.UIXView.Elements.Base;
using AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.KOBinding.KOItems;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using EvviRel.AppBase.UIXView.Renderers.standard;
using MOT.Communication.Datatypes.Lov;
using Newtonsoft.Json;
using static EvviRel.AppBase.UIXView.Renderers.standard.TypographyUtility;

namespace MOT.ViewModel.Test;

/// <summary>
/// Page type derived from BasePage; it keeps no instance state of its own, and every builder works
/// only on the MainPanel passed to it, so builders affect each other only through their position on
/// the page.
/// </summary>
public class UIXStyleTestView : EvviRel.AppBase.UIXView.BasePage
{
    /// <summary>
    /// Public constant holding the site-relative path of the test page's .html file.
    /// </summary>
    public const string HtmlViewConst = "/test/UIXStyleTest.html";
    
    /// <summary>
    /// No setup happens here; all content is created later, when the base page invokes the
    /// overridden build hooks.
    /// </summary>
    public UIXStyleTestView()
    {
    }

    public override void SetJSFilePath()
    {
        // The resource name is this class's full namespace and type name followed by .js; it is a
        // literal string, so renaming the class or namespace does not change it.
        this.AddJSFilePath("MOT.ViewModel.Test.UIXStyleTestView.js");
    }

    public override string SetPageTitle()
    {
        // Returns a fixed string that is not passed through Translate, unlike the header title
        // below.
        return "UIXStyleTestView";
    }

    protected override void BuildHeader()
    {
        // The header text is translated under the UIXStyleTest.Title key and handed, together with
        // the page body, to the shared header helper.
        UIXViewUtility.BuildKonomaHeader(NlsStringUIX.Translate("UIXStyleTest.Title", "UIX Style Test"), base.Html.Body);
    }
    
    protected override void BuildMainPanelFixedHeader(ref VerticalPanel fixedHeader)
    {
        // Both fixed-header inputs refer to FafaFilter: the barcode input by a plain string and
        // the labelled input by a two-way lambda binding, so renaming the view model property is
        // caught by the compiler only for the second.
        var barcodeLabelInput = UIXBuilder.BarcodeLabelInput("FafaFilter", "ScanSuffix", "Search");
        fixedHeader.AddChild(barcodeLabelInput);
        
        // FloatingLabel is set in an object initializer after construction, the same pattern the
        // label-input builders below use.
        fixedHeader.AddChild(new LabelInput(new Label(NlsStringUIX.Translate("UIXStyleTest.Search", "Search"), TypographyStyle.Label), KOBuilder.Input<UIXStyleTestViewModel>(x => x.FafaFilter, KOBindmodeType.twoway)) { FloatingLabel = true });
    }   
    
    protected override void Build(MainPanel mainPanel)
    {
        // Gap is set before any child is added; the builders below only append.
        mainPanel.Gap = Gap.Normal;

        // Each call appends one section, so reordering these lines reorders the page; builders
        // that take a collapsed flag are called without it and use their default of true.
        _toggleCollapsablePanelsBuilder(mainPanel);
        _toggleNotCollapsablePanelsBuilder(mainPanel);
        _toggleCardPanelsBuilder(mainPanel);
        _toggleNotCollapsableCardPanelsBuilder(mainPanel);
        _readOnlyBuilder(mainPanel);
        _toggleHyperlinkBuilder(mainPanel);
        _labelInputBuilder(mainPanel);
        _inputFieldBuilder(mainPanel);
        _selectBuilder(mainPanel);
        _textLabelBuilder(mainPanel);
        _checkboxBuilder(mainPanel);
        _radioinputBuilder(mainPanel);
        _buttonBuilder(mainPanel);
        _elementStateBuilder(mainPanel);
        _fabBuilder(mainPanel);
        _badgeBuilder(mainPanel);
        _listBuilder(mainPanel);
        _tooltipBuilder(mainPanel);
    }

    private static void _readOnlyBuilder(MainPanel mainPanel, bool collapsed = true)
    {        
        var readOnlyCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("NavigationPlusReadOnly", "Navigation + Read Only"), TypographyStyle.Label),collapsed );

        // Two navigation list items, each bound with MarkingCommand to a different view model
        // command, one for the normal screen and one for the read-only variant; the commands are
        // named by lambdas, so a rename is checked at compile time.
        var list = new List(ListStyle.Navigation);
        list.Children.Add(new ListItem(new Label(NlsStringUIX.Translate("UIXStyleTest", "UIX Style Test"), TypographyStyle.Label)){KOBind = KOBuilder.MarkingCommand<UIXStyleTestViewModel>(x => x.OpenUIXStyleScreenCommand)});
        list.Children.Add(new ListItem(new Label(NlsStringUIX.Translate("UIXStyleTestReadOnly", "UIX Style Test READ ONLY"), TypographyStyle.Label)){KOBind = KOBuilder.MarkingCommand<UIXStyleTestViewModel>(x => x.OpenUIXStyleScreenCommandReadOnly)});
        readOnlyCollapsablePanel.AddChild(list);
        
        mainPanel.AddChild(readOnlyCollapsablePanel);
    }

    private void _tooltipBuilder(MainPanel mainPanel, bool collapsed = true)
    {
        var tooltipCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("Tooltip", "Tooltip"), TypographyStyle.Label),collapsed );
        // The tooltip is attached to the icon, not to the label; the label only places that icon
        // after its text through the trailing position, inside a vertical and a horizontal panel.
        tooltipCollapsablePanel.AddChild(new VerticalPanel()
        {
            Children =
            {
                new HorizontalPanel()
                {
                    Children =
                    {
                        new Label(NlsStringUIX.Translate("Label", "Label"), TypographyStyle.Label)
                        {
                            IconPosition = PositionEnum.trailing,
                            Icon = new Icon(IconType.Refresh)
                            {
                                Tooltip = new Tooltip(NlsStringUIX.Translate("fafa32", "super fafa 32"))
                            }
                        }
                    }
                }
            }
        });
        mainPanel.AddChild(tooltipCollapsablePanel);
    }

    private void _listBuilder(MainPanel mainPanel, bool collapsed = true)
    {
        var listCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("List", "List"), TypographyStyle.Label),collapsed );

        // The ordered list mixes three item forms: an item whose content goes into Children, an
        // item built from a plain label, and an item built from a label-text pair.
        listCollapsablePanel.AddChild(new List(ListStyle.Order)
        {
            Children =
            {
                new ListItem()
                {
                    // This item binds its input two-way to Text by string name, while the other
                    // two items pass their content to the ListItem constructor.
                    Children =
                    {
                        new LabelInput(new Label(NlsStringUIX.Translate("fafa", "fafa"), TypographyStyle.Label), KOBuilder.Input("Text", KOBindmodeType.twoway))
                    }
                },
                new ListItem(new Label(NlsStringUIX.Translate("fafa", "fafa"), TypographyStyle.Label)),
                new ListItem(new LabelText(new Label(NlsStringUIX.Translate("fafa32", "super fafa 32"), TypographyStyle.Label), new TextField(NlsStringUIX.Translate("fafa", "fafa"), TypographyStyle.SubTitle1)))
            }
        });

        // The single quotes inside the binding make it a string literal, so the label shows that
        // fixed text instead of reading a view model member; compare the unquoted fafa binding
        // below.
        listCollapsablePanel.AddChild(new Label()
        {
            TextFieldKOBind = KOBuilder.Text("'empty test'", KOBindmodeType.writeonly)
        });
        
        // A second, unstyled list whose only item has the Condition "false", a constant
        // expression; its text field binds to fafa written as a name, without quotes.
        var list = new List();
        list.Children.Add(new ListItem()
        {
            Condition = "false",
            Children =
            {
                new TextField()
                {
                    KOBind = KOBuilder.Text("fafa", KOBindmodeType.writeonly)
                }
            }
        });

        listCollapsablePanel.AddChild(list);
        
        mainPanel.AddChild(listCollapsablePanel);
    }
    
    private void _badgeBuilder(MainPanel mainPanel, bool collapsed = true)
    {
        // The parameter is overwritten before use, so this panel is always built with false,
        // whatever the caller passes.
        collapsed = false;
        var badgeCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("Badge", "Badge"), TypographyStyle.Label),collapsed );

        // The badges set their variant in different ways: a CSS binding built from
        // Badge.Convert2CSS, a variant constructor argument combined with a bound text and a unit
        // text, no variant at all, and the variant passed as third argument.
        var badgePanel = new HorizontalPanel()
        {
            Wrap = true,
            Children =
            {
                new Badge(NlsStringUIX.Translate("Badge.Success", "success"))
                {
                    // Convert2CSS turns the success variant into a CSS class, and the constant
                    // "true" condition keeps that class applied through a binding rather than
                    // through the constructor.
                    KOBind = KOBuilder.Css(Badge.Convert2CSS(BadgeVariant.success), "true" ,KOBindmodeType.writeonly)
                },
                new Badge(BadgeVariant.warning, new TextField()
                {
                    KOBind = KOBuilder.Text<UIXStyleTestViewModel>(x=> x.FafaPhoneStr, null , KOBindmodeType.writeonly)
                }, new TextField(NlsStringUIX.Translate("Stk", "Stk"), TypographyStyle.SubTitle1))
            }
        };
        
        // These three are added after the initializer has run, so they appear after the two badges
        // above.
        badgePanel.Children.Add(new Badge(NlsStringUIX.Translate("Badge.Default", "Default")));
        badgePanel.Children.Add(new Badge(NlsStringUIX.Translate("Badge.informational", "informational"), null, BadgeVariant.informational));
        badgePanel.Children.Add(new Badge(NlsStringUIX.Translate("Badge.critical", "critical"), null, BadgeVariant.critical));
        
        badgeCollapsablePanel.AddChild(badgePanel);
        mainPanel.AddChild(badgeCollapsablePanel);
    }
    
    private void _elementStateBuilder(MainPanel mainPanel,bool collapsed = true)
    {
        var elementStateCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("ElementState", "Element State"), TypographyStyle.Label),collapsed );
        mainPanel.AddChild(elementStateCollapsablePanel);

        // label state comparison
        elementStateCollapsablePanel.AddChild(new HorizontalPanel()
        {
            Children =
            {
                new Label(NlsStringUIX.Translate("ElementState.Critical", "Critical"), TypographyStyle.Label)
                {
                    // The three labels get a state in three ways: a CssCritical binding with a
                    // constant true expression, the State property, and a class added straight to
                    // the CSS collection from ElementState.CSS.
                    LabelKOBind = KOBuilder.CssCritical("true")
                },
                new Label(NlsStringUIX.Translate("ElementState.Warning", "Warning"), TypographyStyle.Label)
                {
                    State = new ElementState(ElementStatesEnum.warning)
                },
                new Label(NlsStringUIX.Translate("ElementState.Success", "Success"), TypographyStyle.Label)
                {
                    CSS = { ElementState.CSS(ElementStatesEnum.success) }
                }
            }
        });
            
        // The expression negates the unwrapped Text value. In JavaScript an empty string is falsy,
        // so Text = "" evaluates to true and the label is marked critical, while Text = "abc"
        // gives false.
        elementStateCollapsablePanel.AddChild(new LabelInput(new Label(NlsStringUIX.Translate("CriticalIfEmpty", "Critical If Empty"), TypographyStyle.Label)
        {
            LabelKOBind = KOBuilder.CssCritical("!" + KOHelpers.KoUnwrap<UIXStyleTestViewModel>(x => x.Text))
        }, KOBuilder.Input<UIXStyleTestViewModel>(x => x.Text)));
        
        elementStateCollapsablePanel.AddChild(new LabelInput(new Label(NlsStringUIX.Translate("WarningIfEmptyWithBorder", "Warning If Empty With Border"), TypographyStyle.Label), KOBuilder.Input<UIXStyleTestViewModel>(x => x.Text))
        {
            // Same negated expression, but the warning binding sits on the whole LabelInput rather
            // than on its label; both inputs here bind Text, so the critical and warning markings
            // follow the same value.
            KOBind = KOBuilder.CssWarning("!" + KOHelpers.KoUnwrap<UIXStyleTestViewModel>(x => x.Text))
        });
    }

    /// <summary>
    /// Unlike most builders, this one takes no collapsed flag and passes true directly.
    /// </summary>
    private static void _toggleHyperlinkBuilder(MainPanel mainPanel)
    {        
        var hyperLinkPanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("HyperlinkPanel", "Hyperlink Panel"), TypographyStyle.Label), true);
        
        // The tel links call the constructor with growing argument lists: a digit string, the
        // FafaPhone name, that name plus FafaPhoneStr, and then variants with an icon and a
        // trailing boolean; what each extra argument controls is decided inside Hyperlink.
        hyperLinkPanel.Children.Add(new Hyperlink(Hyperlink.HyperlinkType.tel,"0123456789"));
        hyperLinkPanel.Children.Add(new Hyperlink(Hyperlink.HyperlinkType.tel,"FafaPhone"));
        hyperLinkPanel.Children.Add(new Hyperlink(Hyperlink.HyperlinkType.tel,"FafaPhone", "FafaPhoneStr"));
        // TextualElementsRow places two icon links side by side; the second passes null where the
        // first passes FafaPhoneStr.
        hyperLinkPanel.Children.Add(UIXBuilder.TextualElementsRow(new Hyperlink(Hyperlink.HyperlinkType.tel,"FafaPhone", "FafaPhoneStr", IconType.Chat),
            new Hyperlink(Hyperlink.HyperlinkType.tel,"FafaPhone",null, IconType.Chat)));
        hyperLinkPanel.Children.Add(new Hyperlink(Hyperlink.HyperlinkType.tel,"FafaPhone", null, IconType.Chat, true));
        // The url link passes an unwrap expression of FafaURL as its first argument and the plain
        // property name as the second, where the tel links pass plain strings.
        hyperLinkPanel.Children.Add(new Hyperlink(Hyperlink.HyperlinkType.url, KOHelpers.KoUnwrap<UIXStyleTestViewModel>(x => x.FafaURL), "FafaURL", IconType.Link, false));
        
        mainPanel.AddChild(hyperLinkPanel);
    }
    
    private static void _toggleCollapsablePanelsBuilder(MainPanel mainPanel)
    {
        // The two buttons call toggleCollapsablePanels with false and true from their click
        // bindings; that name exists here only as a string, so it must resolve in the page's
        // binding context at click time.
        mainPanel.AddChild(new HorizontalPanel()
        {
            AlignSelf = LayoutAlignment.Center,
            Children = { 
                new Button(NlsStringUIX.Translate("CloseAll", "Close All"), TypographyStyle.Label){KOBind = KOBuilder.Click("toggleCollapsablePanels(false)"), Icon = new Icon(IconType.Chevronup)}, 
                new Button(NlsStringUIX.Translate("OpenAll", "Open All"), TypographyStyle.Label){KOBind = KOBuilder.Click("toggleCollapsablePanels(true)"), Icon = new Icon(IconType.Chevrondown)}
            }
        });
        
        // simple
        var panelText = new Label(NlsStringUIX.Translate("CollapsablePanel", "Collapsable Panel"), TypographyStyle.Label);
        // The outer panel is built with true, false and the nested one with a single false; the
        // nested panel is added to the outer one and then receives its label-text row.
        var simpleCollapsablePanel = new CollapsablePanel(panelText, true, false);
        var simpleNestedCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("CollapsablePanelNested", "Collapsable Panel Nested"), TypographyStyle.Label), false);
        simpleCollapsablePanel.AddChild(simpleNestedCollapsablePanel);
        simpleNestedCollapsablePanel.AddChild( new LabelText(new Label(NlsStringUIX.Translate("fafa32", "super fafa 32"), TypographyStyle.Label), new TextField(NlsStringUIX.Translate("fafa", "fafa"), TypographyStyle.SubTitle1), LabelTextLayout.row));
        mainPanel.AddChild(simpleCollapsablePanel);
    }
    
    private static void _toggleNotCollapsablePanelsBuilder(MainPanel mainPanel)
    {
        // Both levels pass false, true, the reverse of the pair used for the simple panel above;
        // the card builders below repeat both nestings with CardPanel.
        var notExpandebaleCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("NotCollapsablePanel", "Not Collapsable Panel"), TypographyStyle.Label), false, true);
        var notExpandebaleDieperCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("NotCollapsablePanelNested", "Not Collapsable Panel Nested"), TypographyStyle.Label), false, true);
        notExpandebaleCollapsablePanel.AddChild(notExpandebaleDieperCollapsablePanel);
        notExpandebaleDieperCollapsablePanel.AddChild( new LabelText(new Label(NlsStringUIX.Translate("fafa32", "super fafa 32"), TypographyStyle.Label), new TextField(NlsStringUIX.Translate("fafa", "fafa"), TypographyStyle.SubTitle1), LabelTextLayout.row));
        mainPanel.AddChild(notExpandebaleCollapsablePanel);
    }

    private static void _toggleCardPanelsBuilder(MainPanel mainPanel)
    {
        // simple
        var simpleCollapsablePanel = new CardPanel(new Label(NlsStringUIX.Translate("CardPanel", "Card Panel"), TypographyStyle.Label), true, false);
        // Same two-level structure as the collapsible builder, but with CardPanel; here the nested
        // card is given false, false instead of a single false.
        var simpleNestedCollapsablePanel = new CardPanel(new Label(NlsStringUIX.Translate("CardPanelNested", "Card Panel Nested"), TypographyStyle.Label), false, false);
        simpleCollapsablePanel.AddChild(simpleNestedCollapsablePanel);
        simpleNestedCollapsablePanel.AddChild( new LabelText(new Label(NlsStringUIX.Translate("fafa32", "super fafa 32"), TypographyStyle.Label), new TextField(NlsStringUIX.Translate("fafa", "fafa"), TypographyStyle.SubTitle1), LabelTextLayout.row));
        
        mainPanel.AddChild(simpleCollapsablePanel);
    }
    
    private static void _toggleNotCollapsableCardPanelsBuilder(MainPanel mainPanel)
    {
        // CardPanel counterpart of the not-collapsable builder, with false, true at both levels.
        var notExpandebaleCollapsablePanel = new CardPanel(new Label(NlsStringUIX.Translate("NotCollapsableCardPanel", "Not Collapsable Card Panel"), TypographyStyle.Label), false, true);
        var notExpandebaleDieperCollapsablePanel = new CardPanel(new Label(NlsStringUIX.Translate("NotCollapsablePanelCardNested", "Not Collapsable Card Panel Nested"), TypographyStyle.Label), false, true);
        notExpandebaleCollapsablePanel.AddChild(notExpandebaleDieperCollapsablePanel);
        notExpandebaleDieperCollapsablePanel.AddChild( new LabelText(new Label(NlsStringUIX.Translate("fafa32", "super fafa 32"), TypographyStyle.Label), new TextField(NlsStringUIX.Translate("fafa", "fafa"), TypographyStyle.SubTitle1), LabelTextLayout.row));
        mainPanel.AddChild(notExpandebaleCollapsablePanel);
    }
    
    private static void _fabBuilder(MainPanel mainPanel)
    {
        // The FAB gets a top-right position, a search icon, a success state and an inline top
        // offset of 1.5rem; its click handler name is wrapped by KOHelpers.Root, the same helper
        // the radio builder uses to reach SelectedRadioInput from inside a foreach.
        var fab = new FAB(FABPosition.TopRight)
        {
            Icon = new Icon(IconType.Search),
            State = new ElementState(ElementStatesEnum.success),
            Styles =
            {
                new HtmlStyle(HtmlStyle.HtmlStyleType.top, "1.5rem")
            },
            KOBind = KOBuilder.Click(KOHelpers.Root("openDialogFromFab"))
        };
         
        // The section panel is attached before its content; the FAB created above is then placed
        // beside its label in a bordered, fitted inner row, which is itself wrapped in a padded
        // outer row.
        var fabAndDialogTestCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("FabAndDialogTest", "Fab&Dialog"), TypographyStyle.Label), true, false);
        mainPanel.AddChild(fabAndDialogTestCollapsablePanel);
        fabAndDialogTestCollapsablePanel.AddChild(new HorizontalPanel()
        {
            Padding = StylesBuilder.Padding(),
            Children =
            {
                new HorizontalPanel()
                {
                    Styles = StylesBuilder.Border(false),
                    Padding = StylesBuilder.Padding(),
                    Fit = true,
                    Children =
                    {
                        new Label(NlsStringUIX.Translate("OpenDialog", "Open Dialog"), TypographyStyle.Label),
                        fab
                    }
                }
            }
        });
    }
    
    /// <summary>
    /// The first two rows pass LabelTextLayout.row with a long and a short label text; the third
    /// omits the layout argument and so takes the constructor's default.
    /// </summary>
    private void _textLabelBuilder(MainPanel mainPanel,bool collapsed = true)
    {
        var textLabelCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("TextLabel", "Text Label"), TypographyStyle.Label), collapsed );

        mainPanel.AddChild(textLabelCollapsablePanel);
        
        // single line 
        var longRow = new LabelText(new Label(NlsStringUIX.Translate("longlabelfafaCol", "long fafa label text test"), TypographyStyle.Label), new TextField(NlsStringUIX.Translate("fafa", "fafa"), TypographyStyle.SubTitle1), LabelTextLayout.row);
        textLabelCollapsablePanel.AddChild(longRow);
        
        // single line 
        var shortCol = new LabelText(new Label(NlsStringUIX.Translate("shortlabelfafaCol", "short fafa lbl"), TypographyStyle.Label), new TextField(NlsStringUIX.Translate("fafa", "fafa"), TypographyStyle.SubTitle1), LabelTextLayout.row);
        textLabelCollapsablePanel.AddChild(shortCol);
        
        // stacked input row
        var stackedInputRow = new LabelText(new Label(NlsStringUIX.Translate("labelfafarow", "label fafa Row"), TypographyStyle.Label), new TextField(NlsStringUIX.Translate("fafa", "fafa"), TypographyStyle.SubTitle1));
        textLabelCollapsablePanel.AddChild(stackedInputRow);
    }
    
    /// <summary>
    /// Each variant differs from its neighbours in one setting: floating label, binding style,
    /// trailing icon, the extra true argument, an icon, a Text binding instead of Input, or a
    /// trailing badge; all of them target the same Text property.
    /// </summary>
    private static void _labelInputBuilder(MainPanel mainPanel,bool collapsed = true)
    {
        var labelInputCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("LabelInput", "Label Input"), TypographyStyle.Label), collapsed );

        mainPanel.AddChild(labelInputCollapsablePanel);
        
        // stacked floating label
        var stackedFloatingLabel = new LabelInput(new Label(NlsStringUIX.Translate("Login_Username", "Username"), TypographyStyle.Label), KOBuilder.Input("Text")) { FloatingLabel = true };
        labelInputCollapsablePanel.AddChild(stackedFloatingLabel);
        
        
        // stacked floating label
        var stackedFloatingLabelOneWay = new LabelInput(NlsStringUIX.Translate("Login_Username_bind", "Username bind"), InputType.Text)
        {
            FloatingLabel = true,
            InputFieldBindings = [LOUIXPropertyBind.From(InputField.TextProperty, KOHelpers.NameOf<UIXStyleTestViewModel>(x => x.Text), LOBindMode.OneWay)]
        };
        labelInputCollapsablePanel.AddChild(stackedFloatingLabelOneWay);
        
        // stacked floating label icon trailing
        var stackedFloatingLabelIconTrailing = new LabelInput(new Label(NlsStringUIX.Translate("Login_Username", "Username"), TypographyStyle.Label), KOBuilder.Input("Text"))
        {
            FloatingLabel = true,
            IconPosition = PositionEnum.trailing,
            Icon = new Icon(IconType.User)
        };
        labelInputCollapsablePanel.AddChild(stackedFloatingLabelIconTrailing);
        
        // stacked floating label stalking
        var stackedFloatingStalking = new LabelInput(new Label(NlsStringUIX.Translate("Login_Username", "Username"), TypographyStyle.Label), KOBuilder.Input("Text"), true) { FloatingLabel = true};
        labelInputCollapsablePanel.AddChild(stackedFloatingStalking);
        
         // stacked label
         var stacked = new LabelInput(new Label(NlsStringUIX.Translate("Login_Username", "Username"), TypographyStyle.Label), KOBuilder.Input("Text"));
         labelInputCollapsablePanel.AddChild(stacked);
         
         // stacked label stalking
         var stackedStalking = new LabelInput(new Label(NlsStringUIX.Translate("Login_Username", "Username"), TypographyStyle.Label), KOBuilder.Input("Text")){Icon = new Icon(IconType.User)};
         labelInputCollapsablePanel.AddChild(stackedStalking);
        
        // stacked label stalking
        var stackedStalkingText = new LabelInput(new Label(NlsStringUIX.Translate("Login_Username", "Username"), TypographyStyle.Label), KOBuilder.Text("Text"), true);
        labelInputCollapsablePanel.AddChild(stackedStalkingText);

        var labelInputwithBadge = new LabelInput(
            new Label(NlsStringUIX.Translate("Login_Quantity", "Quantity"), TypographyStyle.Label),
            KOBuilder.Text("Text"))
        {
            // The badge gets a TextField and null; both the key and the second text are the euro
            // sign, and the badge is placed trailing.
            Badge = new Badge(new TextField(NlsStringUIX.Translate("€", "€"), TypographyStyle.SubTitle1), null),
            BadgePosition = PositionEnum.trailing
        };
        labelInputCollapsablePanel.AddChild(labelInputwithBadge);
    }

    private static void _buttonBuilder(MainPanel mainPanel,bool collapsed = true)
    {
        // The three buttons name their commands as plain strings for KOBuilder.Command, so these
        // must match command names on the view model; otherwise they differ only in ButtonStyle,
        // text and icon.
        var relayCommandCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("RelayCommand", "Relay Command"), TypographyStyle.Label), collapsed);
        mainPanel.AddChild(relayCommandCollapsablePanel);
        
        // primary action
        relayCommandCollapsablePanel.AddChild(new Button(NlsStringUIX.Translate("PrimaryCmd", "Primary Cmd"), TypographyStyle.Label){KOBind = KOBuilder.Command("PrimaryCmd"), Style = ButtonStyle.Primary, Icon = new Icon(IconType.Apps)});
        
        // secondary action
        relayCommandCollapsablePanel.AddChild(new Button(NlsStringUIX.Translate("SecondaryCmd", "Secondary Cmd"), TypographyStyle.Label){KOBind = KOBuilder.Command("SecondaryCmd"), Style = ButtonStyle.Secondary, Icon = new Icon(IconType.Close)});
        
        // ghost action
        relayCommandCollapsablePanel.AddChild(new Button(NlsStringUIX.Translate("GhostCmd", "Ghost Cmd"), TypographyStyle.Label){KOBind = KOBuilder.Command("GhostCmd"), Style = ButtonStyle.Ghost, Icon = new Icon(IconType.Close)});
    }  
    
    private static void _checkboxBuilder(MainPanel mainPanel,bool collapsed = true)
    {
        // Four checkboxes bound to Cbx1 to Cbx4, with the first and third disabled; the true or
        // false in each caption is not set here and depends on the initial values the view model
        // gives those properties.
        var checkboxStateCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("Checkbox", "Checkbox"), TypographyStyle.Label), collapsed );
        mainPanel.AddChild(checkboxStateCollapsablePanel);
        checkboxStateCollapsablePanel.AddChild(new Checkbox()
        {
            Disabled = true,
            KOBind = KOBuilder.Checked<UIXStyleTestViewModel>(x => x.Cbx1),
            Label =  new Label(NlsStringUIX.Translate("CB1-F_NotEdit", "CB1 - false,noteditable"), TypographyStyle.Label)
        });
        checkboxStateCollapsablePanel.AddChild(new Checkbox()
        {
            KOBind = KOBuilder.Checked<UIXStyleTestViewModel>(x => x.Cbx2),
            Label = new Label(NlsStringUIX.Translate("CB2-F_NotEdit", "CB2 - false,editable"), TypographyStyle.Label)
        });
        checkboxStateCollapsablePanel.AddChild(new Checkbox()
        {
            Disabled = true,
            KOBind = KOBuilder.Checked<UIXStyleTestViewModel>(x => x.Cbx3),
            Label =  new Label(NlsStringUIX.Translate("CB3-T_NotEdit", "CB3 - true,noteditable"), TypographyStyle.Label)
        });
        checkboxStateCollapsablePanel.AddChild(new Checkbox()
        {
            KOBind =  KOBuilder.Checked<UIXStyleTestViewModel>(x => x.Cbx4),
            Label =  new Label(NlsStringUIX.Translate("CB4-T_Edit", "CB4 - true,editable"), TypographyStyle.Label)
        });
    }  
    
    private static void _radioinputBuilder(MainPanel mainPanel, bool collapsed = true)
    {
        var radioInputStateCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("RadioInput", "Radio Input"), TypographyStyle.Label), collapsed );
        mainPanel.AddChild(radioInputStateCollapsablePanel);
        // A LabelText with null content gives the group caption, and the horizontal panel repeats
        // its single RadioInput once per LOV1 entry through a Foreach binding. Inside that loop
        // the label unwraps MLOVEntry.Text, and the checked value is $data.Code of the current
        // entry. The checked binding reaches SelectedRadioInput through KOHelpers.Root, so every
        // generated radio writes to one shared property; picking the entry whose Code is "B"
        // stores "B" there.
        radioInputStateCollapsablePanel.AddChild(new VerticalPanel(Gap.None)
        {
            Children =
            {
                new LabelText(new Label(NlsStringUIX.Translate("FafaType", "Fafa Type"), TypographyStyle.Label), null),
                new HorizontalPanel()
                {
                    Wrap = true,
                    KOBind = KOBuilder.Foreach<UIXStyleTestViewModel>(x => x.LOV1),
                    Children =
                    {
                        new RadioInput(new Label(KOHelpers.KoUnwrap<MLOVEntry>(x => x.Text), TypographyStyle.Label),
                            new InputField(null)
                            {
                                KOBind = KOBuilder.CheckedValue("$data.Code").AddChecked(KOHelpers.Root<UIXStyleTestViewModel>(x => x.SelectedRadioInput), KOBindmodeType.writeonly)
                            }),
                    }
                }
            }
        });
    }

    private static void _selectBuilder(MainPanel mainPanel, bool collapsed = true)
    {
        // select options
        var selectCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("Select", "Select"), TypographyStyle.Label), collapsed );
        mainPanel.AddChild(selectCollapsablePanel);
        
        // The Select binding names the selected value, the option list and the value and text
        // members of MLOVEntry with nameof, so all four are compile-checked; it reads the same
        // LOV1 list as the radio group but stores the choice in SelectedLOV1.
        var select = new Select()
        {
            KOBind = KOBuilder.Select(nameof(UIXStyleTestViewModel.SelectedLOV1),nameof(UIXStyleTestViewModel.LOV1),nameof(MLOVEntry.Code),nameof(MLOVEntry.Text), null, KOBindmodeType.writeonly)
        };
        selectCollapsablePanel.AddChild(select);
    }
    
    private static void _inputFieldBuilder(MainPanel mainPanel, bool collapsed = true)
    {
        // input field options
        var inputFieldCollapsablePanel = new CollapsablePanel(new Label(NlsStringUIX.Translate("InputField", "Input Field"), TypographyStyle.Label), collapsed );
        mainPanel.AddChild(inputFieldCollapsablePanel);

        // Six bare input fields, all bound to Text by string: plain, with an icon, with a
        // placeholder set on the inner Input, with the icon trailing, with the extra true
        // constructor argument, and with an explicit text input type plus a trailing Stk badge.
        inputFieldCollapsablePanel.AddChild(new InputField(KOBuilder.Input("Text")));
        inputFieldCollapsablePanel.AddChild(new InputField(KOBuilder.Input("Text")){Icon = new Icon(IconType.User)});
        inputFieldCollapsablePanel.AddChild(new InputField(KOBuilder.Input("Text")){Icon = new Icon(IconType.User), Input={PlaceHolder = NlsStringUIX.Translate("fafa", "fafa")}});
        inputFieldCollapsablePanel.AddChild(new InputField(KOBuilder.Input("Text")){Icon = new Icon(IconType.User), IconPosition = PositionEnum.trailing});
        inputFieldCollapsablePanel.AddChild(new InputField(KOBuilder.Input("Text"), true));
        inputFieldCollapsablePanel.AddChild(new InputField(KOBuilder.Input("Text")){ InputType = InputType.Text, Badge = new Badge(new TextField(NlsStringUIX.Translate("Stk", "Stk"), TypographyStyle.SubTitle1), null), BadgePosition = PositionEnum.trailing});
    }
}
