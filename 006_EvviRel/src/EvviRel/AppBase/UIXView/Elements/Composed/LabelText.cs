/*
 * Builds a flex panel that holds a label and an optional text element, either stacked in a column
 * or set side by side in a row. The constructor stores the condition and then calls Init, which
 * builds the panel first and only then adds the children.
 */
using EvviRel.AppBase.UIXView.Elements.Base;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Panels.FlexPanel;

namespace EvviRel.AppBase.UIXView.Elements.Composed
{
    public class LabelText : BaseElement, ITextualElement
    {
        private FlexPanel _panel;

        public FlexPanel Panel
        {
            get => _panel;
            protected set => _panel = value;
        }

        public LabelText(ITextualElement label, ITextualElement textfield, LabelTextLayout layout = LabelTextLayout.column, string condition = null)
        {
            Condition = condition;
            // Init is virtual and called from the constructor, so an override in a derived class
            // runs before that class's own constructor body.
            Init(label, textfield, layout);
        }
        
        protected virtual void Init(ITextualElement label, ITextualElement text, LabelTextLayout layout)
        {
             _buildPanel(layout);
             Panel.AddChild(label);
             // With a null text the panel holds the label alone.
             if (text != null) Panel.AddChild(text);
        }

        protected virtual void _buildPanel(LabelTextLayout layout)
        {
            // Column gives a block-level vertical panel with no gap; row gives an inline
            // horizontal panel whose children are pushed apart to both ends.
            if (layout == LabelTextLayout.column)
                Panel = new VerticalPanel()
                {
                    CSS = { "d-block" },
                    Fit = true,
                    Gap = Gap.None
                };
            else if (layout == LabelTextLayout.row)
            {
                Panel = new HorizontalPanel()
                {
                    Fit = true,
                    XAlignment = LayoutAlignment.SpaceBetween,
                    CSS = { "d-inline" }
                };
            }
        }
    }
}
