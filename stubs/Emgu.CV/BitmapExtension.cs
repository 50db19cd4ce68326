// Stand-in for Emgu.CV.BitmapExtension (package Emgu.CV.Bitmap, not served by NuGet here): converts
// between System.Drawing.Bitmap and Image<,> by way of PNG bytes decoded/encoded by OpenCvSharp.
using System.Drawing;
using System.Drawing.Imaging;
using OpenCvSharp;

namespace Emgu.CV;

public static class BitmapExtension
{
    public static Image<TColor, TDepth> ToImage<TColor, TDepth>(this Bitmap bitmap)
        where TColor : struct
    {
        using MemoryStream stream = new MemoryStream();
        bitmap.Save(stream, ImageFormat.Png);
        Mat mat = Cv2.ImDecode(stream.ToArray(), ImreadModes.Color);
        return new Image<TColor, TDepth>(mat);
    }

    public static Bitmap ToBitmap<TColor, TDepth>(this Image<TColor, TDepth> image)
        where TColor : struct
    {
        using MemoryStream stream = new MemoryStream(image.Mat.ToBytes(".png"));
        // Bitmap(Stream) needs its stream for the bitmap's life; the copy frees it.
        using Bitmap decoded = new Bitmap(stream);
        return new Bitmap(decoded);
    }
}
