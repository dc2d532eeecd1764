using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.WebView;

namespace EvviRel.AppBase.X
{
    /// <summary>
    ///     Main component for X
    /// </summary>
    public class XApplication
    {
        /// <summary>
        /// Lazily created on first read of Instance; a subclass can replace it through the
        /// protected setter before that read.
        /// </summary>
        private static XApplication _instance;

        public static XApplication Instance
        {
            get => GetInstance();
            protected set => _instance = value;
        }

        private static XApplication GetInstance()
        {
            // Not synchronized, so two threads reading Instance for the first time at once could
            // each create an instance.
            if (_instance == null) _instance = new XApplication();

            return _instance;
        }

        /// <summary>
        ///     Clears/ Deletes the navigation stack
        /// </summary>
        public void ClearNavigation()
        {
            MApplication.Instance.Platform.ClearNavigation();
        }

        /// <summary>
        ///     Set the screen to show
        /// </summary>
        /// <param name="screen">the screen to be shown with view model in the subjacent call</param>
        /// <param name="type">the navigation type of this new screen</param>
        public virtual void NavigateTo(XScreen screen, NavigationType type = NavigationType.Back)
        {
            MApplication.Instance.Platform.SetScreen(screen, type);
        }

        /// <summary>
        ///     Shows a Dialog; the dialog will be mapped to the view model if viewModel is not null
        /// </summary>
        public XDialog NavigateToDialog(XDialog dialog, XViewModel xViewModel)
        {
            if (xViewModel != null) MapDialogToModel(dialog, xViewModel);

            MApplication.Instance.Platform.ShowDialog(dialog);

            return dialog;
        }

        /// <summary>
        /// One wrapper per view model; the list order is the order dialogs were mapped, so the last
        /// entry is the most recently mapped dialog.
        /// </summary>
        private List<ModelDialogWrapper> mapper = new List<ModelDialogWrapper>();

        public ModelDialogWrapper GetLastDialogWrapper()
        {
            return mapper.LastOrDefault();
        }

        /// <summary>
        ///     Checks if dialog is showing 
        /// </summary>
        /// <param name="dialog">the dialog to check</param>
        /// <param name="xViewModel">the model to check</param>
        public bool IsDialogShowing(XDialog dialog, XViewModel xViewModel)
        {
            // Matches by the web-view stack mark only; the view model argument is not used, and
            // any mapped dialog with the same mark counts as showing.
            var dialogInShow =
                mapper.FirstOrDefault(a => a.GetDialog().Proxy.WebViewHandler.StackMark == dialog.Proxy.WebViewHandler.StackMark);

            return dialogInShow != null;
        }

        protected void MapDialogToModel(XDialog dialog, XViewModel xViewModel)
        {
            // Drops entries whose model or dialog is gone before adding, so stale wrappers do not
            // pile up.
            CleanMapDialogToModel();

            // Remapping a view model replaces its previous dialog entry, keeping at most one
            // dialog per model.
            mapper.RemoveAll(a => ReferenceEquals(a.GetModel(), xViewModel));

            mapper.Add(new ModelDialogWrapper(xViewModel, dialog));
        }

        /// <summary>
        ///     Clean up, removes all dialogs without model, stays open but does not react to actions.
        /// </summary>
        public void CleanMapDialogToModel()
        {
            mapper.RemoveAll(a => a.GetModel() is null || a.GetDialog() is null);
        }

        /// <summary>
        ///     Check if dialog has same react stack marker given
        /// </summary>
        /// <param name="marker">vm marker</param>
        public bool HasDialogByStackMarker(string marker)
        {
            // Every hop is null-conditional, so wrappers with a missing dialog, proxy or handler
            // simply do not match rather than throw.
            bool predicate(ModelDialogWrapper a)
            {
                return a?.GetDialog()?.Proxy?.WebViewHandler?.StackMark == marker;
            }

            return mapper?.FirstOrDefault(predicate) != null;
        }

