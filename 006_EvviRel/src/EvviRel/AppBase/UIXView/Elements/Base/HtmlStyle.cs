/*
 * Holds one CSS declaration as a style kind plus a raw value. ToString turns it into "property:
 * value" text. The static helpers build border declarations from ElementLength spacing units,
 * converting each unit with ElementLength.FromSpaceUnit. Values are stored as given and not
 * checked against the chosen property.
 */
using EvviRel.AppBase.UIXView.Elements.Styles;

namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents an abstract html style like background-color: red or display: hidden
	/// </summary>
	public class HtmlStyle {
		public enum HtmlStyleType {
			none,
			background,
			border,
			borderStyle,
			borderWidth,
			borderRadius,
			color,
			display,
			fontSize,
			position,
			left,
			right,
			top,
			zIndex,
			whiteSpace,
			textOverflow
		}

		private HtmlStyleType key;

		public HtmlStyleType Key { get => key; set => key = value; }

		private string value;

		public string Value { get => this.value; set => this.value = value; }

		public HtmlStyle(HtmlStyleType key, string value) {
			Key = key;
			Value = value;
		}

		public override string ToString() {
			// Maps each enum member to its CSS property name. background becomes background-color
			// rather than the background shorthand. none, and any value not listed here, yield an
			// empty string instead of a declaration.
			switch (Key) {
				case HtmlStyleType.none: return "";
				case HtmlStyleType.background: return "background-color: " + Value;
				case HtmlStyleType.border: return "border: " + Value;
				case HtmlStyleType.borderStyle: return "border-style: " + Value;
				case HtmlStyleType.borderWidth: return "border-width: " + Value;
				case HtmlStyleType.borderRadius: return "border-radius: " + Value;
				case HtmlStyleType.color: return "color: " + Value;
				case HtmlStyleType.display: return "display: " + Value;
				case HtmlStyleType.fontSize: return "font-size: " + Value;
				case HtmlStyleType.position: return "position: " + Value;
				case HtmlStyleType.left: return "left: " + Value;
				case HtmlStyleType.right: return "right: " + Value;
				case HtmlStyleType.top: return "top: " + Value;
				case HtmlStyleType.zIndex: return "z-index: " + Value;
				case HtmlStyleType.whiteSpace: return "white-space: " + Value;
				case HtmlStyleType.textOverflow: return "text-overflow: " + Value;
				default: return "";
			}
		}

		// border-width: 1px 1px 1px 1px

		public static HtmlStyle BorderSolid() {
			return new HtmlStyle(HtmlStyleType.borderStyle, "solid");
		}

		public static HtmlStyle BorderWidth(ElementLength.SpacingUnit u) {
			// Applies one unit to all four sides. For example, a unit that converts to "1px" gives
			// "border-width: 1px 1px 1px 1px".
			return BorderWidth(u, u, u, u);
		}

		public static HtmlStyle BorderWidth(ElementLength.SpacingUnit top, ElementLength.SpacingUnit right, ElementLength.SpacingUnit bottom, ElementLength.SpacingUnit left) {
			// The arguments follow the CSS shorthand order of top, right, bottom, left. The four
			// converted lengths are joined with single spaces.
			return new HtmlStyle(HtmlStyleType.borderWidth, $"{ElementLength.FromSpaceUnit(top)} {ElementLength.FromSpaceUnit(right)} {ElementLength.FromSpaceUnit(bottom)} {ElementLength.FromSpaceUnit(left)}");
		}

		// border-radius: 3px

		public static HtmlStyle BorderRadius(ElementLength.SpacingUnit radius) {
			// Produces a single converted length, so every corner gets the same radius.
			return new HtmlStyle(HtmlStyleType.borderRadius, $"{ElementLength.FromSpaceUnit(radius)}");
		}
	}
}
