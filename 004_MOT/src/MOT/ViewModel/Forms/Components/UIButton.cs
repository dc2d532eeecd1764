namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Button of a form: it holds no input (the factory gives it the value "none"); a click runs
    /// its OnChange script (UIScreen.ButtonClicked).
    /// </summary>
    public class UIButton : UIFieldBase
    {
        public override bool IsValid()
        {
            return !ForceInvalid;
        }
    }
}
