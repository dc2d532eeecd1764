/*
 * Renders the action bar as a nav element by building a panel tree at render time and passing it
 * to the page renderer, which renders each child with its own renderer. A sticky horizontal panel
 * holds one button for each visible root child. Each button picks its classes from the menu item's
 * menuItemStyle, using the CSS lists of the registered button renderer. A second panel, shown only
 * in tree mode, adds a More button and a hidden store of root menu buttons, and both the More
 * button and a trailing panel toggle that menu on click.
 */
using KOItems = EvviRel.AppBase.UIXView.KOBinding.KOItems;
using AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.HtmlBinding;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;
using System.Text;

namespace EvviRel.AppBase.UIXView.Renderers.standard;

/// <summary>
/// Renderer of dynamically rendered action buffer
/// </summary>
public class ActionBarRenderer : ContainerRenderer
{
    /// <summary>
    /// Text property of a menu item in the page's menu list (beside menuItemStyle).
    /// </summary>
    public const string ButtonTextKoBind = "menuItemText";

    #region Constructors
    public ActionBarRenderer() : base()
    {
        // The lo-act-buffer class and the nav tag set here replace whatever the base constructor
        // assigned.
        LoElementClass = "lo-act-buffer";
        Tag =  "nav";
    }

    #endregion
    #region Methods
    protected override void RenderCustomElement(HtmlPageRenderer pageRenderer, IBindableElement element, StringBuilder sb)
    {
        // The renderer registered for Button must be a ButtonRenderer or a subclass, because br is
        // dereferenced when the style expressions are built below. Its CSS lists are read once,
        // when this method runs, and written into the markup as text.
        var br = MApplication.PageRenderer.GetElementRenerer(typeof(Button)) as ButtonRenderer;
        // The outer panel sticks in place and is rendered only when its Child().condition
        // expression holds.
        HorizontalPanel hp = new () { 
            Fit = true, 
            Styles = { 
                new HtmlStyle(HtmlStyle.HtmlStyleType.position, "sticky") 
            }, 
            Padding = new (ElementLength.SpacingUnit.normal), 
            Condition = "Child().condition"
        };
        // The foreach runs over the root's visibleRootChildren, so the inner Button template
        // repeats once per item and binds against that item as $data.
        hp.AddChild(new HorizontalPanel() { XAlignment = LayoutAlignment.Center, CSS = {  "lo-btns-std"},
            KOBind = KOBuilder.Foreach(KOHelpers.Root("visibleRootChildren"), KOItems.KOBindmodeType.none)                  .AddBindmode(KOHelpers.Root("visibleRootChildren"), KOItems.KOBindmodeType.oneway, true), 
                    Fit = true, Gap = Gap.Normal, Children = { 
            new Button() { 
                // data-btnr holds a client-side nested ternary that compares the unwrapped
                // menuItemStyle with the Primary, Secondary and Ghost names and yields the
                // matching joined class list, or an empty string. For example, if
                // ButtonStylePrimaryCss is ["a", "b"], a Primary item gets 'a b'. Each AddCSS call
                // switches on the class named success, warning or critical when menuItemStyle
                // equals that state's name.
                KOBind = KOBuilder.MenuCommand("lo-btn", null, null).AddAttr("data-btnr", $"{KOHelpers.KoUnwrap("$data.menuItemStyle()")}=='{ButtonStyle.Primary}' ? '{(string.Join(" ",br.ButtonStylePrimaryCss))}' : {KOHelpers.KoUnwrap("$data.menuItemStyle()")}=='{ButtonStyle.Secondary}' ? '{(string.Join(" ",br.ButtonStyleSecondaryCss))}' : {KOHelpers.KoUnwrap("$data.menuItemStyle()")}=='{ButtonStyle.Ghost}' ? '{(string.Join(" ", br.ButtonStyleGhostCss))}' : ''").AddCSS (ElementStatesEnum.success.ToString(), $"{KOHelpers.KoUnwrap("$data.menuItemStyle()")}=='{ElementStatesEnum.success}'").AddCSS (ElementStatesEnum.warning.ToString(), $"{KOHelpers.KoUnwrap("$data.menuItemStyle()")}=='{ElementStatesEnum.warning}'").AddCSS (ElementStatesEnum.critical.ToString(), $"{KOHelpers.KoUnwrap("$data.menuItemStyle()")}=='{ElementStatesEnum.critical}'"), 
                Label = new () { 
                    LabelKOBind =  KOBuilder.Text(ButtonTextKoBind, KOItems.KOBindmodeType.twoway)   
                }  
            }
            
        } });
        // Rendered only when root.treeMode() is 1. left-menu-store starts hidden with display
        // none, and its vertical list repeats a ghost button per rootMenuItem entry, each running
        // $context.execute() on click.
        hp.AddChild(new HorizontalPanel() { 
            Condition = "root.treeMode()==1",
            Gap = Gap.None,
            Children = {
            new Button() { Icon = new (IconType.More), Padding = new (ElementLength.SpacingUnit.normal), Attributes = { new HtmlAttribute(HtmlAttribute.HtmlAttributeType.onclick, "toggleMenuByKoToggle") } },            
            new Panel() { Id = "left-menu-store", Styles = { new HtmlStyle(HtmlStyle.HtmlStyleType.display,  "none") } , Children = { 
                new VerticalPanel() { CSS = { "lo-vpnl-sps lo-menu" }, KOBind = KOBuilder.Foreach(KOHelpers.Root("rootMenuItem"), KOItems.KOBindmodeType.none), Styles = { 
                        new HtmlStyle(HtmlStyle.HtmlStyleType.position, "sticky") 
                    }, Gap = Gap.Smallest, Children = {
                        new Button() { Style = ButtonStyle.Ghost, KOBind = KOBuilder.MenuCommand("lo-btn", "$context.execute()", null), 
                            Label = new () { 
                                LabelKOBind =  KOBuilder.Text(KOHelpers.Data(ButtonTextKoBind), KOItems.KOBindmodeType.twoway) } 
                        } }
                }}},new Panel() { CSS = { "lo-ele-shw" }, Styles = { 
                        new HtmlStyle(HtmlStyle.HtmlStyleType.position, "sticky") 
                    },Attributes ={ new HtmlAttribute(HtmlAttribute.HtmlAttributeType.onclick, "toggleMenuByKoToggle") } } 
            } 
        });
        // The tree is appended to the same StringBuilder, inside this element's nav tag.
        pageRenderer.Render(hp, sb);
    }
    #endregion
}
