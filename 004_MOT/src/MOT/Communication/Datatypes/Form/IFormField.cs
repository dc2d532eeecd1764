using System;

using MOT.Managers.Form;

namespace MOT.Communication.Datatypes.Form
{
	public interface IFormField
	{
		string Codetype { get; set; }
		object DefaultValue { get; set; }
		object DefaultValue2 { get; set; }
		object DataValue { get; set; }
		string Descriptor { get; set; }
		string FieldName { get; set; }
		string Property { get; set; }
        string FieldType { get; set; }
		bool Hidden { get; set; }
		string TextColor { get; set; }

		void Reset();
		int Id { get; set; }
		string Label { get; set; }

		bool HideLabel { get; set; }

        bool HideEmpty { get; set; }

		bool Mandatory { get; set; }

		string Mark { get; set; }

		string DictionaryKey { get; set; }

		string Mastertype { get; set; }

        int? MaxLength { get; set; }

        decimal? NumericMax { get; set; }

        decimal? NumericMin { get; set; }

		bool ReadOnly { get; set; }

		string RegExp { get; set; }
		string SubmitRegExp { get; set; }
		object SubmitValue { get; set; }
		bool Changed { get; set; }
		bool TransientValue { get; set; }
		string CustomControlType { get; set; }
		/// <summary>
		/// CustomControl general parameter.
		/// Can be used for <i>IMultiStepAction implementation</i> or <i>form parameter</i>.
		/// </summary>
		string Parameters { get; set; }

        string GetScript(string scriptType);

        /// <summary>
        /// ColNum - number of 1st column.
        /// For single col (under-one-another) fields - set colNum 0 and colSpan 2.
        /// For ordinary stub+editctrl set 0 and 1.       
        /// </summary>
        int Col { get; set; }

        /// <summary>
        /// Number of columns of this field spans. Can be null. produces <code>"grid-column: " + Col + " / span " + Colspan + ";"</code>, if null not set
        /// </summary>
        int? Colspan { get; set; }

        /// <summary>
        /// Row number of this field.
        /// </summary>
        int Row { get; set; }

        /// <summary>
        /// Number of rows this field spans. Can be null. produces <code>"grid-row: " + Row + " / span " + Rowspan + ";"</code>, if null not set
        /// </summary>
        int? Rowspan { get; set; }

        string Watermark { get; set; }
        int SortSeq { get; set; }
        bool Nullable { get; set; }
        bool Writable { get; set; }

        // data has been input
        bool IsDataChanged { get; }

        // field annotated with '[EditableField]' or similar
        bool IsEditable { get; }

        // validated
        bool IsValid { get; set; }

        FormFieldType Type { get; }

        /// <summary>
        /// Prefilling by another property from same or previous form.
        /// If preloadField is from forms on other forms MUST BE READONLY!
        /// </summary>
        long? PreloadFieldId { get; }

        string HelpText { get; set; }
	}
}
