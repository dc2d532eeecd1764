/*
 * Vertical panel whose rows are ListItem objects: AddChild keeps a ListItem as is and wraps any
 * other element in a new ListItem that copies its Condition, returning the list for chaining. The
 * style chosen at construction also sets hover behaviour.
 */
using System;
using System.Collections.Generic;

using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace EvviRel.AppBase.UIXView.Panels
{
    public class List : VerticalPanel
    {
        public ListStyle ListStyle => _listStyle;
        /// <summary>
        /// Setting Children replaces the row list wholesale, and rows added earlier are dropped
        /// with it.
        /// </summary>
        public List<ListItem> Children { get => _children; set => _children = value; }

        private List<ListItem> _children = new List<ListItem>();
        private readonly ListStyle _listStyle;

        [Obsolete] 
        public bool Clickable
        {
            get => _clickable;
            protected set => _clickable = value;
        }

        [Obsolete] 
        public bool Separators
        {
            get => _separators;
            protected set => _separators = value;
        }

        private bool _clickable;
        private bool _separators;
                 
        [Obsolete ("Use ElementBase.Hoverable")]
        public bool Hover
        {
            get => Hoverable;
            set => Hoverable = value;
        }

        /// <summary>False draws the list without its border.</summary>
        public bool WithBorder { get; }

        /// <summary>The page draws the rows as they scroll into view.</summary>
        public bool LazyLoading { get; }

        public List(ListStyle type = ListStyle.None, bool clickable = false, bool withBorder = true, bool lazyLoading = false)
        {
            _listStyle = type;
            WithBorder = withBorder;
            LazyLoading = lazyLoading;
            // Only the Order and Navigation styles hover; for example ListStyle.None gives
            // Hoverable false, which the Hover alias also reports.
            Hoverable = type == ListStyle.Order || type == ListStyle.Navigation;
            Clickable = clickable;
        }

        public List AddChild(IElement element)
        {
            // A ListItem is added directly; null is not a ListItem, so it reaches the overload
            // below and is ignored there.
            if (element is ListItem child)
            {
                Children.Add(child);
            }
            else
            {
                return AddChild(element, true);
            }

            return this;
        }

        private List AddChild(IElement element, bool inheritCondition)
        {
            if (element == null)
                return this;
            ListItem li = new ListItem();
            if (inheritCondition)
            {
                // The wrapper copies the element's Condition, and an element that isn't a
                // BaseElement gives the wrapper a null Condition.
                li.Condition = element is BaseElement ? (element as BaseElement).Condition : null;
            }
            li.AddChild(element);
            Children.Add(li);
            return this;
        }
    }
}
