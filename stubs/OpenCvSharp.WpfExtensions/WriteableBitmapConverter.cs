// Stand-in for OpenCvSharp.WpfExtensions.WriteableBitmapConverter (package OpenCvSharp4.WpfExtensions,
// not served by NuGet here): copies an 8-bit Mat's pixel rows into a new WPF WriteableBitmap.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OpenCvSharp.WpfExtensions;

public static class WriteableBitmapConverter
{
    /// <summary>Bgr24 for 3 channels, Gray8 for 1, Bgra32 for 4; the Mat must be 8-bit.</summary>
    public static WriteableBitmap ToWriteableBitmap(this Mat src)
    {
        if (src.Depth() != MatType.CV_8U)
            throw new ArgumentException("Only 8-bit Mats are supported.", nameof(src));

        PixelFormat format = src.Channels() switch
        {
            1 => PixelFormats.Gray8,
            3 => PixelFormats.Bgr24,
            4 => PixelFormats.Bgra32,
            _ => throw new ArgumentException("Only 1, 3 or 4 channels are supported.", nameof(src)),
        };

        // A sub-matrix's rows are not back to back; a continuous copy keeps the step honest.
        Mat pixels = src.IsContinuous() ? src : src.Clone();
        try
        {
            WriteableBitmap bitmap = new WriteableBitmap(pixels.Width, pixels.Height, 96, 96, format, null);
            int stride = (int)pixels.Step();
            bitmap.WritePixels(new Int32Rect(0, 0, pixels.Width, pixels.Height), pixels.Data, stride * pixels.Height, stride);
            return bitmap;
        }
        finally
        {
            if (!ReferenceEquals(pixels, src))
                pixels.Dispose();
        }
    }
}
