/*
 * View model that holds one UIScreen, set once in its constructor, for a screen to bind to.
 */
using EvviRel.AppBase.X;
using MOT.ViewModel.Forms.Components;

namespace MOT.ViewModel.Forms
{
    public class UIScreenViewModel : XViewModel
    {
        public UIScreen UIScreen { get; protected set; }
        public UIScreenViewModel(UIScreen uiScreen)
        {
            this.UIScreen = uiScreen;
        }
    }
}
