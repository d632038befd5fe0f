// Stand-in for OpenCvSharp.Extensions.BitmapConverter (the OpenCvSharp4.Extensions package is
// not served here): only ToBitmap(Mat), the one member the import calls. It encodes the frame
// with OpenCV and lets System.Drawing decode it.
using System.Drawing;
using System.IO;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        public static Bitmap ToBitmap(Mat src)
        {
            Cv2.ImEncode(".png", src, out byte[] png);
            using (var stream = new MemoryStream(png))
            {
                return new Bitmap(Image.FromStream(stream));
            }
        }
    }
}
