using EvviRel.AppBase.UIXView.Elements.Styles;
using EvviRel.AppBase.UIXView.KOBinding;
using EvviRel.AppBase.UIXView.Renderers.standard;
using EvviRel.AppBase.UIXView.Elements.Composed;

namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents a Label with an icon and a string as text on a page
	/// </summary>
	public class Label : BaseElement, ITypographyStyle, IText, ITextualElement {
		private Icon icon;
		public Icon Icon { get => icon; set => icon = value; }

		private PositionEnum iconPosition;
		public PositionEnum IconPosition { get => iconPosition; set => iconPosition = value; }

		/// <summary>
		/// Replacing TextField drops any NoWrap, Ellipses, Style or binding set on the previous
		/// instance.
		/// </summary>
		public TextField TextField { get => textField; set => textField = value; }

		private TypographyUtility.TypographyStyle style;
		public TypographyUtility.TypographyStyle Style {
			get => style;
			set => style = value;
		}

		/// <summary>
		/// NoWrap and Ellipses are stored on TextField, not on the Label.
		/// </summary>
		public bool NoWrap {
			get => TextField.NoWrap;
			set => TextField.NoWrap = value;
		}

		public bool Ellipses {
			get => TextField.Ellipses;
			set => TextField.Ellipses = value;
		}

		/// <summary>
		/// Marked as an error so that callers must choose between LabelKOBind, for the label
		/// itself, and TextFieldKOBind, for the text.
		/// </summary>
		[System.Obsolete("Do not use!", true)]
		public new KODataBind KOBind {
			get => base.KOBind;
			set => base.KOBind = value;
		}

		public KODataBind LabelKOBind {
			get => base.KOBind;
			set => base.KOBind = value;
		}

		public KODataBind TextFieldKOBind {
			get => TextField.KOBind;
			set => TextField.KOBind = value;
		}

		/// <summary>
		/// The field initializer runs before any constructor body, so TextField is non-null when
		/// the constructors run.
		/// </summary>
		private TextField textField = new TextField();

		/// <summary>
		/// Empty with some properties adaption for needed look
		/// </summary>
		public Label() {
			Ellipses = true;
			NoWrap = true;
			// SetBaseStyle is virtual and runs from this constructor. A subclass override runs
			// before the subclass constructor body.
			SetBaseStyle();
			// Copies Style to TextField once only. Later changes to Style are not forwarded unless
			// this is called again.
			PropagateStyle();
		}

		/// <summary>
		/// Sets key- and default_value for multi language support
		/// </summary>
		public Label(NlsStringUIX title, TypographyUtility.TypographyStyle typographyStyle = TypographyUtility.TypographyStyle.ParagraphBold) {
			// This constructor and the one below replace TextField and never call SetBaseStyle.
			// The label's own Style keeps its enum default, and NoWrap is left unset.
			TextField = new TextField(title, typographyStyle) {
				Ellipses = true
			};
		}

		/// <summary>
		/// A bold paragraph label in the given text colour.
		/// </summary>
		public Label(NlsStringUIX title, TypographyColors color) : this(title) {
			TextField.Styles.Add(new HtmlStyle(HtmlStyle.HtmlStyleType.color, color.ToCss()));
		}

		/// <summary>
		/// Sets the binding for the string to display
		/// </summary>
		/// <param name="property">property to bind</param>
		/// <param name="style">the style of the label</param>
		public Label(string property, TypographyUtility.TypographyStyle style = TypographyUtility.TypographyStyle.ParagraphBold) {
			TextField = new TextField() {
				Style = style,
				Ellipses = true,
				KOBind = KOBuilder.Text(property)
			};
		}

		protected virtual void SetBaseStyle() {
			Style = TypographyUtility.TypographyStyle.ParagraphBold;
		}

		public void PropagateStyle() {
			TextField.Style = this.Style;
		}
	}
}
