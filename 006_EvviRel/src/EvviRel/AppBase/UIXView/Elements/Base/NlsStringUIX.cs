/*
 * Wraps an NlsString that is created only through Translate. Its text output is the wrapped
 * string's nls("key","default") form.
 */
namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents a translatable string
	/// </summary>
	public class NlsStringUIX {
		private readonly NlsString text;

		public NlsString Text {
			get => text;
		}


		public static NlsStringUIX Translate(string nlsKey, string nlsDefault) {
			return new NlsStringUIX(nlsKey, nlsDefault);
		}

		/// <summary>
		/// Being private, this constructor forces callers through Translate.
		/// </summary>
		private NlsStringUIX(string key, string defaultString) {
			this.text = new NlsString(key, defaultString);
		}

		public override string ToString() {
			return ToNLSFormat();
		}

		public string ToNLSFormat() {
			// Gives an empty string when either the key or the default is null or empty.
			return Text.ToNLSFormat();
		}
	}
}
