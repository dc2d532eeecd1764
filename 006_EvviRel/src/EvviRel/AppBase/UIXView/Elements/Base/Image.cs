namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents an image on the a website/app
	/// </summary>
	public class Image : BaseElement {
		private string src;

		/// <summary>
		/// The protocol relative or absolute url to the image
		/// </summary>
		public string Src {
			get => src;
			set => src = value;
		}

		/// <summary>
		/// Src may stay null when no URL is given.
		/// </summary>
		public Image(string src = null) {
			Src = src;
		}
	}
}
