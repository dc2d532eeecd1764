/*
 * Picker with no behavior: pick and delete do nothing and its display text is always empty.
 */
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms.Pickers
{
    public class UIDefaultPicker : UIAbstractPicker
    {
        protected override void OnDelete()
        {
        }

        protected override void OnPick()
        {
        }

        protected override string _toReadableStr()
        {
            return string.Empty;
        }
    }
}
