// Stand-in for MetroFramework (the flat "Metro" window look, not served here): a plain Windows
// Forms window that keeps the border style it is given and draws that border around its client area.
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework.Drawing
{
    public enum MetroBorderStyle
    {
        None,
        FixedSingle
    }
}

namespace MetroFramework.Forms
{
    public class MetroForm : Form
    {
        private MetroFramework.Drawing.MetroBorderStyle borderStyle;

        public MetroFramework.Drawing.MetroBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (borderStyle == MetroFramework.Drawing.MetroBorderStyle.FixedSingle)
            {
                var r = ClientRectangle;
                e.Graphics.DrawRectangle(Pens.Gray, r.X, r.Y, r.Width - 1, r.Height - 1);
            }
        }
    }
}
