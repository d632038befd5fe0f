/*
 * Builds a closed GraphicsPath outlining a rectangle whose corners are quarter-circle arcs of the
 * given radius, traced clockwise from the top-left corner.
 */
using System.Drawing;
using System.Drawing.Drawing2D;


namespace DrawingUtils
{
    public class RoundRect
    {
        /// <summary>
        /// Each corner arc lies in a square of side 2 × radius at that corner and sweeps 90
        /// degrees. The straight edges join the arc ends so the outline stays continuous.
        /// </summary>
        public static GraphicsPath GetRoundRect(Rectangle rect, int radius)
        {

            GraphicsPath path = new GraphicsPath();

            /// 開始位置は左上の角丸から
            path.StartFigure();

            /// 左上
            path.AddArc(rect.Left, rect.Top, radius * 2, radius * 2, 180, 90);
            /// 上
            path.AddLine(rect.Left + radius, rect.Top, rect.Right - radius, rect.Top);
            /// 右上
            path.AddArc(rect.Right - (radius * 2), rect.Top, radius * 2, radius * 2, 270, 90);
            /// 右
            path.AddLine(rect.Right, rect.Top + radius, rect.Right, rect.Bottom - radius);
            /// 右下
            path.AddArc(rect.Right - (radius * 2), rect.Bottom - (radius * 2), radius * 2, radius * 2, 0, 90);
            /// 下
            path.AddLine(rect.Right - radius, rect.Bottom, rect.Left + radius, rect.Bottom);
            /// 左下
            path.AddArc(rect.Left, rect.Bottom - (radius * 2), radius * 2, radius * 2, 90, 90);
            /// 左
            path.AddLine(rect.Left, rect.Bottom - radius, rect.Left, rect.Top + radius);

            /// 閉じる
            path.CloseFigure();

            // GraphicsPath is IDisposable and is handed to the caller, who must dispose it.
            return path;
        }

    }

}
