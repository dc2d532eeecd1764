/*
 * Internal contract that exposes a settable MasterValue string.
 */
namespace MOT.ViewModel.Forms.Components
{
    internal interface IUIDetail
    {
        string MasterValue { get; set; }
    }
}
