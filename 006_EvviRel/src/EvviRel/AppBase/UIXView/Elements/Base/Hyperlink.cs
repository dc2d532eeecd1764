/*
 * A Label whose binding makes it act as a link. For tel and mailto it binds an href built from a
 * bound property. For url it binds a click handler. The displayed text falls back to the link
 * property when no text is given.
 */
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Elements.Composed;
using EvviRel.AppBase.Utils;

namespace EvviRel.AppBase.UIXView.Elements.Base {
	public class Hyperlink : Label {
		public enum HyperlinkType {
			tel, mailto, url
		}

		public Hyperlink() {
			SetBaseStyle();
			PropagateStyle();
		}

		public Hyperlink(HyperlinkType hType, string hProperty, string textProperty = null, IconType? iconProperty = null, bool onlyIcon = false) {
			// The base Label() constructor has already run and styled its default TextField, which
			// this constructor replaces below. Stop-bubble is added so the link's binding does not
			// pass the event to enclosing elements.
			LabelKOBind = BuildKOBinding(hType, hProperty).AddStopBubble(true);

			// With no text and onlyIcon false, the link shows its own property. For example,
			// ("Phone", null) displays Phone. With onlyIcon true, the empty text is passed on
			// unchanged.
			if (textProperty.IsNullOrEmpty()) {
				if (!onlyIcon) textProperty = hProperty;
			}

			TextField = new TextField(textProperty, TypographyUtility.TypographyStyle.Paragraph);

			// A given icon is placed after the text.
			if (iconProperty.HasValue) {
				Icon = new Icon(iconProperty.Value);
				IconPosition = PositionEnum.trailing;
			}
		}

		private static KODataBind BuildKOBinding(HyperlinkType HType, string HProp) {
			switch (HType) {
				case HyperlinkType.tel:
				case HyperlinkType.mailto: {
					// Gives an href binding such as "tel:" or "mailto:" followed by the property's value,
					// e.g. mailto with "Email" gives "'mailto:' + ko.unwrap(Email)".
					return KOBuilder.Attr(HtmlAttribute.HtmlAttributeType.href.ToString(), $"'{HType}:' + ko.unwrap({HProp})");
				}
				case HyperlinkType.url: {
					// The property name is wrapped in double quotes, so "Website" becomes
					// "Website" as a quoted string argument.
					return KOBuilder.Click($"\"{HProp}\"").AddStopBubble(true);
				}
			}
			// Reached only for values outside the three enum members.
			return null;
		}

		protected override void SetBaseStyle() {
			Style = TypographyUtility.TypographyStyle.Paragraph;
		}
	}
}
