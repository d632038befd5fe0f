/*
 * A Panel that shows a double-buffered picture. Subclasses draw into the background bitmap,
 * CopyBackgroundToForeground copies that into the foreground bitmap, and painting blits the
 * foreground to the screen. EndInit creates both bitmaps at the control's size at that moment, so
 * until then painting only clears to white. Each bitmap is locked while it is read or written.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormExtensions
{
    public class LayeredCanvas : Panel, ISupportInitialize
    {
        protected Bitmap mForeground;
        protected Bitmap mBackground;

        public Bitmap Foreground { get { return mForeground; } }
        public Bitmap Background { get { return mBackground; } }


        public LayeredCanvas()
        {

        }

        public virtual void BeginInit()
        {

        }

        public virtual void EndInit()
        {
            mForeground = new Bitmap(Size.Width, Size.Height);
            mBackground = new Bitmap(Size.Width, Size.Height);
        }

        public void Draw()
        {
            if (mForeground != null)
            {
                lock (mForeground)
                {
                    using (Graphics g = CreateGraphics())
                    {
                        g.DrawImage(mForeground, 0, 0);
                    }
                }
                return;
            }

            using (Graphics g = CreateGraphics())
            {
                g.Clear(Color.White);
            }
        }

        public Bitmap CopyBackgroundToForeground()
        {
            if (mForeground != null && mBackground != null)
            {
                // Locks are taken foreground first, then background.
                lock (mForeground)
                {
                    using (Graphics g = Graphics.FromImage(mForeground))
                    {
                        lock (mBackground)
                        {
                            g.DrawImage(mBackground, 0, 0);
                        }
                    }
                }
            }

            // Returns null when EndInit has not run yet.
            return mForeground;
        }

        /// <summary>
        /// Drawing the buffered image takes the place of the panel's own background erase.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            Draw();
        }
    }
}
