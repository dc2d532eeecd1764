/*
 * A BaseInputField carrying a row count that defaults to four. Its constructor is marked obsolete
 * in favour of InputField.
 */
using System;

namespace EvviRel.AppBase.UIXView.Elements.Base {
	/// <summary>
	/// Represents a HTML-Textarea Field
	/// </summary>
	public class TextareaField : BaseInputField {
		private int rows = 4;

		public int Rows { get => rows; set => rows = value; }

		[Obsolete("Use InputField with isTextArea set!!")]
		public TextareaField() {
		}
	}
}
