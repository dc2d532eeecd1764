/*
 * Callback type that hands over the ComboInfo instance itself and returns nothing.
 */
namespace MOT.ViewModel.Utility
{
    public delegate void UpdateSelectedEntryHandler(ComboInfo self);
}
