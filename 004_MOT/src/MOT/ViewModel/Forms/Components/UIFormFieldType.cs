namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// The field types a form page can show, named as the field definitions name them
    /// (FormFieldType.Name); the templates pick fields by these names.
    /// </summary>
    public enum UIFormFieldType
    {
        Label,
        Title,
        TitleArea,
        Text,
        Textbox,
        Numeric,
        Date,
        Datetime,
        Combobox,
        ComboWithText,
        Checkbox,
        CheckboxText,
        Checklist,
        ChecklistArea,
        EntityPicker,
        CodePicker,
        Url,
        Phone,
        Picture,
        Pictures,
        Attachments,
        Button,
        IncidentRel,
        Money,
        RichTextArea,
        WordTextArea,
        TimeSpan,
        CascadeCombo,
        Barcode,
        Custom,
        StaticPicture,
        Location,
        ColumnBreak,
        Plugin,
        LovRadioGroup
    }
}
