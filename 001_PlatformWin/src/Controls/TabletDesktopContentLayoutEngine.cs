/*
 * Positions the children of a TabletDesktopContent as a left-to-right strip and decides which of
 * them are visible. Widths are derived from the panel width and cached against the panel size, so
 * CalculateDimensions recomputes them and the visibility only when the size changes or
 * ResetDimensions clears the cache. Layout walks the children from the highest index (the menu)
 * down to index 0 (the newest screen) and advances an x position for each visible child. Older
 * screens are overlapped so that the newest ones get full width.
 */
using EvviRel.AppBase.Gui;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using Platform_Win.X;

namespace Platform_Win.Controls
{
    public class TabletDesktopContentLayoutEngine : LayoutEngine
    {
        private TabletDesktopContent TabletDesktopContent { get; set; }

        /// <summary>
        /// The panel size the cached widths were computed for. A reset to 0x0 forces a recompute,
        /// though a panel that is itself 0x0 still matches and keeps the old values.
        /// </summary>
        protected Size validSize;
        /// <summary>
        /// Stays -1 until CalculateDimensions first runs, then becomes 2.
        /// </summary>
        protected int MaxActiveScreens = -1;

        protected int ScreenWidth = -1;
        protected int MenuWidth = -1;
        protected int OverlapWidth = -1;

        /// <summary>
        /// These are static and shared by every engine; new values take effect the next time the
        /// dimensions are recomputed.
        /// </summary>
        public static double ScreenWidthPerc { get; set; } = 0.4;
        public static double MenuWidthPerc { get; set; } = 0.2;
        public static double OverlapWidthPerc { get; set; } = 0.12;

        public TabletDesktopContentLayoutEngine() { }

        /// <summary>
        /// When set, this decides the visibility of each non-menu screen from the screen count and
        /// the screen's 0-based position counted from the oldest, except when the front screen
        /// turns on tablet mode.
        /// </summary>
        public static Func<int, int, bool> IsChildScreenVisible { get; set; }

        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            TabletDesktopContent tabletDesktopContent = container as TabletDesktopContent;
            if (tabletDesktopContent != null)
            {
                LayoutControls(tabletDesktopContent);
            }
            // Returning false tells the parent that it need not lay itself out again.
            return false;
        }



        private void LayoutControls(TabletDesktopContent TabletDesktopContent)
        {
            CalculateDimensions(TabletDesktopContent);

            int count = TabletDesktopContent.Controls.Count;
            if (TabletDesktopContent.MainMenu != null)
            {
                count--;
            }

            // Counts the screens beyond the active limit, less those already hidden, clamped at 0;
            // e.g. 4 screens with 1 hidden gives 4 - 2 - 1 = 1.
            int nHidden = count - MaxActiveScreens;
            for (int i = 0; i < TabletDesktopContent.Controls.Count; i++)
            {
                var screen = TabletDesktopContent.Controls[i];
                if (screen != TabletDesktopContent.MainMenu && screen.Visible == false)
                {
                    nHidden--;
                }
            }
                
            if (nHidden < 0)
            {
                nHidden = 0;
            }
                

            int x = TabletDesktopContent.Margin.Left;
            bool bExpanded = false;

            for (int i = TabletDesktopContent.Controls.Count - 1; bExpanded == false && i >= 0; i--)
            {
                var ctrl = TabletDesktopContent.Controls[i];

                if (ctrl != null && ctrl.Visible)
                {
                    int w = ctrl == TabletDesktopContent.MainMenu ? MenuWidth : ScreenWidth;
                    int h = TabletDesktopContent.Height;

                    // Children not tagged with a WinFrmXScreen are not moved, but they still
                    // advance x.
                    var screen = ctrl.Tag as WinFrmXScreen;

                    if (screen != null)
                    {
                        switch (screen.HorizontalAlign)
                        {
                            case HorizontalAlignMode.Full:
                                if (i == 0)
                                {
                                    //l'ultimo element viene sempre messo a piena larghezza
                                    w = TabletDesktopContent.Width - x;
                                    bExpanded = true;
                                }
                                ctrl.SetBounds(x, 0, w, h);
                                break;

                            case HorizontalAlignMode.Left:
                                ctrl.SetBounds(x, 0, w, h);
                                break;

                            case HorizontalAlignMode.Centered:
                                // Centered ignores x and centres the child on the whole panel.
                                int xCentered = TabletDesktopContent.Width / 2 - (w / 2);
                                ctrl.SetBounds(xCentered, 0, w, h);
                                break;

                            // Right and Tablet are placed like Left, except that the front screen
                            // fills the rest of the width.
                            case HorizontalAlignMode.Right:
                            case HorizontalAlignMode.Tablet:
                                if (i == 0)
                                {
                                    //l'ultimo element viene sempre messo a piena larghezza
                                    w = TabletDesktopContent.Width - x;
                                }
                                ctrl.SetBounds(x, 0, w, h);
                                break;
                        }

                    }

                    if (ctrl == TabletDesktopContent.MainMenu)
                    {
                        x += w;

                        // After the menu, x restarts at MenuWidth pulled left by one overlap per
                        // hidden screen, ignoring the left margin; e.g. MenuWidth 256,
                        // OverlapWidth 30 and nHidden 1 give 226.
                        x = MenuWidth - OverlapWidth * nHidden;
                    }
                    else
                    {
                        // nPos counts from the oldest screen (1) upward. The first nHidden screens
                        // advance x only by OverlapWidth, so the next screen covers most of each
                        // of them.
                        int nPos = TabletDesktopContent.Controls.Count - i;
                        if (TabletDesktopContent.MainMenu != null)
                        {
                            nPos--;
                        }

                        if (nPos <= nHidden)
                        {
                            x += OverlapWidth;
                        }
                        else
                        {
                            x += ScreenWidth;
                        }
                    }                        
                }
            }
        }

