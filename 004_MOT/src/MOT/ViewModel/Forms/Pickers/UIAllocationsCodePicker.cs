/*
 * Picker whose pick opens the zip/city search and stores the chosen zip code as the value, whose
 * delete clears it, and whose display text is the plain value string.
 */
namespace MOT.ViewModel.Forms.Pickers
{
    using MOT.Managers;
    using MOT.ViewModel.Forms.Components;

    public class UIAllocationsCodePicker : UICodePicker
    {
        public const string AllocationsDescriptor = "AllocationsUnitDescriptor";
        
        protected override void OnDelete()
        {
            Value = string.Empty;
        }

        protected override void OnPick()
        {
            ZipCityManager.Instance.OpenZipCitySearchVm((zc => { Value = zc.ZipCode; }), ViewStackmark);
        }

        protected override string _toReadableStr()
        {
            return ValueStr;
        }
    }
}
