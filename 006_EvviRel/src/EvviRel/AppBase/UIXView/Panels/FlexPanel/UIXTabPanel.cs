/*
 * Builds a tab panel whose children are tab items, each wrapping one element. Single elements go
 * through AddChild, which either keeps an existing item or wraps the element via AddListItem.
 */
using System.Collections.Generic;
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Styles;

namespace EvviRel.AppBase.UIXView.Panels.FlexPanel
{
    public class UIXTabPanel : FlexPanel
    {
        /// <summary>
        /// This hides the base Panel.Children with a separate typed list, so code reading the
        /// object as a Panel sees the base list, not these items.
        /// </summary>
        public new List<UIXTabPanelItem> Children { get; set; } = new();

        public UIXTabPanel() { }

        /// <summary>
        /// Each element becomes a tab, in order (AddChild).
        /// </summary>
        public UIXTabPanel(params BaseElement[] elements)
        {
            foreach (var element in elements)
            {
                AddChild(element);
            }
        }

        public UIXTabPanelItem AddChild(IElement element)
        {
            // An element that is already a tab item is added as is, not wrapped a second time.
            if (element is UIXTabPanelItem item)
            {
                Children.Add(item);
                return item;
            } 
            return AddListItem(element);
        }
        public UIXTabPanelItem AddListItem(IElement element)
        {
            // The new item has no title. Panel.AddChild places the element in the item's own child
            // list, skipping a null element, but the item itself is still added.
            var item = new UIXTabPanelItem();
            item.AddChild(element);
            Children.Add(item);
            return item;
        }
    }

    public class UIXTabPanelItem : Panel
    {
        public IText TabTitle { get; set; }
        public IPanel TabContent { get; set; }
        public UIXTabPanelItem() { }
        public UIXTabPanelItem(IText title) => TabTitle = title;
    }
}
