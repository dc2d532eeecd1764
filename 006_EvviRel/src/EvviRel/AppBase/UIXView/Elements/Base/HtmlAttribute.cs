/*
 * Pairs an attribute kind from a fixed enum with a string value, and renders the pair as markup
 * text in the form name="value".
 */
namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents an abstract html attribute like type="date, book="true" etc.
	/// </summary>
	public class HtmlAttribute {
		public enum HtmlAttributeType {
			none,
			href,
			open,
			onclick,
			onkeypress,
			onload,
			onscroll,
			autocomplete,
			autocorrect,
			autocapitalize,
			spellcheck,
			name,
			id
		}

		private HtmlAttributeType attribute;

		public HtmlAttributeType Attribute { get => attribute; set => attribute = value; }

		private string value;

		public string Value { get => this.value; set => this.value = value; }

		public HtmlAttribute(HtmlAttributeType attribute, string value) {
			Attribute = attribute;
			Value = value;
		}

		public override string ToString() {
			// The enum member name is written as-is. For example, href with "#top" gives
			// href="#top", and a null Value gives href="".
			return $"{Attribute}=\"{Value}\"";
		}
	}
}
