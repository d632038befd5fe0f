/*
 * Adds a row of click targets at the right end of a CapsLabel: one box per option caption and,
 * when MinimizeBox is set, a toggle box at the far right. MakeClickable computes their rectangles
 * into mClickable, and painting, cursor changes and click handling all walk that array. The layout
 * is rebuilt only when MinimizeBox or Options is set, using the client size at that moment.
 * Clicking an option selects it and calls OnOptionDelegate; clicking the toggle flips Minimize and
 * calls OnMinimizeDelegate.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WindowsFormExtensions
{
    public class OptionalCapsLabel : CapsLabel
    {
        public delegate void MinimizeDelegate(OptionalCapsLabel sender, bool minimize);
        public delegate void OptionDelegate(OptionalCapsLabel sender, string optionName);

        private bool mMinimizeBox;
        private bool mMinimize;
        private string[] mOptions;
        /// <summary>
        /// Indexed like mOptions, with the minimize box, when present, in the last slot; null when
        /// there are no buttons.
        /// </summary>
        private Rectangle[] mClickable;

        public MinimizeDelegate OnMinimizeDelegate;
        public OptionDelegate OnOptionDelegate;

        public bool MinimizeBox { get { return mMinimizeBox; } set { mMinimizeBox = value; MakeClickable(); Invalidate(); } }
        public bool Minimize { get { return mMinimize; } set { mMinimize = value; Invalidate(); } }
        /// <summary>
        /// A new option list clears the selection and lays the buttons out again.
        /// </summary>
        public string[] Options { get { return mOptions; } set { mOptions = value; mSelectedOption = string.Empty; MakeClickable(); Invalidate(); } }
        public string SelectedOption { get { return mSelectedOption; } set { mSelectedOption = value; Invalidate(); } }

        private string mSelectedOption = string.Empty;
        /// <summary>
        /// The same font measures the captions in MakeClickable and draws them, so the box widths
        /// fit the text.
        /// </summary>
        private readonly Font font = new Font("Courier", 8f);


        public OptionalCapsLabel() : base() { }


        private void MakeClickable()
        {
            int buttonCount = 0;
            if (mMinimizeBox) { buttonCount++; }
            if (mOptions != null) { buttonCount += mOptions.Length; }

            if (buttonCount == 0) { mClickable = null; }
            else { mClickable = new Rectangle[buttonCount]; }

            int rw = this.ClientRectangle.Size.Width;
            int rh = this.ClientRectangle.Size.Height;

            // Layout runs right to left: it starts at the client's right edge and fills the array
            // from its last index down.
            int i = buttonCount - 1;
            int x = rw; // 右端から使う
            int y = this.ClientRectangle.Location.Y;


            // The toggle box is a square as tall as the label.
            if (mMinimizeBox)
            {
                x -= rh;
                mClickable[i] = new Rectangle(x, y, rh, rh);
                i--;
            }

            using (Graphics g = this.CreateGraphics())
            {
                for (; i >= 0; i--)
                {
                    SizeF size = g.MeasureString(mOptions[i], font, rw, new StringFormat());
                    // Example: with width 200 and height 20 the toggle sits at x 180; a caption
                    // measured at 30.2 pixels then gets a box (int)33.7 = 33 wide at x 147.
                    int elementWidth = (int)(size.Width + 3.5);
                    x -= elementWidth;
                    mClickable[i] = new Rectangle(x, y, elementWidth, rh);
                }
            }
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            Cursor newCursor = Cursors.Default;
            // mClickable[0] is the leftmost box, so the hand cursor shows anywhere to its right,
            // at any height.
            if (mClickable != null && mClickable[0].X <= e.X) { newCursor = Cursors.Hand; }

            this.Cursor = newCursor;
            base.OnMouseMove(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (mClickable != null)
            {
                for (int i = 0; i < mClickable.Length; i++)
                {
                    int btnXLeft = mClickable[i].X;
                    int btnXRight = btnXLeft + mClickable[i].Width;
                    int btnYTop = mClickable[i].Y;
                    int btnYBottom = btnYTop + mClickable[i].Height;

                    // The right and bottom edges belong to the next button, so a shared border
                    // hits only one.
                    if (btnXLeft <= e.X && e.X < btnXRight && btnYTop <= e.Y && e.Y < btnYBottom)
                    {
                        // With MinimizeBox on, the last rectangle is the toggle; every other index
                        // maps to the option at the same index.
                        if (mMinimizeBox && i == mClickable.Length - 1)
                        {
                            mMinimize = !mMinimize;
                            if (OnMinimizeDelegate != null) { OnMinimizeDelegate(this, mMinimize); }
                            Invalidate();
                        }
                        else
                        {
                            mSelectedOption = mOptions[i];
                            if(OnOptionDelegate != null) { OnOptionDelegate(this, mSelectedOption); }
                            Invalidate();
                        }
                    }
                }
            }
            base.OnMouseClick(e);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // The base call already paints CapsLabel's background and strip; the same fills are
            // made again here before the buttons are drawn over them.
            base.OnPaintBackground(pevent);

            Rectangle CapsRect = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);
            using (SolidBrush backBrush = new SolidBrush(this.BackColor), capsBrush = new SolidBrush(CapsColor))
            {
                pevent.Graphics.FillRectangle(backBrush, CapsRect);
                CapsRect.Width = 10;
                pevent.Graphics.FillRectangle(capsBrush, CapsRect);
            }

            DrawClickable(pevent.Graphics);
        }


        private void DrawClickable(Graphics g)
        {
            if (mClickable != null)
            {
                for (int i = 0; i < mClickable.Length; i++)
                {
                    if (mMinimizeBox && i == mClickable.Length - 1) { DrawMinimizeBox(g, mClickable[i]); }
                    else { DrawOption(g, mClickable[i], mOptions[i]); }
                }
            }
        }

        private void DrawMinimizeBox(Graphics g, Rectangle rect)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int cx = rect.X;
            int cy = rect.Y;
            int cw = rect.Width;
            int ch = rect.Height;


            Rectangle rect1 = new Rectangle(cx + 2, cy + 2, cw - 4, ch - 4);
            using (Pen pen = new Pen(this.ForeColor)) { g.DrawRectangle(pen, rect1); }

            // When minimized the triangle points down, otherwise it points up; the vertices sit 4
            // pixels in from the sides and 5 from the top and bottom.
            Point[] points = mMinimize ?
                new Point[] { new Point(cx + 4, cy + 5), new Point(cx + cw - 4, cy + 5), new Point(cx + cw / 2, cy + ch - 5) } :
                new Point[] { new Point(cx + 4, cy + ch - 5), new Point(cx + cw - 4, cy + ch - 5), new Point(cx + cw / 2, cy + 5) };
            using (SolidBrush brush = new SolidBrush(this.ForeColor)) { g.FillPolygon(brush, points, FillMode.Alternate); }

        }

        private void DrawOption(Graphics g, Rectangle rect, string caption)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;

            int cx = rect.X;
            int cy = rect.Y;
            int cw = rect.Width;
            int ch = rect.Height;

            Rectangle rect2 = new Rectangle(cx + 2, cy + 2, cw - 4, ch - 4);

            // The selection is matched by caption, so duplicate captions all highlight.
            if (caption == mSelectedOption)
            {
                // A white fill at alpha 80 lightens the selected box.
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(80, Color.White))) { g.FillRectangle(brush, rect2); }
            }

            using (Pen pen = new Pen(this.ForeColor)) { g.DrawRectangle(pen, rect2); }
            // The text rectangle is widened by 10 after the border is drawn, giving the caption
            // more room than the bordered box.
            rect2.Width += 10;
            using (SolidBrush brush = new SolidBrush(this.ForeColor)) { g.DrawString(caption, font, brush, rect2); }
        }
    }
}
