/*
 * A panel drawn as a light-grey rounded box with a thin border. Its window is created transparent
 * and the background pass is skipped, so whatever lies behind shows through outside the rounded
 * corners.
 */
using System.Drawing;
using System.Windows.Forms;

using EvviRel.AppBase.Log;
using Platform_Win.Utils;

namespace Platform_Win.Controls
{
    public class SPanel : Panel
    {
        protected override CreateParams CreateParams {
            get {
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= 0x20; // WS_EX_TRANSPARENT
                return createParams;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e) {
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Width-1 and Height-1 keep the border inside the client area; the corner radius is 5.
            g.FillRoundedRectangle(new SolidBrush(Color.FromArgb(255, 240, 240, 240)), 0, 0, Width - 1, Height - 1, 5);
            g.DrawRoundedRectangle(new Pen(ControlPaint.Light(Color.Black, 0f)), 0, 0, Width - 1, Height - 1, 5);
        }
    }
}
