/*
 * Horizontal header row whose infos and action panels come from UIXBuilder and are exposed
 * read-only.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace EvviRel.AppBase.UIXView.Panels
{
    public class Header : HorizontalPanel
    {

        private IPanel _infosPanel;
        private IPanel _actionPanel;
        
        public IPanel InfosPanel => _infosPanel;

        public IPanel ActionPanel => _actionPanel;
        
        public Header()
        {
            // The builder fills both fields through ref, and the infos panel must be a
            // VerticalPanel, or the cast yields null and setting Gap throws.
            AddChild(UIXBuilder.InfosAndActionPanelBuilder(ref _infosPanel, ref _actionPanel));
            ((InfosPanel as VerticalPanel)!).Gap = Gap.None;
        }

        public void SetSubTitle(IElement e)
        {
            _infosPanel.AddChild(e);
        }
    }
}
