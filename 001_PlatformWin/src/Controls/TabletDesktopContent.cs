/*
 * A panel that shows the navigation ScreenStack side by side. The main menu and each screen's
 * WinFrmXScreen content become child controls, which TabletDesktopContentLayoutEngine sizes and
 * shows or hides. The panel registers as a stack listener when built, and the callbacks that may
 * arrive off the UI thread are re-posted to the main form with BeginInvoke before they touch
 * controls. Child order carries meaning: index 0 is the newest screen, the menu sits at the
 * highest index, and the layout engine walks from the highest index down, placing items left to
 * right. After each change the main form is told that the content changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using EvviRel.AppBase.Gui;

using Platform_Win.X;
using System.Linq;
using EvviRel.AppBase.Log;
using EvviRel.AppBase;
using EvviRel.AppBase.X;
using Platform_Win.Controls;

namespace Platform_Win.Controls
{
    public class TabletDesktopContent : System.Windows.Forms.Panel, IScreenStackListener
    {
        protected TabletDesktopContentLayoutEngine? layoutEngine;

        public Control? MainMenu { get; set; }
        public TabletDesktopContent()
        {
            // Without a platform instance the panel is never registered and receives no stack
            // callbacks.
            if (WinPlatform.Instance != null)
            {
                WinPlatform.Instance.NavigationHandler.ScreenStack.AddScreenStackListener(this);
            }
        }

        public override LayoutEngine LayoutEngine
        {
            get
            {
                // Created lazily on first use; SetLayoutEngine can replace it at any time.
                if (layoutEngine is null)
                {
                    layoutEngine = new TabletDesktopContentLayoutEngine();
                }
                return layoutEngine;
            }
        }

        public void SetLayoutEngine(TabletDesktopContentLayoutEngine  le)
        {
            layoutEngine = le;
        }


        #region Management of IScreenStackListener

        public void Detach(ScreenStack stack)
        {
            Controls.Clear();
            this.PerformLayout();
        }

        public void Attach(ScreenStack stack)
        {
            ContentChanged(stack);
        }

        /// <summary>
        /// Clearing the cached size makes the next layout recompute widths and visibility even when
        /// the panel size has not changed.
        /// </summary>
        void IScreenStackListener.Invalidated(ScreenStack stack)
        {
            ((TabletDesktopContentLayoutEngine)LayoutEngine).ResetDimensions();
            this.PerformLayout();
        }

        /// <summary>
        /// Rebuilds from scratch: the menu first, then the screens in stack order. Each added
        /// screen is brought to the front, so the last stack entry ends at index 0 and is laid out
        /// rightmost.
        /// </summary>
        public void ContentChanged(ScreenStack stack)
        {
            Log.Logger.info("Tablet desktop received content changed");

            Controls.Clear();

            if(stack.MainMenu != null)
            {
                MenuAdded(stack.MainMenu);
            }

            for (int i = 0; i < stack.Count; i++)
            {
                AddScreen(stack[i]);
            }

            NotifyContentChangedToNavBar();
        }

        public void MenuAdded(ScreenStack stack, IXMenuScreen menu)
        {
            if (WinEventHandler.IsUiThread())
            {
                _MenuAdded(stack, menu);
                return;
            }

            // The call is posted asynchronously, so the menu appears only after this method has
            // returned.
            MainForm.Instance.BeginInvoke(
                    new System.Action(() =>
                    {
                        _MenuAdded(stack, menu);
                    })
                );
        }

        private void _MenuAdded(ScreenStack stack, IXMenuScreen menu)
        {
            Log.Logger.info("Tablet desktop received menu added");

            MenuAdded(menu);

            NotifyContentChangedToNavBar();
        }

        public void MenuRemoved(ScreenStack stack)
        {
            if (WinEventHandler.IsUiThread())
            {
                MenuRemoved();
                return;
            }

            MainForm.Instance.BeginInvoke(
                    new System.Action(() =>
                    {
                        MenuRemoved();
                    })
                );
        }

        public void ScreenAdded(ScreenStack stack, List<XScreen> screens)
        {
            // An empty list returns before any thread switch and without notifying the main form.
            if (!screens.Any())
            {
                return;
            }

            if (WinEventHandler.IsUiThread())
            {
                _ScreenAdded(stack, screens);
                return;
            }

            MainForm.Instance.BeginInvoke(
                    new System.Action(() =>
                    {
                        _ScreenAdded(stack, screens);
                    })
                );
        }

        private void _ScreenAdded(ScreenStack stack, List<XScreen> screens)
        {
            foreach (XScreen screen in screens)
            {
                Log.Logger.info("Added screen " + screen.Identifier);

                AddScreen(screen); 
            }

            NotifyContentChangedToNavBar();
        }

        public void ScreenRemoved(ScreenStack stack, List<XScreen> screens)
        {
            if (!screens.Any())
            {
                return;
            }

            if (WinEventHandler.IsUiThread())
            {
                _ScreenRemoved(stack, screens);
                return;
            }

            MainForm.Instance.BeginInvoke(
                    new System.Action(() =>
                    {
                        _ScreenRemoved(stack, screens);
                    })
                );
        }

        private void _ScreenRemoved(ScreenStack stack, List<XScreen> screens)
        {
            foreach (XScreen screen in screens)
            {
                Log.Logger.info("Removed screen " + screen.Identifier);

                RemoveScreen(screen);
            }

            NotifyContentChangedToNavBar();
        }

        /// <summary>
        /// The proxy must be a WinFrmXScreen, and its content is tagged with it so that the layout
        /// engine can read its alignment. SendToBack after SetChildIndex leaves the menu at the
        /// highest index, which the layout engine places first, at the left.
        /// </summary>
        public void MenuAdded(IXMenuScreen menu)
        {
            WinFrmXScreen? screen = (WinFrmXScreen)menu.Proxy;
            screen.Content.Tag = screen;

            screen.Content.Padding = new Padding(0);

            Controls.Add(screen.Content);

            Controls.SetChildIndex(screen.Content, 0);
            MainMenu = screen.Content;

            MainMenu.SendToBack();
        }

        public void MenuRemoved()
        {
            Log.Logger.info("Tablet desktop received menu removed");

            Controls.Remove(MainMenu);
            MainMenu = null;
        }

        /// <summary>
        /// Has the same proxy requirement as MenuAdded. Layout is suspended so that adding,
        /// focusing, reordering and recomputing visibility cost a single layout pass at
        /// ResumeLayout, and the finally block resumes layout even if a step throws.
        /// </summary>
        public void AddScreen(MAbstractScreen screen)
        {
            WinFrmXScreen? container = (WinFrmXScreen)screen.Proxy;
            container.Content.Tag = container;

            try
            {
                SuspendLayout();

                Controls.Add(container.Content);
                container.Content.Focus();

                // Index 0 marks the newest screen, and the visibility rules treat it as the one
                // most recently pushed.
                container.Content.BringToFront();

                ((TabletDesktopContentLayoutEngine)LayoutEngine).SetChildsVisibilityProperties(this);
            }
            finally
            {
                ResumeLayout();
            }
        }

        public void RemoveScreen(MAbstractScreen screen)
        {
            WinFrmXScreen? container = (WinFrmXScreen)screen.Proxy;

            // A screen without a proxy is ignored rather than failing.
            if(container is null)
            {
                return;
            }
            container.Content.Tag = container;

            try
            {
                SuspendLayout();

                Controls.Remove(container.Content);

                layoutEngine.SetChildsVisibilityProperties(this);
            }
            finally
            {
                ResumeLayout();
            }
        }

        private void NotifyContentChangedToNavBar()
        {
            // In modalità navigazione dialog non c'è la mainForm
            if (MainForm.Instance == null)
            {
                return;
            }

            // Also skipped when MainInstance is null.
            MainForm.MainInstance?.OnContentChanged();
        }

        #region Dialog
        public void ShowDialog(ScreenStack stack, XDialog dlg)
        {
        }

        public void CloseDialog(ScreenStack stack, XDialog dlg)
        {
        }
        #endregion //Dialog

        #endregion //Management of IScreenStackListener

    }
}
