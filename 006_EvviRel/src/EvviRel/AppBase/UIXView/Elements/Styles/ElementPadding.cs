/*
 * Holds four ElementLength sides and renders them as one CSS padding shorthand in top, right,
 * bottom, left order. The constructors follow that shorthand: one value sets every side, two set
 * vertical then horizontal, and four set each side, and every one of them chains down to the
 * four-length constructor. Example: new ElementPadding(SpacingUnit.large, SpacingUnit.small) gives
 * 1rem top and bottom and 0.3rem right and left, rendered as "1rem 0.3rem 1rem 0.3rem".
 */
using System;

namespace EvviRel.AppBase.UIXView.Elements.Styles {
    /**
 * Used to define an padding value
 * Implement "Builder" kind design pattern for simplicity
 */
    public class ElementPadding {
        /// <summary>
        /// Each default side renders as 0rem, so new ElementPadding() renders "0rem 0rem 0rem
        /// 0rem".
        /// </summary>
        public ElementLength Top { get; set; } = new();

        public ElementLength Left { get; set; } = new();

        public ElementLength Right { get; set; } = new();

        public ElementLength Bottom { get; set; } = new();

        public ElementPadding() {
        }

        [Obsolete("Use SpacingUnit instead of double for common possible")]
        public ElementPadding(double l) : this(new ElementLength(l)) {
        }

        public ElementPadding(ElementLength.SpacingUnit s) : this(ElementLength.FromSpaceUnit(s)) {
        }

        /// <summary>
        /// One instance is shared by all four sides, so setting FitContentWidth on one side changes
        /// every side.
        /// </summary>
        public ElementPadding(ElementLength l) : this(l, l) {
        }

        public ElementPadding(ElementLength.SpacingUnit y, ElementLength.SpacingUnit x) : this(
            ElementLength.FromSpaceUnit(y), ElementLength.FromSpaceUnit(x)) {
        }

        [Obsolete("Use SpacingUnit instead of double when possible")]
        public ElementPadding(double y, double x) : this(new ElementLength(y), new ElementLength(x)) {
        }

        /// <summary>
        /// Top and Bottom share the y instance, and Right and Left share the x instance.
        /// </summary>
        public ElementPadding(ElementLength y, ElementLength x) : this(y, x, y, x) {
        }

        [Obsolete("Use SpacingUnit instead of double when possible")]
        public ElementPadding(double top, double right, double bottom, double left) : this(new ElementLength(top),
            new ElementLength(right), new ElementLength(bottom), new ElementLength(left)) {
        }

        public ElementPadding(
            ElementLength.SpacingUnit top, ElementLength.SpacingUnit right,
            ElementLength.SpacingUnit bottom, ElementLength.SpacingUnit left
        ) :
            this(
                ElementLength.FromSpaceUnit(top),
                ElementLength.FromSpaceUnit(right),
                ElementLength.FromSpaceUnit(bottom),
                ElementLength.FromSpaceUnit(left)
            ) {
        }

        /// <summary>
        /// Parameters come in CSS order (top, right, bottom, left), which differs from the order
        /// the properties are declared in.
        /// </summary>
        public ElementPadding(ElementLength top, ElementLength right, ElementLength bottom, ElementLength left) {
            Top = top;
            Right = right;
            Bottom = bottom;
            Left = left;
        }

        public override string ToString() {
            return _constructProperty();
        }

        private string _constructProperty() {
            // Each side's ToString supplies its part, so a fit-content side renders as
            // "fit-content" in its slot.
            return $"{Top} {Right} {Bottom} {Left}";
        }
    }
}
