using EvviRel.AppBase.Model;

namespace MOT.ViewModel.Forms.Components
{
    /// <summary>One entry of a check list: its code, its text and whether it is checked.</summary>
    public class CheckboxItem : BindableBase
    {
        private bool _checked;

        public string Code { get; set; }
        public string Text { get; set; }

        public bool Checked
        {
            get { return _checked; }
            set { SetProperty(ref _checked, value); }
        }
    }
}
