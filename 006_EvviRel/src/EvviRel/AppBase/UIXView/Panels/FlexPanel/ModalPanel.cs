/*
 * A panel that pairs an icon with an inner panel, both stored exactly as the constructor receives
 * them.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Panels.FlexPanel
{
    public class ModalPanel : Panel
    {
        public Icon Icon { get; set; }
        public Panel Panel { get; set; }
        public ModalPanel(Icon icon, Panel panel)
        {
            this.Icon = icon;
            this.Panel = panel;
        }
    }
}
