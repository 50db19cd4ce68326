/*
 * Converts System.Drawing bitmaps for storage and display. ResizeImage scales a bitmap to a fixed
 * size, BitMapToBytes encodes it as PNG, and ImageSourceFromBitmap passes through those PNG bytes
 * to build a frozen WPF image.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JalraTor.Core.Services.Services
{
    public static class MediaUtils
    {
        public static Bitmap ResizeImage(Bitmap image, int width, int height)
        {
            // The bitmap takes exactly the requested size and the source is drawn over all of it,
            // ignoring the source's aspect ratio, so a 400x300 image resized to 200x200 comes out
            // stretched.
            var result = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, 0, 0, width, height);
            }
            return result;
        }

        /// <summary>
        /// The image as PNG bytes.
        /// </summary>
        public static byte[] BitMapToBytes(Bitmap image)
        {
            using var stream = new MemoryStream();
            image.Save(stream, ImageFormat.Png);
            return stream.ToArray();
        }

        public static ImageSource ImageSourceFromBitmap(Bitmap image)
        {
            var source = new BitmapImage();
            source.BeginInit();
            // OnLoad decodes the whole stream during EndInit, so the image no longer needs the
            // stream afterwards; Freeze then makes it usable from other threads.
            source.CacheOption = BitmapCacheOption.OnLoad;
            source.StreamSource = new MemoryStream(BitMapToBytes(image));
            source.EndInit();
            source.Freeze();
            return source;
        }
    }
}
