/*
 * Builds and runs the application's main window: a content area filled by TabletDesktopContent
 * above a bottom navigation bar with a back button and two command panels. The constructor wires
 * user and server bindings into the title bar, restores the saved window geometry from
 * appSettings, and on tablet hardware watches the TabletMode registry value through WMI.
 * SavePosition writes that geometry back when the form closes. OnContentChanged and the delayed
 * relayout path rebuild the bar from the top-most context screen of the navigation ScreenStack and
 * split its width between the left and right panels. A static flag, kept in step with tablet mode,
 * decides whether WndProc turns a maximize into a Normal window that covers the screen's working
 * area.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.WebView;
using Microsoft.Win32;
using Newtonsoft.Json;
using Platform_Win.Utils;
using Platform_Win.X;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using SystemColors = System.Drawing.SystemColors;
using Application = System.Windows.Forms.Application;
using System.Security.Principal;
using System.Windows.Media.Media3D;
using System.Windows.Forms.VisualStyles;
using Platform_Win.Controls.WebView;

namespace Platform_Win.Controls
{
    public class MainForm : Form
    {
        protected WaitDialog _waitDialog;
        /// <summary>
        /// Index for GetSystemMetrics. It is declared here but the shown code only queries
        /// SM_TABLETPC.
        /// </summary>
        private static readonly int SM_CONVERTIBLESLATEMODE = 0x2003;
        private static readonly int SM_TABLETPC = 0x0056;
        /// <summary>
        /// Set once in the constructor from GetSystemMetrics(SM_TABLETPC). While it is false,
        /// UpdateModeFromRegistry returns at once and the maximize workaround stays off.
        /// </summary>
        public static bool isTabletPC = false;
        /// <summary>
        /// Becomes true only through UpdateModeFromRegistry, on a tablet PC whose TabletMode
        /// registry value is not 1. WndProc and RemoveFormMaximizedState read it.
        /// </summary>
        private static bool IsTableWorkAroundEnabled = false;
        public static readonly Color DefaultBGColorDark = Color.FromArgb(60, 60, 60);
        public Color DefaultBGColor = Color.FromArgb(062, 107, 152);

        private BindingHelper<string> _usernameBinding;
        private BindingHelper<string> _svrAddrBinding;

        private string _address;
        private string _user;
        private string _project;
        private bool _unsentMessages;

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetSystemMetrics(int nIndex);
        /// <summary>
        /// Counts right clicks on the title bar for the life of the form. WndProc uses it to toggle
        /// MApplication.NLSDebug.
        /// </summary>
        private int headerClickCount;

        /// <summary>
        /// When false, SortLeftPanel leaves the left panel alone and SortRightPanel takes every
        /// command, whatever its MenuIndex.
        /// </summary>
        public static bool LeftMenuBarEnabled { get; set; }

        /// <summary>
        /// Returns the first open WinForms form. It falls back to MainInstance only when no form is
        /// open, for example before the window is shown.
        /// </summary>
        public static Form Instance
        {
            get
            {
                if (Application.OpenForms.Count > 0)
                {
                    return Application.OpenForms[0];
                }

                return MainInstance;
            }
        }

        public TableLayoutPanel NavBar;

        public TabletDesktopContent TabletDesktopContent;
        protected FlowLayoutPanel LeftMenuPanel;
        protected FlowLayoutPanel RightMenuPanel;

        public static MainForm MainInstance { get; private set; }

        /// <summary>
        /// The getter reports the registry-driven flag. Setting it always re-reads the registry
        /// first, so setting false forces the workaround off, while setting true can only switch it
        /// on if the registry says tablet mode is off.
        /// </summary>
        public static bool TabletModeWorkaround
        {
            get
            {
                return IsTableWorkAroundEnabled;
            }
            set
            {
                UpdateModeFromRegistry();
                if (!value)
                {
                    IsTableWorkAroundEnabled = false;
                }
            }
        }

        /// <summary>
        /// Converts the system DPI to a multiplier relative to 96 DPI. For example, 144 DPI gives
        /// 1.5 and 96 DPI gives 1.0.
        /// </summary>
        public static double ScaleFactor()
        {
            return WindowsUtils.GetSystemDpi() / 96.0;
        }

        public MainForm(Icon icon, bool showTitlebarInfos, string projectName, BindingHelper<string> usernameBinding, BindingHelper<string> svrAddrBinding, TabletDesktopContent tabletDesktopContent = null)
        {
            // Assigned first so that static accessors such as Instance can reach this form while
            // it is still being built.
            MainInstance = this;
            isTabletPC = GetSystemMetrics(SM_TABLETPC) != 0;
            InitializeComponent(tabletDesktopContent);
            Logger.info("Current System DPI is  : " + WindowsUtils.GetSystemDpi().ToString());
            Logger.info("Current Scale Factor is: " + ScaleFactor().ToString());
            // Multiplies the form and its children by the DPI factor. The NavBar height, set to 48
            // divided by the same factor in InitializeComponent, is scaled back toward 48 here.
            Scale(new SizeF((float)ScaleFactor(), (float)ScaleFactor()));

            _usernameBinding = usernameBinding;
            _svrAddrBinding = svrAddrBinding;
            _project = projectName;
            if (usernameBinding != null)
            {
                // The callback is set before Activate, and Activate is postponed to the UI thread.
                // Whatever value the binding delivers then reaches OnUsernameChanged and the title
                // bar.
                usernameBinding.NewValueCallback = OnUsernameChanged;
                MApplication.Instance.PostponeExecuteInUI(() => { usernameBinding.Activate(); });
            }
            if (svrAddrBinding != null)
            {
                svrAddrBinding.NewValueCallback = OnSvrChanged;
                MApplication.Instance.PostponeExecuteInUI(() => { svrAddrBinding.Activate(); });
            }

            Icon = icon;

            _waitDialog = new WaitDialog();
            _waitDialog.StartPosition = FormStartPosition.CenterParent;
            ClientSizeChanged += OnClientSizeChanged;
            // Builds the menu bar buttons for the current screen stack once, before the window is
            // shown.
            OnContentChanged();
            // Runs after InitializeComponent, so stored settings override its Maximized state,
            // including a missing WindowState that maps to Normal.
            RestoreWindowSize();

            if (isTabletPC)
            {
                WindowsIdentity windowsidentity = WindowsIdentity.GetCurrent();
                if (windowsidentity != null && windowsidentity.User != null)
                {
                    // WMI registry events cannot watch HKEY_CURRENT_USER directly, so the query
                    // targets the same key under HKEY_USERS and the current user's SID. The
                    // backslashes are doubled again because WQL string literals also escape them.
                    ManagementEventWatcher eventWatcher = new ManagementEventWatcher(new EventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_USERS' AND KeyPath='" + windowsidentity.User.Value + "\\\\SOFTWARE\\\\Microsoft\\\\Windows\\\\CurrentVersion\\\\ImmersiveShell' AND ValueName='TabletMode'"));
                    eventWatcher.EventArrived += new EventArrivedEventHandler(ManagementEventWatcher_EventArrived);
                    eventWatcher.Start();
                }
                // Sets the initial flag from the current registry value, because the watcher only
                // reports later changes.
                UpdateModeFromRegistry();
            }
        }

        /// <summary>
        /// Called on a WMI thread, not the UI thread. It only refreshes the static workaround flag.
        /// </summary>
        private void ManagementEventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            UpdateModeFromRegistry();
        }

        private static void UpdateModeFromRegistry()
        {
            if (!isTabletPC)
            {
                return;
            }
            // Registry.GetValue returns null when the key is absent, and Convert.ToInt32(null)
            // gives 0. A missing key is therefore treated like tablet mode off.
            int tabletMode = Convert.ToInt32(Registry.GetValue("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\ImmersiveShell", "TabletMode", 0));
            if (1 == tabletMode)
            {
                IsTableWorkAroundEnabled = false;
                Console.Write("Tablet mode is enabled");
                return;
            }
            Console.Write("Tablet mode is disabled");
            // Any value other than 1, including 0 or a missing value, turns the workaround on.
            IsTableWorkAroundEnabled = true;
        }

        /// <summary>
        /// Writes WindowState as its integer value, plus X, Y, Width and Height, into the exe's
        /// appSettings. Each key is added on first save and updated afterwards.
        /// </summary>
        protected virtual void SavePosition()
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (configuration.AppSettings.Settings["WindowState"] == null)
            {
                configuration.AppSettings.Settings.Add("WindowState", Convert.ToInt32(WindowState).ToString() ?? "");
            }
            else
            {
                configuration.AppSettings.Settings["WindowState"].Value = Convert.ToInt32(WindowState).ToString() ?? "";
            }
            // When the window is maximized or minimized, RestoreBounds holds the Normal geometry,
            // so that geometry is saved rather than the full-screen rectangle.
            Point point = (!(WindowState == FormWindowState.Normal)) ? RestoreBounds.Location : Location;
            Size size = (!(WindowState == FormWindowState.Normal)) ? RestoreBounds.Size : Size;
            if (configuration.AppSettings.Settings["X"] == null)
            {
                configuration.AppSettings.Settings.Add("X", point.X.ToString() ?? "");
            }
            else
            {
                configuration.AppSettings.Settings["X"].Value = point.X.ToString() ?? "";
            }
            if (configuration.AppSettings.Settings["Y"] == null)
            {
                configuration.AppSettings.Settings.Add("Y", point.Y.ToString() ?? "");
            }
            else
            {
                configuration.AppSettings.Settings["Y"].Value = point.Y.ToString() ?? "";
            }
            if (configuration.AppSettings.Settings["Width"] == null)
            {
                configuration.AppSettings.Settings.Add("Width", size.Width.ToString() ?? "");
            }
            else
            {
                configuration.AppSettings.Settings["Width"].Value = size.Width.ToString() ?? "";
            }
            if (configuration.AppSettings.Settings["Height"] == null)
            {
                configuration.AppSettings.Settings.Add("Height", size.Height.ToString() ?? "");
            }
            else
            {
                configuration.AppSettings.Settings["Height"].Value = size.Height.ToString() ?? "";
            }
            configuration.Save(ConfigurationSaveMode.Modified);
            // Refreshing the section makes later reads through ConfigurationManager.AppSettings
            // see the values just written instead of a cached copy.
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// The defaults cover the primary screen's maximized area starting at (1,1). The height is
        /// raised by half the gap between the maximized and plain primary heights, less one pixel.
        /// Stored values override these defaults only when they parse and pass the range checks.
        /// </summary>
        private void RestoreWindowSize()
        {
            int screenWidth = (int)SystemParameters.MaximizedPrimaryScreenWidth;
            int screenHeight = (int)SystemParameters.MaximizedPrimaryScreenHeight;
            screenHeight += (int)(SystemParameters.MaximizedPrimaryScreenHeight - SystemParameters.PrimaryScreenHeight) / 2;
            int width = screenWidth;
            int height = screenHeight - 1;
            int x = 1;
            int y = 1;

            // A value that does not parse throws and skips the rest of this block. For example, a
            // bad Width also leaves Height at its default.
            try
            {
                string size = ConfigurationManager.AppSettings.Get("Width");
                if (!string.IsNullOrEmpty(size))
                {
                    int storedWidth = Convert.ToInt32(size);
                    if (storedWidth > 0)
                    {
                        width = storedWidth;
                    }
                }
                size = ConfigurationManager.AppSettings.Get("Height");
                if (!string.IsNullOrEmpty(size))
                {
                    int storedHeight = Convert.ToInt32(size);
                    if (storedHeight > 0)
                    {
                        height = storedHeight;
                    }
                }
            }
            catch
            {
            }
            Size = new Size(width, height);
            try
            {
                string position = ConfigurationManager.AppSettings.Get("X");
                if (!string.IsNullOrEmpty(position))
                {
                    int storedX = Convert.ToInt32(position);
                    // The stored position is accepted only if part of the window stays on the
                    // primary screen. With width 1000, X = -2000 fails because -2000 + 1000 is not
                    // above 0, so x stays 1.
                    if (storedX + width > 0 && storedX < screenWidth)
                    {
                        x = storedX;
                    }
                }
                position = ConfigurationManager.AppSettings.Get("Y");
                if (!string.IsNullOrEmpty(position))
                {
                    int storedY = Convert.ToInt32(position);
                    if (storedY + height > 0 && storedY < screenHeight)
                    {
                        y = storedY;
                    }
                }
            }
            catch
            {
            }
            Location = new Point(x, y);
            try
            {
                string windowState = ConfigurationManager.AppSettings.Get("WindowState");
                // An empty or missing value maps to 0, which is FormWindowState.Normal.
                WindowState = (FormWindowState)((!string.IsNullOrEmpty(windowState)) ? Convert.ToInt32(windowState) : 0);
            }
            catch
            {
            }
        }

        private void OnSvrChanged(string address)
        {
            _address = address;
            UpdateTitleBar();
        }

        private void OnUsernameChanged(string username)
        {
            _user = username;
            UpdateTitleBar();
        }

        /// <summary>
        /// Any positive queue size adds the pending-messages symbol to the title bar, and 0 removes
        /// it.
        /// </summary>
        public void CommQueueSizeChanged(int newSize)
        {
            _unsentMessages = (newSize > 0);
            UpdateTitleBar();
        }

        protected override void WndProc(ref Message m)
        {
            // Right click on the title bar
            if (m.Msg == 0xA4)
            {
                // The coordinates are read from LParam but not used further.
                Point location = new Point(m.LParam.ToInt32());
                headerClickCount++;

                // From the 10th click on, every click toggles the debug mode
                if (headerClickCount >= 10)
                {
                    // An even count turns the flag on and an odd count turns it off. Clicks 10, 12
                    // and 14 enable it, and 11 and 13 disable it. This message never reaches
                    // base.WndProc, so the default right-click handling on the title bar is
                    // skipped.
                    MApplication.NLSDebug = (headerClickCount % 2 == 0);

                    WebPageSynchronizationRegistry.OnWebPageSynchronized(null, null);
                }
            }
            else
            {
                // The state is compared before and after default processing so that only a
                // transition into Maximized triggers the workaround, not every message that
                // arrives while already maximized.
                FormWindowState beforeState = this.WindowState;
                base.WndProc(ref m);
                FormWindowState afterState = this.WindowState;

                if (IsTableWorkAroundEnabled && beforeState != afterState && afterState == System.Windows.Forms.FormWindowState.Maximized)
                {
                    Logger.info("Form Has been maximized. Let it be normal with max values!");
                    RemoveFormMaximizedState();
                }
            }
        }

        /// <summary>
        /// Swaps a real maximize for a Normal window sized to the working area of the screen
        /// holding the form. AutoScaleMode is set to None first, so the new bounds are not
        /// rescaled.
        /// </summary>
        public void RemoveFormMaximizedState()
        {
            if (IsTableWorkAroundEnabled)
            {
                this.AutoScaleMode = AutoScaleMode.None;
                this.WindowState = System.Windows.Forms.FormWindowState.Normal;
                Screen MyScreen = Screen.FromControl(this);
                this.SetBounds(MyScreen.WorkingArea.Left, MyScreen.WorkingArea.Top, MyScreen.WorkingArea.Width, MyScreen.WorkingArea.Height);
            }
        }

        /// <summary>
        /// Composes four-space-separated parts: a symbol plus the user name when one is set, then
        /// project(version), then a symbol plus the server address when one is set, then a trailing
        /// symbol while messages are unsent. With no user or address the title is only the spaces
        /// and "project(version)".
        /// </summary>
        private void UpdateTitleBar()
        {
            try
            {
                // BeginInvoke moves the update to the UI thread because binding callbacks may
                // arrive elsewhere. Any exception from the call, such as one raised before the
                // window handle exists, is swallowed.
                BeginInvoke(() =>
               {
                   StringBuilder sb = new StringBuilder();
                   sb.Append("    ");
                   if (!string.IsNullOrEmpty(_user))
                   {
                       sb.Append(char.ConvertFromUtf32(0x1F464)).Append(" ").Append(_user);
                       sb.Append("    ");
                   }
                   sb.Append(_project);
                   sb.Append("(").Append(MApplication.Instance.Platform.ApplicationVersion).Append(")");
                   sb.Append("    ");
                   if (!string.IsNullOrEmpty(_address))
                   {
                       sb.Append(char.ConvertFromUtf32(0x1F4FA)).Append(" ").Append(_address);
                   }
                   if (_unsentMessages)
                   {
                       sb.Append(" ").Append(char.ConvertFromUtf32(0x21C5));
                   }
                   Text = sb.ToString();
               });
            }
            catch
            {
            }
        }

        protected virtual void FormSizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shutdown runs in a fixed order: save the geometry (failures are only logged),
        /// pre-shutdown CEF, shut down the application, shut down CEF, then exit.
        /// Environment.Exit(0) ends the process even if other foreground threads are still running.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                SavePosition();
            }
            catch (Exception ex)
            {
                Logger.warn("not possible to save window position on this platform: " + ex.Message);
            }

            CefInitialization.PreShutDown();

            MApplication.Instance.OnShutDown(false);
            CefInitialization.ShutDown();

            Application.Exit();
            Environment.Exit(0);
        }

        /// <summary>
        /// Layout is suspended while the back button and both panels are rebuilt, and resumed with
        /// an immediate layout at the end.
        /// </summary>
        public void OnContentChanged()
        {
            SuspendLayout();

            ScreenStack ss = WinPlatform.Instance.NavigationHandler.ScreenStack;

            if (backButton != null)
            {
                backButton.Visible = ss.BackVisibility;
            }

            SortMenuItems(ss);

            // can be called during initialization before any screen is in the stack
            // e.g. "Initializer Controller start" => "goToInit()"
            if (ss != null && ss.Last != null)
            {
                // The top screen's proxy is cast to WinFrmXScreen so its content can take keyboard
                // focus.
                Logger.info("Focus on " + ss.Last.Model);
                ((WinFrmXScreen)ss.Last.Proxy).Content.Focus();
            }

            this.ResumeLayout(true);
        }

        /// <summary>
        /// Rebuilds both panels and then splits the two percent columns of NavBar by visible button
        /// count. Column 0 stays the absolute 52-pixel back button column.
        /// </summary>
        private void SortMenuItems(ScreenStack ss)
        {
            if (LeftMenuPanel == null || RightMenuPanel == null)
            {
                return;
            }

            SortRightPanel(ss);
            SortLeftPanel(ss);

            int visibleButtons = 0;
            int leftButtons = 0;
            int rightButtons = 0;

            foreach (var item in LeftMenuPanel.Controls)
            {
                var button = item as MenuBarButton;
                if (button != null && button.Visible)
                {
                    visibleButtons++;
                    leftButtons++;
                }
            }
            foreach (var item in RightMenuPanel.Controls)
            {
                var button = item as MenuBarButton;
                if (button != null && button.Visible)
                {
                    visibleButtons++;
                    rightButtons++;
                }
            }

            // For example, with 2 visible left buttons and 3 right buttons, the columns get 40%
            // and 60%. A side with no buttons gets 0, and if both sides are empty both columns are
            // 0.
            double newleftPercentage = leftButtons == 0 ? 0f : (leftButtons * 100d / visibleButtons);
            double newRightPercentage = rightButtons == 0 ? 0f : (rightButtons * 100d / visibleButtons);

            NavBar.ColumnStyles[1].Width =(int)newleftPercentage;
            NavBar.ColumnStyles[2].Width =(int)newRightPercentage;

            UpdateButtonSize(RightMenuPanel);
            UpdateButtonSize(LeftMenuPanel);
            NavBar.PerformLayout();
        }

        /// <summary>
        /// Unhooks and disposes the old buttons, then walks the stack from the top and uses only
        /// the first screen marked IsContext. If there is none, the panel stays empty.
        /// </summary>
        private void SortRightPanel(ScreenStack ss)
        {
            if (RightMenuPanel != null)
            {
                foreach (var item in RightMenuPanel.Controls)
                {
                    if (item is MenuBarButton)
                    {
                        ((MenuBarButton)item).VisibleChanged -= OnButtonVisibilityChanged;
                    }
                }
                // The controls are copied to a list before Clear so that they can still be
                // disposed once they are detached.
                var oldRightControls = RightMenuPanel.Controls.Cast<Control>().ToList();
                RightMenuPanel.Controls.Clear();
                oldRightControls.ForEach(c => c.Dispose());
                if (ss != null)
                {
                    for (int index = ss.Count - 1; index >= 0; index--)
                    {
                        if (ss[index].IsContext)
                        {
                            IEnumerable<MMenuCommand> mMenuCommands = new List<MMenuCommand>();

                            if (MApplication.Instance.Platform != null && ((WinPlatform)MApplication.Instance.Platform).OrderBarMenuButtonsDescending)
                            {
                                // Reverse before a stable OrderByDescending keeps entries with
                                // equal MenuIndex in reversed source order. Because the panel
                                // flows right to left, the first command ends up rightmost.
                                mMenuCommands = ss[index].Menus.Where(m => { return m.MenuIndex < 5000 || !LeftMenuBarEnabled; }).Reverse().OrderByDescending(mi => { return mi.MenuIndex; }).ToList();
                            }
                            else
                            {
                                mMenuCommands = ss[index].Menus.Where(m => { return m.MenuIndex < 5000 || !LeftMenuBarEnabled; }).OrderBy(mi => { return mi.MenuIndex; }).ToList();
                            }

                            var mMenus = mMenuCommands.Select(BuildCommandButton);

                            foreach (var button in mMenus)
                            {
                                RightMenuPanel.Controls.Add(button);
                                button.VisibleChanged += OnButtonVisibilityChanged;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors SortRightPanel but takes only MenuIndex 5000 and above. For example, with
        /// indexes 100, 5000 and 6000, the right panel gets 100 and the left panel gets 5000 and
        /// 6000. When the left bar is off, the right panel gets all three.
        /// </summary>
        private void SortLeftPanel(ScreenStack ss)
        {
            if (LeftMenuPanel != null && LeftMenuBarEnabled)
            {
                foreach (var item in LeftMenuPanel.Controls)
                {
                    if (item is MenuBarButton)
                    {
                        ((MenuBarButton)item).VisibleChanged -= OnButtonVisibilityChanged;
                    }
                }
                var oldLeftControls = LeftMenuPanel.Controls.Cast<Control>().ToList();
                LeftMenuPanel.Controls.Clear();
                oldLeftControls.ForEach(c => c.Dispose());
                if (ss != null)
                {
                    for (int index = ss.Count - 1; index >= 0; index--)
                    {
                        if (ss[index].IsContext)
                        {
                            IEnumerable<MMenuCommand> mMenuCommands = new List<MMenuCommand>();

                            if (MApplication.Instance.Platform != null && ((WinPlatform)MApplication.Instance.Platform).OrderBarMenuButtonsDescending)
                            {
                                mMenuCommands = ss[index].Menus.Where(m => { return m.MenuIndex >= 5000; }).OrderByDescending(mi => { return mi.MenuIndex; }).ToList();
                            }
                            else
                            {
                                mMenuCommands = ss[index].Menus.Where(m => { return m.MenuIndex >= 5000; }).OrderBy(mi => { return mi.MenuIndex; }).ToList();
                            }

                            var mMenus = mMenuCommands.Select(BuildCommandButton);

                            foreach (var button in mMenus)
                            {
                                LeftMenuPanel.Controls.Add(button);
                                button.VisibleChanged += OnButtonVisibilityChanged;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deadline for the pending delayed relayout. While it has a value, further visibility
        /// changes do not start another task.
        /// </summary>
        private DateTime? _callDelayTime;
        private object _monitor = "";
        private const int MENUBAR_RELAYOUT_DELAY_MS = 75;

        private void OnClientSizeChanged(object sender, EventArgs e)
        {
            RelayoutMenuBar();
        }

        /// <summary>
        /// Buttons removed by a rebuild have no parent any more, so only buttons still inside a
        /// panel trigger a relayout.
        /// </summary>
        private void OnButtonVisibilityChanged(object sender, EventArgs e)
        {
            var button = sender as MenuBarButton;
            if (button?.Parent is FlowLayoutPanel)
            {
                CallDelayedRelayoutMenuBar();
            }
        }

        /// <summary>
        /// Coalesces bursts of visibility changes into one rebuild, about 75 ms after the last
        /// change that got through.
        /// </summary>
        private void CallDelayedRelayoutMenuBar()
        {
            if (_callDelayTime.HasValue || NavBar == null)
            {
                return;
            }

            Task.Run(() =>
            {
                try
                {
                    // Monitor.Wait releases this lock while waiting. A second task can then enter,
                    // find a deadline set, and push it forward, which keeps the first task
                    // waiting.
                    Monitor.Enter(_monitor);
                    if (_callDelayTime.HasValue)
                    {
                        _callDelayTime = DateTime.Now.AddMilliseconds(MENUBAR_RELAYOUT_DELAY_MS);
                    }
                    else
                    {
                        _callDelayTime = DateTime.Now.AddMilliseconds(MENUBAR_RELAYOUT_DELAY_MS);

                        while (DateTime.Now < _callDelayTime)
                        {
                            // Wakes every 37 ms (75 / 2 in integer division) to re-check a
                            // deadline that may have moved.
                            Monitor.Wait(_monitor, MENUBAR_RELAYOUT_DELAY_MS / 2);
                        }
                        _callDelayTime = null;

                        // The call is made while the lock is still held. The deadline is cleared
                        // again in finally, whether or not the relayout succeeded.
                        this.InvokeOnUiThreadIfRequired(RelayoutMenuBar);
                    }
                }
                catch (Exception exc)
                {
                    Logger.error(exc);
                }
                finally
                {
                    Monitor.Exit(_monitor);
                    _callDelayTime = null;
                }
            });
        }

        private void RelayoutMenuBar()
        {
            ScreenStack ss = WinPlatform.Instance.NavigationHandler.ScreenStack;
            SortMenuItems(ss);
        }

        /// <summary>
        /// Gives visible buttons a fair share of the width that is left, narrowest first, so space
        /// a short label does not need passes on to wider ones. For example, with usable width 400,
        /// two buttons and margins of 6, a first button that wants 100 gets 100, leaving 294. The
        /// second button is then capped at 288 even if its text wants 350.
        /// </summary>
        protected void UpdateButtonSize(FlowLayoutPanel p)
        {
            if (p.Controls.Count == 0)
            {
                return;
            }

            List<Control> visibleButtons = new List<Control>();
            foreach (var item in p.Controls)
            {
                if (((Control)item).Visible)
                {
                    visibleButtons.Add((Control)item);
                }
            }

            // Sorted by current control width, which approximates label length, before the widths
            // are reassigned.
            visibleButtons.Sort((x, y) => x.Width - y.Width);
            int targetWidth = p.Width - p.Padding.Left - p.Padding.Right;
            int leftButtons = visibleButtons.Count;
            foreach (var control in visibleButtons)
            {
                int w = targetWidth / leftButtons;
                int padding = control.Margin.Left + control.Margin.Right;
                Graphics g = control.CreateGraphics();
                var currScale = WindowsUtils.GetSystemDpi() / 96.0;
                // The measured text width is multiplied by the DPI factor, rounded up and padded
                // by 20. The result never exceeds the button's share minus its horizontal margins.
                int buttonWidth = Math.Min(w - padding, (int)(Math.Ceiling(currScale * g.MeasureString(control.Text, control.Font).Width) + 20d));
                // The height is 38 pixels at 96 DPI and scales with DPI. It is also set as the
                // minimum size so that the flow panel cannot shrink the button.
                control.Size = new Size(buttonWidth, (int)(38d * currScale));
                control.MinimumSize = new Size(buttonWidth, (int)(38d * currScale));
                targetWidth -= buttonWidth + padding;
                leftButtons--;
            }
        }

        private MenuBarButton BuildCommandButton(MMenuCommand mi)
        {
            MenuBarButton button = new MenuBarButton(mi);
            Size currSize = button.Size;
            button.Size = currSize;

            return button;
        }

        protected virtual MenuBarButton CreateMenuButton(MMenuCommand mi)
        {
            return new MenuBarButton(mi);
        }
        private BackButton backButton;

        private void backButton_Click(object sender, EventArgs e)
        {
            MApplication.Instance.Platform.NavigationHandler.ManualBack();
        }

        private void backButton_MouseHover(object sender, EventArgs e)
        {
            backButton.BackgroundImage = Properties.Resources.backButtonHover;
            backButton.Invalidate();
        }

        private void backButton_MouseLeave(object sender, EventArgs e)
        {
            backButton.BackgroundImage = Properties.Resources.backButton;
            backButton.Invalidate();
        }

        private void backButton_MouseEnter(object sender, EventArgs e)
        {

            backButton.BackgroundImage = Properties.Resources.backButtonHover;
            backButton.Invalidate();
        }

        /// <summary>
        /// After a click the pointer is still over the button, so the hover image is restored
        /// rather than the plain one.
        /// </summary>
        private void backButton_MouseUp(object sender, MouseEventArgs e)
        {
            backButton.BackgroundImage = Properties.Resources.backButtonHover;
            backButton.Invalidate();
        }

        /// <summary>
        /// Passes the result of the wait dialog straight through. For cancellable waits this can be
        /// a token for the caller to observe.
        /// </summary>
        public CancellationToken? SetWaitVisible(bool visible, bool cancellable)
        {
            return _waitDialog.SetVisible(visible, cancellable);
        }

        public void SetWaitMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                // A null or empty message is replaced by the translated "WaitPlease" text, falling
                // back to "Wait please".
                message = MApplication.Translate("WaitPlease", "Wait please");
            }
            _waitDialog.SetMessageBar(message);
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.Integration.ElementHost elementHost1;

        /// <summary>
        /// Lays out a three-column NavBar docked at the bottom: a fixed back-button column and two
        /// percent columns that start at 50/50 until SortMenuItems rewrites them. The Fill content
        /// is added before the NavBar, so the bar claims its bottom strip first and the content
        /// fills the rest. The NavBar colour set here is replaced at once by SetBackColor.
        /// </summary>
        private void InitializeComponent(TabletDesktopContent tabletDesktopContent = null)
        {
            SuspendLayout();

            if (tabletDesktopContent == null)
            {
                tabletDesktopContent = new TabletDesktopContent();
            }

            // MainForm
            this.NavBar = new System.Windows.Forms.TableLayoutPanel();
            this.LeftMenuPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.RightMenuPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.TabletDesktopContent = tabletDesktopContent;
            this.backButton = new BackButton();

            this.NavBar.BackColor = System.Drawing.Color.FromArgb(52, 107, 152);
            this.NavBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.NavBar.Name = "NavBar";
            this.NavBar.TabIndex = 0;
            this.NavBar.ColumnCount = 3;
            this.NavBar.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 52F));
            this.NavBar.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.NavBar.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.NavBar.Controls.Add(this.backButton, 0, 0);
            this.NavBar.Controls.Add(this.LeftMenuPanel, 1, 0);
            this.NavBar.Controls.Add(this.RightMenuPanel, 2, 0);
            this.NavBar.Size = new System.Drawing.Size(0, Convert.ToInt32(48 / ScaleFactor()));
            this.NavBar.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);

            // LeftMenuPanel
            this.LeftMenuPanel.AutoSize = true;
            this.LeftMenuPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.LeftMenuPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LeftMenuPanel.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.LeftMenuPanel.Location = new System.Drawing.Point(0, 0);
            this.LeftMenuPanel.Margin = new System.Windows.Forms.Padding(0);
            this.LeftMenuPanel.Name = "LeftMenuPanel";
            this.LeftMenuPanel.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.LeftMenuPanel.TabIndex = 3;

            // RightMenuPanel
            this.RightMenuPanel.AutoSize = true;
            this.RightMenuPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.RightMenuPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RightMenuPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.RightMenuPanel.Margin = new System.Windows.Forms.Padding(0);
            this.RightMenuPanel.Name = "RightMenuPanel";
            this.RightMenuPanel.Padding = new System.Windows.Forms.Padding(0, 0, 10, 0);
            this.RightMenuPanel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.RightMenuPanel.TabIndex = 2;

            // contentPanel
            this.TabletDesktopContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabletDesktopContent.BackColor = System.Drawing.Color.White;
            this.TabletDesktopContent.Location = new System.Drawing.Point(0, 0);
            this.TabletDesktopContent.MainMenu = null;
            this.TabletDesktopContent.Name = "TabletDesktopContent";
            this.TabletDesktopContent.Size = new System.Drawing.Size(994, 347);
            this.TabletDesktopContent.TabIndex = 1;

            // backButton
            this.backButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.backButton.BackgroundImage = Properties.Resources.backButton;
            this.backButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.backButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(52, 107, 152);
            this.backButton.FlatAppearance.BorderSize = 0;
            this.backButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.backButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.backButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.backButton.ForeColor = System.Drawing.Color.FromArgb(255, 245, 255);
            this.backButton.Location = new System.Drawing.Point(12, 3);
            this.backButton.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(32, 42);
            this.backButton.MaximumSize = new System.Drawing.Size(32, 42);
            this.backButton.TabIndex = 1;
            this.backButton.UseVisualStyleBackColor = true;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            this.backButton.MouseEnter += new System.EventHandler(this.backButton_MouseEnter);
            this.backButton.MouseLeave += new System.EventHandler(this.backButton_MouseLeave);
            this.backButton.MouseHover += new System.EventHandler(this.backButton_MouseHover);
            this.backButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.backButton_MouseUp);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.SetBackColor();
            this.Controls.Add(this.TabletDesktopContent);
            this.Controls.Add(this.NavBar);
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.Text = "MainForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.SizeChanged += FormSizeChanged;

            ResumeLayout(false);
        }

        /// <summary>
        /// The NavBar uses the application's custom RGB tuple when enabled, otherwise
        /// DefaultBGColor. The form and content area switch together between the dark grey and the
        /// light system colour.
        /// </summary>
        public void SetBackColor()
        {
            if (MApplication.Instance.UseCustomBGColor)
            {
                NavBar.BackColor = Color.FromArgb(MApplication.Instance.CustomColor.Item1,
                    MApplication.Instance.CustomColor.Item2,
                    MApplication.Instance.CustomColor.Item3);
            }
            else
            {
                NavBar.BackColor = DefaultBGColor;
            }
            this.BackColor = MApplication.Instance.IsDarkMode()? DefaultBGColorDark : SystemColors.ControlLightLight;
            this.TabletDesktopContent.BackColor = MApplication.Instance.IsDarkMode() ? DefaultBGColorDark : SystemColors.ControlLightLight;
        }
    }
}
