/*
 * A flat, bold-text button bound to one MMenuCommand. The command-taking constructor runs the
 * parameterless one first, so all styling is in place. It then copies the command's text,
 * visibility, enabled state and colour, and subscribes to the command's PropertyChanged and
 * armed-state callbacks. Dispose removes the PropertyChanged handler, and a click runs the
 * command.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using EvviRel.AppBase.Gui;

namespace Platform_Win.Controls
{
    public class MenuBarButton : Button
    {
        public MMenuCommand mi { get; set; }

        private readonly System.Drawing.Color _defaultBackColor;

        static readonly System.Drawing.Font _font = new System.Drawing.Font("Segoe UI", 11.25F, (System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, 0);
        /// <summary>
        /// Read once, when the type is first used, and shared by every button.
        /// </summary>
        static double scaleFactor = MainForm.ScaleFactor();
        static readonly float _minWidth = GetMinWidth();

        /// <summary>
        /// Measures the width of fifteen 'X' characters in the shared font, using a throwaway 1x1
        /// bitmap; the result becomes each button's initial width.
        /// </summary>
        static float GetMinWidth() {
            using (Graphics graphics = Graphics.FromImage(new Bitmap(1, 1))) {
                return graphics.MeasureString("XXXXXXXXXXXXXXX", _font).Width;
            }
        }
        
        public MenuBarButton(MMenuCommand mi) : this()
        {
            this.mi = mi;
            this.Text = mi.Text;
            mi.PropertyChanged += OnMiPropertyChanged;
            this.Visible = mi.IsVisible;
            this.Enabled = mi.IsEnabled;
            SetBackgroundColor();
            mi.OnArmedChanged.Add(OnArmChanged);

            this.Uid = mi.Uid;
        }

        public string Uid { get;set; }

        public MenuBarButton()
        {
            this.Dock = DockStyle.Fill;
            this.Font = _font;
            mi = null;
            // Height is 38 times the display factor, e.g. 57 pixels at a factor of 1.5; the
            // minimum size fixes that height and leaves the width free.
            Size = new System.Drawing.Size((int)_minWidth, Convert.ToInt32(38 * MainForm.ScaleFactor()));
            this.MinimumSize = new System.Drawing.Size(0, Convert.ToInt32(38 * MainForm.ScaleFactor()));

            TabStop = true;

            // True when the factor is 1 or below, so GDI+ compatible text rendering is used only
            // on unscaled or smaller displays.
            if(Single.Epsilon > scaleFactor - 1) {
            UseCompatibleTextRendering = true;
            }

            UseVisualStyleBackColor = false;
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((byte)(90)), ((byte)(197)), ((byte)(207)), ((byte)(215)));
            FlatAppearance.BorderColor = Color.LightGray;
            FlatAppearance.BorderSize = 2;

            this.ForeColor = Color.White;

            this.Click += OnClick;
            this.TabStop = false;

	        _defaultBackColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(52)), ((byte)(107)), ((byte)(152)));

            if (mi != null)
            {
                SetBackgroundColor();
                this.DataBindings.Add("Visible", mi, "IsVisible", false, DataSourceUpdateMode.OnPropertyChanged);
	        }

            AutoEllipsis = true;
        }

        protected override void Dispose(bool disposing) {
            if(mi != null) { 
                mi.PropertyChanged -= OnMiPropertyChanged;
            }
            base.Dispose(disposing);
        }

        protected override bool ShowFocusCues
        {
            get { return false; }
        }

        /// <summary>
        /// Armed has three states: null and false both restore the command's colour, and true shows
        /// red until the next armed change.
        /// </summary>
        private void OnArmChanged(object sender, EventArgs e)
        {
            if (!mi.Armed.HasValue)
            {
                SetBackgroundColor();
                return;
            }

            if(mi.Armed.Value)
            {
                BackColor = System.Drawing.Color.Red;
                return;
            }

            SetBackgroundColor();
        }

        /// <summary>
        /// Requires mi to be set. A BackgroundColor of 0 means none is configured and falls back to
        /// the default blue; any other value is split into four bytes, passed as alpha, red, green
        /// and blue.
        /// </summary>
        private void SetBackgroundColor()
        {
            if (mi.BackgroundColor > 0)
            {
                byte[] rgba = EvviRel.AppBase.Utilities.Colors.UIntToArgb(mi.BackgroundColor);

                BackColor = Color.FromArgb(rgba[0], rgba[1], rgba[2], rgba[3]);
                return;
            }

            BackColor = _defaultBackColor;
        }

        /// <summary>
        /// Only IsVisible and IsEnabled are mirrored; other changes, including Text, are ignored
        /// after construction. The comparison avoids setting a property to the value it already
        /// has.
        /// </summary>
        private void OnMiPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                if (Visible != mi.IsVisible)
                {
                    Visible = mi.IsVisible;
                }
            }
            else if (e.PropertyName == "IsEnabled")
            {
                if (Enabled != mi.IsEnabled)
                {
                    Enabled = mi.IsEnabled;
                }
            }
        }

        /// <summary>
        /// A button built without a command does nothing; otherwise the command runs with a null
        /// parameter and focus returns to the button.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            if (this.mi == null)
                return;

            this.mi.Execute(null);
            this.Focus();
        }
    };
}
