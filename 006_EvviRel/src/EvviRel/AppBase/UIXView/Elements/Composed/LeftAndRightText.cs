/*
 * Both constructors forward to LabelText. The first only reorders its arguments so the condition
 * comes first, and it fixes the layout to a row.
 */
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Elements.Composed
{
    [System.Obsolete("Use LabelText with layout horizontal")]
    public class LeftAndRightText : LabelText
    {
        public LeftAndRightText(string condition, ITextualElement left, ITextualElement right) : this(left, right, LabelTextLayout.row, condition)
        {
        }

        public LeftAndRightText(ITextualElement label, ITextualElement text, LabelTextLayout layout = LabelTextLayout.row, string condition = null) : base(label, text, layout, condition)
        {
        }
    }
}
