namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents a translatable string
	/// </summary>
	public class NlsString {
		/// <summary>
		/// Translation- , nls- key
		/// </summary>
		private string key;

		/// <summary>
		/// Default value if theres no translation
		/// </summary>
		private string defaultValue;

		public string Key {
			get => key;
			set => key = value;
		}

		public string DefaultValue {
			get => defaultValue;
			set => defaultValue = value;
		}

		/// <summary>
		///  Nothingsgoing string
		/// </summary>
		public NlsString() {
		}

		/// <summary>
		/// Both values are needed for rendering; see ToNLSFormat.
		/// </summary>
		public NlsString(string key, string dafault) {
			this.Key = key;
			this.DefaultValue = dafault;
		}

		public override string ToString() {
			return ToNLSFormat();
		}

		public string ToNLSFormat() {
			// If either key or default is null or empty, nothing is rendered.
			if (string.IsNullOrEmpty(this.Key) || string.IsNullOrEmpty(this.DefaultValue)) {
				return string.Empty;
			}
			// Example: key "k" and default "d" give nls("k","d"). Quotes inside the values are
			// inserted unchanged.
			return $"nls(\"{ this.Key }\",\"{ this.DefaultValue }\")";
		}
	}
}
