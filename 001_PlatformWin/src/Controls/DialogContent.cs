/*
 * Hosts a page in a fixed-size window sized from the main window and keeps a bottom bar of buttons
 * in step with the MenuItems list. Adding, removing or clearing changes the list first and then
 * rebuilds the whole bar from it, so the list is the only source the buttons are drawn from.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EvviRel.AppBase.Gui;

namespace Platform_Win.Controls
{
    /// <summary>
    /// The window a classic (non-UIX) dialog is shown in: the dialog's page fills it, and its menu
    /// commands stand as buttons in a bar along the bottom.
    /// </summary>
    public class DialogContent : Form
    {
        private readonly FlowLayoutPanel _menuBar;

        /// <summary>
        /// Changing this list directly does not update the bar, because only the three methods
        /// below call RebuildMenuBar.
        /// </summary>
        public List<MMenuCommand> MenuItems { get; } = new List<MMenuCommand>();

        public DialogContent(Control content)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            var owner = MainForm.MainInstance;
            // Two thirds of the main window's client area, so a 1200x900 main window gives 800x600
            // and a 1000-pixel width gives 666 after integer division. With no main window the
            // size is a fixed 800x600.
            ClientSize = owner != null
                ? new Size(owner.ClientSize.Width * 2 / 3, owner.ClientSize.Height * 2 / 3)
                : new Size(800, 600);
            Text = content?.Text ?? "";

            _menuBar = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                AutoSize = true,
                FlowDirection = FlowDirection.RightToLeft,
                BackColor = Color.FromArgb(52, 107, 152)
            };
            Controls.Add(_menuBar);
        }

        public void AddMenuElement(MMenuCommand item)
        {
            MenuItems.Add(item);
            RebuildMenuBar();
        }

        public void RemoveMenuElement(MMenuCommand item)
        {
            MenuItems.Remove(item);
            RebuildMenuBar();
        }

        public void ClearMenu()
        {
            MenuItems.Clear();
            RebuildMenuBar();
        }

        private void RebuildMenuBar()
        {
            // Each old button is disposed here, because the Clear that follows only detaches the
            // controls from the bar.
            foreach (Control c in _menuBar.Controls)
                c.Dispose();
            _menuBar.Controls.Clear();
            foreach (var item in MenuItems)
                _menuBar.Controls.Add(new MenuBarButton(item) { Dock = DockStyle.None });
        }
    }
}
