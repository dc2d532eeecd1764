using EvviRel.AppBase;

namespace MOT.ViewModel.Forms.Components
{
    /// <summary>
    /// Picker of a code (rather than an entity): the pick opens a search; the screen that shows
    /// the form is where the search returns to.
    /// </summary>
    public abstract class UICodePicker : UIAbstractPicker
    {
        protected string ViewStackmark => MApplication.Instance.Platform?.CurrentScreen?.StackMarker;
    }
}
