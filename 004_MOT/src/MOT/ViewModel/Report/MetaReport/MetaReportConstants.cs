namespace MOT.ViewModel.Report.MetaReport
{
    /// <summary>
    /// Predefined fields name in MetaReport.
    /// </summary>
    public static class MetaReportConstants
    {
        /// <summary>
        /// Field: Checkbox.
        /// </summary>
        public const string Checkbox = "CHECKBOX";

        /// <summary>
        /// Field: Combobox.
        /// </summary>
        public const string Combobox = "COMBOBOX";

        /// <summary>
        /// Field: Date.
        /// </summary>
        public const string Date = "DATE";

        /// <summary>
        /// Field: Label.
        /// </summary>
        public const string Label = "LABEL";       

        /// <summary>
        /// Field: Link.
        /// </summary>
        public const string Link = "LINK";

        /// <summary>
        /// Field: Numeric.
        /// </summary>
        public const string Numeric = "NUMERIC";

        /// <summary>
        /// Field: Text.
        /// </summary>
        public const string Text = "TEXT";

        /// <summary>
        /// Field: TextWithCombo.
        /// </summary>
        public const string TextWithCombo = "COMBOWTEXT";

        /// <summary>
        /// Field: TextWithTreeStateCheckbox.
        /// </summary>
        public const string TextWithTreeStateCheckbox = "3CHECKBOXWTEXT";

        /// <summary>
        /// Field: TwoStateCheckbox.
        /// </summary>
        public const string TwoStateCheckbox = "2CHECKBOX";

        /// <summary>
        /// Field: TriStateCheckbox.
        /// </summary>
        public const string TriStateCheckbox = "3CHECKBOX";

        /// <summary>
        /// Field: NumericCombo.
        /// </summary>
        public const string NumericCombo = "NUMERIC_COMBO"; 

        /// <summary>
        /// Field: Url.
        /// </summary>
        public const string Url = "URL";

        /// <summary>
        /// Field: Numericref.
        /// </summary>
        public const string Numericref = "NUMERICREF";

        /// <summary>
        /// Field: WorkTime.
        /// </summary>
        public const string WorkTime = "WORK_TIME";

        /// <summary>
        /// Field: WorkTimeRemote.
        /// </summary>
        public const string WorkTimeRemote = "WORK_TIME_REMOTE";

        /// <summary>
        /// Field: WorkTimeOnsite.
        /// </summary>
        public const string WorkTimeOnsite = "WORK_TIME_ONSITE";

        /// <summary>
        /// Field: TravelTime.
        /// </summary>
        public const string TravelTime = "TRAVEL_TIME";

        /// <summary>
        /// Field: TextArea.
        /// </summary>
        public const string TextArea = "TEXT_AREA";

        /// <summary>
        /// Field: TextAreaS.
        /// </summary>
        public const string TextAreaS = "TEXT_AREA_S";

        /// <summary>
        /// Field: TextAreaM.
        /// </summary>
        public const string TextAreaM = "TEXT_AREA_M";

        /// <summary>
        /// Field: TextAreaL.
        /// </summary>
        public const string TextAreaL = "TEXT_AREA_L";
      
        /// <summary>
        /// Field: Infobox.
        /// </summary>
        public const string Infobox = "INFOBOX";

        /// <summary>
        /// Field: PrepTime.
        /// </summary>
        public const string PreparationTime = "PREPARATION_TIME";

        /// <summary>
        /// Field: TextHidden.
        /// </summary>
        public const string TextHidden = "TEXT_HIDDEN";

        /// <summary>
        /// Field: SqlCombobox.
        /// </summary>
        public const string SqlCombobox = "COMBOBOXSQL";

        /// <summary>
        /// Grouping types.
        /// </summary>
        public static class MetaReportGroupType
        {
            /// <summary>
            /// Group type names must match the strings used in the report templates.
            /// </summary>
            public const string None = "NONE";
            

            public const string Work = "WORK";


            public const string Notice = "NOTICE";


            public const string CheckList = "CHECKLIST";


            public const string IdcInfo = "IDC_INFO";


            public const string Time = "TIME";


            public const string Email = "EMAIL";


            public const string Material = "MATERIAL";
        }
    }
}
