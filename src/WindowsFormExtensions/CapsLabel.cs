/*
 * A Label that paints a 10-pixel colour strip down its left edge, drawn in the background step
 * over a full fill of BackColor.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormExtensions
{
    public class CapsLabel : Label
    {
        /// <summary>
        /// Until a colour is set, CapsColor reports BackColor, so the strip blends in; assigning
        /// Color.Empty restores that behaviour.
        /// </summary>
        public Color CapsColor
        {
            get
            {
                if (mCapsColor != Color.Empty) { return mCapsColor; }
                else { return this.BackColor; }
            }
            set { mCapsColor = value; Invalidate(); }
        }
        private Color mCapsColor = Color.Empty;


        public CapsLabel()
        {
            this.BackColor = Color.Transparent;
        }


        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);

            Rectangle CapsRect = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);
            using (SolidBrush backBrush = new SolidBrush(this.BackColor), capsBrush = new SolidBrush(CapsColor))
            {
                pevent.Graphics.FillRectangle(backBrush, CapsRect);
                CapsRect.Width = 10;
                pevent.Graphics.FillRectangle(capsBrush, CapsRect);
            }
        }
    }
}
