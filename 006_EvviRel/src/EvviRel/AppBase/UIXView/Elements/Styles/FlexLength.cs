/*
 * Renders the CSS flex shorthand grow shrink basis, writing grow and shrink as 1 or 0 and the
 * basis either as an ElementLength or as auto. Auto overrides any FlexBasis. Examples: FlexFit()
 * gives "1 1 0rem", FlexAuto() gives "1 1 auto", and ZeroZeroAuto() gives "0 0 auto".
 */
namespace EvviRel.AppBase.UIXView.Elements.Styles {
    public class FlexLength {
        public bool Auto { get; set; }

        public bool FlexGrow { get; set; }

        public bool FlexShrink { get; set; }

        public ElementLength FlexBasis { get; set; }

        public FlexLength() {
        }

        /// <summary>
        /// FlexBasis stays null and Auto stays false, so the basis interpolates as an empty string,
        /// e.g. "1 0 ".
        /// </summary>
        public FlexLength(bool grow, bool shrink = false) {
            this.FlexGrow = grow;
            this.FlexShrink = shrink;
        }

        public FlexLength(bool grow, bool shrink, ElementLength basis) {
            this.FlexGrow = grow;
            this.FlexShrink = shrink;
            this.FlexBasis = basis;
        }

        /// <summary>
        /// The double goes through ElementLength's obsolete double constructor, so it is always
        /// read as rem.
        /// </summary>
        public FlexLength(bool grow, bool shrink, double lengthInRem) : this(grow, shrink, new ElementLength(lengthInRem)) {
        }

        public override string ToString() {
            return _getCssText();
        }

        private string _getCssText() {
            return $"{(FlexGrow ? "1" : "0")} {(FlexShrink ? "1" : "0")} {(Auto ? "auto" : $"{FlexBasis}")}";
        }

        public static FlexLength FlexFit() {
            return new FlexLength(true, true, new ElementLength(ElementLength.SpacingUnit.none));
        }

        public static FlexLength FlexAuto(bool shrink = true) {
            return new FlexLength {
                FlexGrow = true,
                FlexShrink = shrink,
                Auto = true
            };
        }

        public static FlexLength ZeroZeroAuto() {
            return new FlexLength {
                FlexGrow = false,
                FlexShrink = false,
                Auto = true
            };
        }
    }
}
