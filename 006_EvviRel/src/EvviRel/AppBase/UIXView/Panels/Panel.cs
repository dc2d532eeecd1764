/*
 * A base panel holding an ordered child list plus fit, scroll and read-only flags, all false by
 * default. Both batch methods call AddChild for each element, so nulls are dropped in batch adds
 * too.
 */
using System.Collections.Generic;
using EvviRel.AppBase.UIXView.Elements.Base;


namespace EvviRel.AppBase.UIXView.Panels
{
    public class Panel : BaseElement, IPanel
    {
        public bool Fit { get; set; } = false;
        
        public bool Scrollable { get; set; } = false;
        
        public bool ScrollableOffsettedShadow { get; set; } = false;
        public virtual List<IElement> Children { get; set; } = new();

        public IPanel AddChild(IElement element)
        {
            // Null elements are skipped; the panel is returned so callers can chain.
            if (element != null) Children.Add(element);
            return this;
        }

        public void AddChildren(params IElement[] elements)
        {
            // A null array throws when Length is read; only null entries inside the array are
            // skipped.
            for (var i = 0; i<elements.Length; i++)
                AddChild(elements[i]);
        }
        public void AddChildren(IEnumerable<IElement> elements)
        {
            foreach (var element in elements)
                AddChild(element);
        }

        public bool PanelReadOnly { get; set; } = false;
    }
}
