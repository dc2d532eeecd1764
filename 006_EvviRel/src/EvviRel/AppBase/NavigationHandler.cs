/*
 * Exposes navigation operations by forwarding each one to a ScreenStack. Most calls that change
 * the stack, such as setting screens, going back or closing dialogs, then call
 * DisposePendingScreens. ClearNavigation, ShowDialog and ResumePendingDialog forward without
 * making that call. ManualBack first lets the current screen handle the back action before falling
 * back to the platform.
 */
namespace EvviRel.AppBase
{
    public class NavigationHandler
    {
        public ScreenStack ScreenStack { get; set; }

        public NavigationHandler()
        {
            // Each handler starts with its own stack, but the public setter allows it to be
            // replaced.
            ScreenStack = new ScreenStack();
        }

        public void ClearNavigation()
        {
            ScreenStack.ClearScreenList();
        }

        /// <summary>
        /// When no navigation type is given, Back is used.
        /// </summary>
        public void SetScreen(EvviRel.AppBase.X.XScreen screen, EvviRel.AppBase.Gui.NavigationType type = EvviRel.AppBase.Gui.NavigationType.Back)
        {
            ScreenStack.SetScreen(screen, type);
            ScreenStack.DisposePendingScreens();
        }

        public void SetMainMenu(EvviRel.AppBase.X.XMenuScreen menu)
        {
            ScreenStack.MainMenu = menu;
            ScreenStack.DisposePendingScreens();
        }

        /// <summary>
        /// An empty stack, or a null one, makes this method a no-op.
        /// </summary>
        public void ManualBack()
        {
            var current = ScreenStack?.Last;
            if (current == null)
            {
                return;
            }

            // A ManualBack callback that returns true means the screen handled the back action
            // itself. A missing callback, or one that returns false, leads to the platform's back
            // navigation instead.
            if (current.ManualBack == null || !current.ManualBack.Invoke())
            {
                // Nothing happens here if MApplication.Instance or its Platform is null.
                MApplication.Instance?.Platform?.BackToPreviousScreen();
            }
        }

        public void BackToPreviousScreen()
        {
            ScreenStack.Back();
            ScreenStack.DisposePendingScreens();
        }

        public void BackToPreviousScreen(string ScreenID, bool notifyActivation = true)
        {
            ScreenStack.Back(ScreenID, notifyActivation);
            ScreenStack.DisposePendingScreens();
        }

        public void BackToPreviousMarker(string marker, bool notifyActivation = true, System.Action onBackCompleted = null, bool doValidation = true,
            bool skipCurrent = false, bool backRootIfNotFound = false)
        {
            ScreenStack.BackToMarker(marker, notifyActivation, onBackCompleted, doValidation, skipCurrent, backRootIfNotFound);
            ScreenStack.DisposePendingScreens();
        }

        /// <summary>
        /// Calls the same BackToMarker as BackToPreviousMarker, but omits skipCurrent and
        /// backRootIfNotFound, so those take BackToMarker's own defaults.
        /// </summary>
        public void BackToPreviousMarkerAsync(string marker, bool notifyActivation = true, System.Action onBackCompleted = null, bool doValidation = true)
        {
            ScreenStack.BackToMarker(marker, notifyActivation, onBackCompleted, doValidation);
            ScreenStack.DisposePendingScreens();
        }

        public void BackToPreviousScreenModel(EvviRel.AppBase.X.XViewModel model, bool notifyActivation = true, System.Action onBackCompleted = null, bool doValidation = true, bool lastInstack = false,
            bool skipCurrent = false)
        {
            ScreenStack.BackToScreenModel(model, notifyActivation, onBackCompleted, doValidation, lastInstack, skipCurrent);
            ScreenStack.DisposePendingScreens();
        }

        public bool HasScreenByID(string ScreenID)
        {
            return ScreenStack.ContainsScreenId(ScreenID);
        }

        public bool HasScreenByStackMarker(string marker)
        {
            return ScreenStack.ContainsScreenMarker(marker);
        }

        /// <summary>
        /// Returns the same last entry that ManualBack inspects.
        /// </summary>
        public EvviRel.AppBase.X.XScreen CurrentScreen
        {
            get { return ScreenStack.Last; }
        }

        public void ShowDialog(EvviRel.AppBase.X.XDialog dlg)
        {
            // Unlike CloseDialog, this does not call DisposePendingScreens afterwards.
            ScreenStack.ShowDialog(dlg);
        }




        public void CloseDialog(EvviRel.AppBase.X.XDialog dlg)
        {
            ScreenStack.CloseDialog(dlg);
            ScreenStack.DisposePendingScreens();
        }


        public void ResumePendingDialog()
        {
            ScreenStack.ResumePendingDialog();
        }

    }
}
