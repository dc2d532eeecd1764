namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Check box: the value is "true" or "false"; a mandatory check box must be checked.
    /// </summary>
    public class UICheckboxField : UIFieldBase
    {
        public bool Checked
        {
            get { return Value is bool b ? b : bool.TryParse(ValueStr, out var c) && c; }
            set
            {
                Value = value ? "true" : "false";
                OnPropertyChanged(nameof(Checked));
            }
        }

        public override bool IsValid()
        {
            if (ForceInvalid)
                return false;
            return !Mandatory || Checked;
        }
    }
}