        /// <summary>
        ///     Closes the dialog bind to the given model and disposes it;
        ///     no effect if dialog is not open/ bind to no model.
        /// </summary>
        /// <param name="xViewModel">Model linked to dialog</param>
        /// <param name="invalidated">If view model should be invalidated or not</param>
        public void CloseDialog(XViewModel xViewModel, bool invalidated = false)
        {
            // The dialog is closed before the view model is disposed, so the hide still runs while
            // the model is intact. The model is disposed even when it had no mapped dialog.
            CloseDialogOfModel(xViewModel, invalidated);
            xViewModel.Dispose();
        }

        /// <summary>
        /// Closes last opened dialog
        /// </summary>
        /// <param name="invalidated">If view model should be invalidated or not</param>
        public void CloseLastOpenDialog(bool invalidated = false)
        {
            var lastDialog = mapper?.LastOrDefault();
            if (lastDialog is null) return;
            CloseLastDialog(lastDialog, invalidated);
        }

        /// <summary>
        ///     Closes the dialog bind to the given model; no effect if dialog is not open/ bind to no model.
        /// </summary>
        /// <param name="xViewModel">Model linked to dialog</param>
        /// <param name="invalidated">If view model should be invalidated or not</param>
        public void HideDialogWithoutDispose(XViewModel xViewModel, bool invalidated = false)
        {
            // Unlike CloseDialog, the proxy is hidden but not disposed, yet the mapping is still
            // removed, so the dialog can no longer be found through this class.
            var mdw = mapper.FirstOrDefault(a => ReferenceEquals(a.GetModel(), xViewModel));

            if (mdw == null) return;

            var dialog = mdw.GetDialog().Proxy;
            dialog?.Hide(invalidated);

            // Removes every entry for this model, not just the one found.
            mapper.RemoveAll(a => ReferenceEquals(a.GetModel(), mdw.GetModel()));
        }

        public void CloseDialogWithoutVMDispose(XViewModel xViewModel, bool invalidated = false)
        {
            CloseDialogOfModel(xViewModel, invalidated);
        }

        private void CloseDialogOfModel(XViewModel xViewModel, bool invalidated = false)
        {
            var mdw = mapper.FirstOrDefault(c => ReferenceEquals(c.GetModel(), xViewModel));

            if (mdw == null) return;

            CloseLastDialog(mdw, invalidated);
        }

        /// <summary>
        /// Closes any given wrapper, not only the last one; the name reflects its use from
        /// CloseLastOpenDialog.
        /// </summary>
        private void CloseLastDialog(ModelDialogWrapper wrapper, bool invalidated = false)
        {
            var dialog = wrapper.GetDialog().Proxy;

            if (dialog != null)
            {
                dialog.Hide(invalidated);
                dialog.Dispose();
            }

            // The mapping is removed even when the proxy is null, so a broken entry is still
            // cleared.
            mapper.RemoveAll(c => ReferenceEquals(c.GetModel(), wrapper.GetModel()));
        }

        /// <summary>
        ///     When a postpone dialog is resumed
        /// </summary>
        public void ResumePendingDialog()
        {
            // Deferred to the UI thread, so the mapping state read by Resumed is the one at
            // execution time, not at call time.
            MApplication.Instance.PostponeExecuteInUI(Resumed);
        }

        private void Resumed()
        {
            // Only the most recently mapped dialog is shown again; earlier ones stay as they are.
            var mdw = mapper.LastOrDefault();
            if (mdw == null) return;

            var dialog = mdw.GetDialog().Proxy;

            if (dialog != null) dialog.Show();
        }

