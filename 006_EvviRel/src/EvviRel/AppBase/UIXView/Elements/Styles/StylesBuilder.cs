/*
 * Static shortcuts that build padding and border styles from SpacingUnit values. The padding
 * helpers return an ElementPadding with the named sides set and the others at none, so for example
 * PaddingTop() renders "1rem 0rem 0rem 0rem". The border helpers return a list holding a solid
 * border style followed by a border width, with the unit placed in one of four side arguments or
 * used for the whole border.
 */
using System.Collections.Generic;
using EvviRel.AppBase.UIXView.Elements.Base;

namespace EvviRel.AppBase.UIXView.Elements.Styles {
    public static class StylesBuilder {
        public static ElementPadding PaddingTop(
            ElementLength.SpacingUnit unit = ElementLength.SpacingUnit.large
        ) {
            // Top comes first in the four-side order, so the default large renders "1rem 0rem 0rem
            // 0rem".
            return new ElementPadding(
                unit,
                ElementLength.SpacingUnit.none,
                ElementLength.SpacingUnit.none,
                ElementLength.SpacingUnit.none);
        }

        public static ElementPadding PaddingBottom(
            ElementLength.SpacingUnit unit = ElementLength.SpacingUnit.large
        ) {
            // The unit goes to the third slot, bottom: the default gives "0rem 0rem 1rem 0rem".
            return new ElementPadding(
                ElementLength.SpacingUnit.none,
                ElementLength.SpacingUnit.none,
                unit,
                ElementLength.SpacingUnit.none);
        }


        public static ElementPadding PaddingY(
            ElementLength.SpacingUnit unit = ElementLength.SpacingUnit.normal
        ) {
            // Two-value form: the unit goes to top and bottom and none to right and left, so the
            // default normal gives "0.5rem 0rem 0.5rem 0rem".
            return new ElementPadding(unit, ElementLength.SpacingUnit.none);
        }

        public static ElementPadding PaddingX(
            ElementLength.SpacingUnit unit = ElementLength.SpacingUnit.normal
        ) {
            // The mirror of PaddingY: none goes to top and bottom and the unit to right and left,
            // giving "0rem 0.5rem 0rem 0.5rem" by default.
            return new ElementPadding(ElementLength.SpacingUnit.none, unit);
        }

        public static ElementPadding PaddingXY(
            ElementLength.SpacingUnit y = ElementLength.SpacingUnit.normal,
            ElementLength.SpacingUnit x = ElementLength.SpacingUnit.normal
        ) {
            // y covers top and bottom and x covers right and left; the defaults render "0.5rem
            // 0.5rem 0.5rem 0.5rem".
            return new ElementPadding(y, x);
        }

        public static ElementPadding Padding(
            ElementLength.SpacingUnit unit = ElementLength.SpacingUnit.normal
        ) {
            // All four sides share one ElementLength, so the default renders 0.5rem on each side.
            return new ElementPadding(unit);
        }


        public static List<HtmlStyle> BorderBottom(
            ElementLength.SpacingUnit unit = ElementLength.SpacingUnit.smaller) {
            // The unit is the third of the four side arguments to BorderWidth, the same slot that
            // PaddingBottom gives to bottom.
            return new List<HtmlStyle> {
                HtmlStyle.BorderSolid(),
                HtmlStyle.BorderWidth(ElementLength.SpacingUnit.none, ElementLength.SpacingUnit.none, unit,
                    ElementLength.SpacingUnit.none)
            };
        }

        public static List<HtmlStyle> BorderTop(ElementLength.SpacingUnit unit = ElementLength.SpacingUnit.smaller) {
            // The unit is the first side argument, like PaddingTop's.
            return new List<HtmlStyle> {
                HtmlStyle.BorderSolid(),
                HtmlStyle.BorderWidth(unit, ElementLength.SpacingUnit.none, ElementLength.SpacingUnit.none,
                    ElementLength.SpacingUnit.none)
            };
        }

        public static List<HtmlStyle> BorderRight(ElementLength.SpacingUnit unit = ElementLength.SpacingUnit.smaller) {
            // The unit is the second side argument.
            return new List<HtmlStyle> {
                HtmlStyle.BorderSolid(),
                HtmlStyle.BorderWidth(ElementLength.SpacingUnit.none, unit, ElementLength.SpacingUnit.none,
                    ElementLength.SpacingUnit.none)
            };
        }

        public static List<HtmlStyle> BorderLeft(ElementLength.SpacingUnit unit = ElementLength.SpacingUnit.smaller) {
            // The unit is the fourth side argument.
            return new List<HtmlStyle> {
                HtmlStyle.BorderSolid(),
                HtmlStyle.BorderWidth(ElementLength.SpacingUnit.none, ElementLength.SpacingUnit.none,
                    ElementLength.SpacingUnit.none, unit)
            };
        }

        public static List<HtmlStyle> Border(bool radius = false) {
            // Without a radius the third entry is null, so the list always holds three items, and
            // callers that walk it must cope with a null item.
            return new List<HtmlStyle> {
                HtmlStyle.BorderSolid(),
                HtmlStyle.BorderWidth(ElementLength.SpacingUnit.smaller),
                radius ? HtmlStyle.BorderRadius(ElementLength.SpacingUnit.normal) : null
            };
        }
    }
}
