/*
 * A card is a collapsible panel with no behavior of its own. Both constructors pass their
 * arguments unchanged to the matching CollapsablePanel constructors.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Renderers.standard;

namespace EvviRel.AppBase.UIXView.Panels.FlexPanel
{
    public class CardPanel : CollapsablePanel
    {
        public CardPanel(NlsStringUIX title, Icon icon = null, bool defaultCollapsed = false, bool doNotCollapse=false) : base(title, icon, defaultCollapsed, doNotCollapse) {}
        public CardPanel(Label title, bool defaultCollapsed = false, bool doNotCollapse = false) : base(title, defaultCollapsed, doNotCollapse) {}
    }
}