        /// <summary>
        ///     Closes all dialogs with specified  Type given.
        /// </summary>
        /// <param name="type">Type of the vm opened in dialog</param>
        /// <param name="invalidated">If view model of vm to close should be invalidated or not</param>
        public void CloseAllDialogsByType(Type type, bool invalidated = false)
        {
            // Matches are collected first and removed after the loop, because removing from mapper
            // inside ForEach would fail while the list is being enumerated.
            var c = new List<ModelDialogWrapper>();

            mapper.ForEach(a =>
            {
                var dialog = a.GetDialog().Proxy;

                if (dialog is null) return;

                // Compares simple type names only, so types with the same name in different
                // namespaces also match, and subclasses do not.
                if (dialog.WebViewHandler.ViewModel.GetType().Name == type.Name)
                {
                    dialog.Hide(invalidated);
                    dialog.Dispose();
                    c.Add(a);
                }
            });

            mapper.RemoveAll(w => c.Contains(w));
        }

        public virtual void BackToPreviousScreen()
        {
            MApplication.Instance.Platform.BackToPreviousScreen();
        }

        public virtual void ManualBackPressed()
        {
            MApplication.Instance.Platform.NavigationHandler.ManualBack();
        }

        public virtual void BackToPreviousScreen(string ScreenID)
        {
            MApplication.Instance.Platform.BackToPreviousScreen(ScreenID);
        }

        /// <summary>
        /// skipCurrent leaves the current screen out of the search; backRootIfNotFound goes back to
        /// the root screen when no screen carries the marker. The platform's IPlatform method has
        /// neither, so these go to its NavigationHandler, as ManualBackPressed does.
        /// </summary>
        public virtual void BackToPreviousMarker(string marker, bool notifyActivation = true, Action onBackCompleted = null, bool doValidation = true,
            bool skipCurrent = false, bool backRootIfNotFound = false)
        {
            if (skipCurrent || backRootIfNotFound)
                MApplication.Instance.Platform.NavigationHandler.BackToPreviousMarker(marker, notifyActivation, onBackCompleted, doValidation, skipCurrent, backRootIfNotFound);
            else
                MApplication.Instance.Platform.BackToPreviousMarker(marker, notifyActivation, onBackCompleted, doValidation);
        }

        public virtual void BackToFirstScreenModel(XViewModel model, bool notifyActivation = true, Action onBackCompleted = null, bool doValidation = true,
            bool skipCurrent = false)
        {
            // Passes false as the extra flag to select the first matching screen; the overload
            // below leaves it at its default for the last one.
            if (skipCurrent)
                MApplication.Instance.Platform.NavigationHandler.BackToPreviousScreenModel(model, notifyActivation, onBackCompleted, doValidation, false, true);
            else
                MApplication.Instance.Platform.BackToPreviousScreenModel(model, notifyActivation, onBackCompleted, doValidation, false);
        }

        public virtual void BackToLastScreenModel(XViewModel model, bool notifyActivation = true, Action onBackCompleted = null, bool doValidation = true)
        {
            MApplication.Instance.Platform.BackToPreviousScreenModel(model, notifyActivation, onBackCompleted, doValidation);
        }

        public bool HasScreenByID(string ScreenID)
        {
            return MApplication.Instance.Platform.HasScreenByID(ScreenID);
        }

        public bool HasScreenByStackMarker(string marker)
        {
            return MApplication.Instance.Platform.HasScreenByStackMarker(marker);
        }

        public XScreen CurrentScreen => MApplication.Instance.Platform.CurrentScreen;

        private XMenuScreen menu;
        public XMenuScreen MenuScreen => menu;

        public void SetMainMenu(XMenuScreen screen, XViewModel xViewModel)
        {
            // The menu is kept locally so MenuScreen returns it without asking the platform. The
            // view model argument is not used.
            menu = screen;
            MApplication.Instance.Platform.SetMainMenu(screen);
        }

        public void ToggleMainMenuVisibility()
        {
            MApplication.Instance.Platform.ToggleMainMenuVisibility();
        }

        public XScreen CurrentXScreen => MApplication.Instance.Platform.CurrentScreen;
    }
}

/// <summary>
/// Not used by the code shown here.
/// </summary>
internal class ModelDialogTypeInfo
{
    public Type modelType { get; set; }
    public Type dialogType { get; set; }
    public string stackMarker { get; set; }
}
