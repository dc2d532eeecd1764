using EvviRel.AppBase.Gui.Command;

namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Amount field: a numeric field shown with its currency (the "currency" entry of the field's
    /// parameters). The currency button runs the field's OnChange script like a button field.
    /// </summary>
    public class UIMoneyField : UINumericField
    {
        public RelayCommand ClickCmd { get; }

        public UIMoneyField()
        {
            ClickCmd = new RelayCommand(o => Screen?.ButtonClicked(Field?.FieldName));
        }

        public string CurrencyText => Parameters?["currency"]?.ToString() ?? string.Empty;
    }
}
