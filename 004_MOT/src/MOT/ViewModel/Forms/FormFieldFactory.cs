using MOT.Communication.Datatypes.Form;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms
{
    /// <summary>
    /// Field view models for the fields of a form screen and the cells of a form table, made by
    /// the application's form factory (MlFormFactory, which picks the class from the field type).
    /// </summary>
    public static class FormFieldFactory
    {
        public static UIFieldBase Create(IFormField field)
        {
            return MLApplication.MLInstance.FormFactory.CreateUiField(field);
        }

        public static UIFieldBase CreateForTable(IFormField field)
        {
            return Create(field);
        }

        /// <summary>
        /// A read-only cell is hidden while it holds no value.
        /// </summary>
        public static void SetHideOnReaOnlyEmpty(IFormField field)
        {
            if (field != null && field.ReadOnly)
            {
                field.HideEmpty = true;
            }
        }
    }
}
