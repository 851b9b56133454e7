/*
 * Draws a round indicator, filled with ColorOn while Active is true and dark grey otherwise;
 * setting either property invalidates the control so OnPaint redraws it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SFAR.LED
{
    /// <summary>
    /// Round state indicator: filled with ColorOn while Active, grey otherwise.
    /// </summary>
    public class LED : Control
    {
        private bool active;
        private Color colorOn = Color.LimeGreen;

        public LED()
        {
            // User painting with double buffering and ResizeRedraw redraws the whole circle on
            // every resize without flicker.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Size = new Size(16, 16);
        }

        public bool Active
        {
            get { return active; }
            set
            {
                // An unchanged value returns early, so repeated sets cause no repaint.
                if (active == value) return;
                active = value;
                Invalidate();
            }
        }

        public Color ColorOn
        {
            get { return colorOn; }
            set
            {
                colorOn = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The circle is the largest that fits the shorter side, less one pixel so the outline
            // stays inside: 16x16 gives d = 15 at offset (0, 0).
            int d = System.Math.Min(ClientSize.Width, ClientSize.Height) - 1;
            // A control too small for a circle draws nothing.
            if (d <= 0) return;
            Rectangle r = new Rectangle((ClientSize.Width - d) / 2, (ClientSize.Height - d) / 2, d, d);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Brush b = new SolidBrush(active ? colorOn : Color.DarkGray))
                e.Graphics.FillEllipse(b, r);
            e.Graphics.DrawEllipse(Pens.DimGray, r);
        }
    }
}