        internal void ResetDimensions()
        {
            validSize.Width = 0;
            validSize.Height = 0;
        }

        protected virtual void CalculateDimensions( TabletDesktopContent TabletDesktopContent)
        {
            if (validSize == TabletDesktopContent.Size)
                return; // valid, nothing to do.
            validSize = TabletDesktopContent.Size;

            MaxActiveScreens = 2;

            // Example for a 1600-pixel panel at scale 1.25: ScreenWidth is 640, MenuWidth is
            // 1600*0.2/1.25 = 256, and OverlapWidth is (int)(256*0.12) = 30. Only MenuWidth is
            // divided by the scale factor.
            ScreenWidth = (int)(TabletDesktopContent.Size.Width * ScreenWidthPerc);
            MenuWidth = (int)(TabletDesktopContent.Size.Width * MenuWidthPerc / MainForm.ScaleFactor());
            OverlapWidth = (int)(MenuWidth * OverlapWidthPerc);

            SetChildsVisibilityProperties(TabletDesktopContent);
        }

        public virtual void SetChildsVisibilityProperties(TabletDesktopContent TabletDesktopContent)
        {
            int count = TabletDesktopContent.Controls.Count;
            if (TabletDesktopContent.MainMenu != null)
            {
                count--;
            }

            // Tablet mode is on when the front child (index 0) is a Tablet, Full or Centered
            // screen.
            bool isTabletScreenSet = false;
            if (TabletDesktopContent.Controls.Count > 0)
            {
                var ctrl = TabletDesktopContent.Controls[0];
                if (ctrl != null)
                {
                    var screen = ctrl.Tag as WinFrmXScreen;

                    if (screen != null)
                    {
                        if (screen.HorizontalAlign == HorizontalAlignMode.Tablet || screen.HorizontalAlign == HorizontalAlignMode.Full || screen.HorizontalAlign == HorizontalAlignMode.Centered)
                        {
                            isTabletScreenSet = true;
                        }
                    }
                }
            }

            int x = 0;
            // All are visible if less than ActiveScreens
            for (int i = TabletDesktopContent.Controls.Count - 1; i >= 0; i--)
            {
                var ctrl = TabletDesktopContent.Controls[i];

                if (ctrl == TabletDesktopContent.MainMenu)
                {
                    // The menu is always visible.
                    ctrl.Visible = true;
                }
                else
                {
                    if (isTabletScreenSet)
                    {
                        // In tablet mode only the last non-menu screen counted, the one with the
                        // lowest index, is visible.
                        ctrl.Visible = x == count - 1;
                    }
                    else
                    {
                        if(IsChildScreenVisible != null)
                        {
                            ctrl.Visible = IsChildScreenVisible(count, x);
                        }
                        else
                        {
                            // By default the newest MaxActiveScreens screens are visible; with 4
                            // screens, those at x = 2 and 3. Until dimensions are first computed,
                            // MaxActiveScreens is -1 and this test is false for every x.
                            ctrl.Visible = x >= (count - MaxActiveScreens);
                        }
                    }
                    x++;
                }
            }
        }
     }
}
