/*
 * Owner-drawn check box that toggles between a checked and an unchecked look on each mouse press.
 * The clicked flag holds the toggle and state holds the CheckBoxState to paint; mouse down, hover
 * and leave each set state from clicked and call Invalidate. OnPaint then draws the glyph at the
 * top-left corner with the caption centred in TextRectangle.
 */
using System;
using System.Drawing;

using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace MixConfigurator.Widgets.Components
{
    class TriStateInput : Control
    {
        public enum Position
        {
            Top = 0,
            Middle,
            Bottom,
        }

        /// <summary>
        /// Reused by TextRectangle, which rewrites all four of its fields on every read.
        /// </summary>
        private Rectangle textRectangleValue = new Rectangle();
        private bool clicked = false;
        /// <summary>
        /// Glyph state passed to the renderer; each mouse handler sets it from clicked.
        /// </summary>
        private CheckBoxState state = CheckBoxState.UncheckedNormal;

        public TriStateInput()
        {
            Location = new Point(50, 50);

              this.Size = new Size(100, 20);
              this.Text = "Click here";
              this.Font = SystemFonts.IconTitleFont;
        }

        public Rectangle TextRectangle
        {
            get
            {
                using (Graphics graphics = CreateGraphics())
                {
                    // The caption area starts right of the check box glyph and is narrowed by its
                    // width; CreateGraphics is needed because this getter has no paint Graphics of
                    // its own.
                    this.textRectangleValue.X = this.ClientRectangle.X + CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedNormal).Width;
                    this.textRectangleValue.Y = this.ClientRectangle.Y;
                    this.textRectangleValue.Width = this.ClientRectangle.Width - CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedNormal).Width;
                    this.textRectangleValue.Height = this.ClientRectangle.Height;
                }
                return this.textRectangleValue;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            CheckBoxRenderer.DrawCheckBox(e.Graphics, 
                ClientRectangle.Location, 
                TextRectangle, 
                Text, 
                Font, 
                TextFormatFlags.HorizontalCenter, 
                clicked, 
                state);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Each press flips the toggle; the pressed look lasts until a hover or leave replaces
            // it with a hot or normal state.
            if (!clicked)
            {
                clicked = true;
                Text = "Clicked!";
                state = CheckBoxState.CheckedPressed;
                Invalidate();
            }
            else
            {
                clicked = false;
                Text = "Click here";
                state = CheckBoxState.UncheckedNormal;
                Invalidate();
            }
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            state = clicked ? CheckBoxState.CheckedHot : CheckBoxState.UncheckedHot;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            state = clicked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
            Invalidate();
        }
    }
}
