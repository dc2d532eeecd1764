/*
 * Holds a CSS length as a number and a unit, and ToString renders it as text such as 1rem, 50% or
 * 10px, or as fit-content when FitContentWidth is set. SpacingUnit values are tenths of a rem,
 * because FromSpaceUnit divides them by 10. length and unit are readonly and fixed at
 * construction; only FitContentWidth can change later, and it overrides both.
 */
using System;

namespace EvviRel.AppBase.UIXView.Elements.Styles {
    /**
 * CSS General length definition that allow to define it types.
 * Example rem, px, %...
 */
    public class ElementLength {
        public enum LengthUnit {Rem, Percent, Px}

        public enum SpacingUnit {
            larger = 20,
            large = 10,
            normal = 5,
            small = 3,
            smaller = 1,
            none = 0
        }

        private readonly double length;

        private readonly LengthUnit unit;
        public bool FitContentWidth { get; set; }

        public static ElementLength FromSpaceUnit(SpacingUnit unit) {
            // Example: larger is 20, and 20 / 10 gives 2, which renders as 2rem; small gives
            // 0.3rem and none gives 0rem.
            return new ElementLength((double)unit / 10);
        }

        /// <summary>
        /// Leaves length at 0 and unit at Rem, the enum's first member, so the result renders as
        /// 0rem unless FitContentWidth is set.
        /// </summary>
        public ElementLength() {
        }

        [Obsolete("Use SpacingUnit instead of double when possible")]
        public ElementLength(double length) : this(length, LengthUnit.Rem) {
        }

        /// <summary>
        /// A temporary ElementLength is built only to read its length, and the unit here is always
        /// Rem.
        /// </summary>
        public ElementLength(SpacingUnit unit) : this(FromSpaceUnit(unit).length, LengthUnit.Rem) {
        }

        [Obsolete("Use SpacingUnit instead of double when possible")]
        public ElementLength(double length, LengthUnit unit) {
            this.length = length;
            this.unit = unit;
        }

        private double _getLength() {
            return length;
        }

        private LengthUnit _getUnit() {
            return unit;
        }

        private string _constructProperty() {
            // Checked first, so while this flag is set the stored unit and length are ignored.
            if (FitContentWidth) return "fit-content";
            var unit = "";

            switch (_getUnit()) {
                case LengthUnit.Rem:
                    unit = "rem";
                    break;
                case LengthUnit.Percent:
                    unit = "%";
                    break;
                case LengthUnit.Px:
                    unit = "px";
                    break;
            }

            var length = _getLength();
            // Formatted with the invariant culture, so 0.5 rem renders as "0.5rem".
            return length.ToString(System.Globalization.CultureInfo.InvariantCulture) + unit;
        }

        public override string ToString() {
            return _constructProperty();
        }

        /// <summary>
        /// Full width, rendered as 100%.
        /// </summary>
        public static ElementLength Fit() {
            return new ElementLength(100, LengthUnit.Percent);
        }

        public static ElementLength FitContent() {
            return new ElementLength {
                FitContentWidth = true
            };
        }
    }
}
