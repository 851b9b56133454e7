using System;
using System.Drawing;
using System.Windows.Forms;

namespace MixConfigurator
{
    /// <summary>
    /// A pop-up in the screen's lower right corner: a skin bitmap with a close button, a title and
    /// a clickable content text. Its handle is made at construction, so workers can Invoke on it
    /// before it was ever shown.
    /// </summary>
    public class TaskbarNotifier : Form
    {
        Bitmap background;
        Bitmap closeBitmap;
        Point closePosition;
        string title = String.Empty;
        string content = String.Empty;
        Timer timer = new Timer();

        public Rectangle TitleRectangle { get; set; }
        public Rectangle ContentRectangle { get; set; }

        public event EventHandler ContentClick;

        public TaskbarNotifier()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                Hide();
            };
            CreateHandle();
        }

        /// <summary>
        /// The form takes the bitmap's size; pixels of transparencyColor are see-through.
        /// </summary>
        public void SetBackgroundBitmap(Image image, Color transparencyColor)
        {
            background = new Bitmap(image);
            background.MakeTransparent(transparencyColor);
            TransparencyKey = transparencyColor;
            BackColor = transparencyColor;
            Size = background.Size;
        }

        public void SetCloseBitmap(Image image, Color transparencyColor, Point position)
        {
            closeBitmap = new Bitmap(image);
            closeBitmap.MakeTransparent(transparencyColor);
            closePosition = position;
        }

        /// <summary>
        /// Shows the pop-up without taking the focus; it hides itself after the three times (ms)
        /// have passed.
        /// </summary>
        public void Show(string title, string content, int timeToShow, int timeToStay, int timeToHide)
        {
            this.title = title;
            this.content = content;
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(screen.Right - Width, screen.Bottom - Height);
            timer.Stop();
            timer.Interval = Math.Max(1, timeToShow + timeToStay + timeToHide);
            Invalidate();
            Show();
            timer.Start();
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (background != null)
                e.Graphics.DrawImage(background, 0, 0, background.Width, background.Height);
            if (closeBitmap != null)
                e.Graphics.DrawImage(closeBitmap, closePosition.X, closePosition.Y, closeBitmap.Width, closeBitmap.Height);
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, title, bold, TitleRectangle, Color.Black, TextFormatFlags.WordBreak);
            }
            TextRenderer.DrawText(e.Graphics, content, Font, ContentRectangle, Color.Black, TextFormatFlags.WordBreak);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (closeBitmap != null && new Rectangle(closePosition, closeBitmap.Size).Contains(e.Location))
            {
                timer.Stop();
                Hide();
            }
            else if (ContentRectangle.Contains(e.Location))
            {
                ContentClick?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
