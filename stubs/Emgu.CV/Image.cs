// Stand-in for Emgu.CV.Image<TColor, TDepth> (package Emgu.CV, not served by NuGet here), used as
// Image<Bgr, byte>: wraps an OpenCvSharp Mat holding 8-bit BGR pixels.
using OpenCvSharp;

namespace Emgu.CV;

public class Image<TColor, TDepth> : IInputArray, IDisposable
    where TColor : struct
{
    internal Mat Mat { get; }

    internal Image(Mat mat)
    {
        Mat = mat;
    }

    public int Width => Mat.Width;

    public int Height => Mat.Height;

    /// <summary>A new image holding a copy of the pixels inside <paramref name="roi"/>.</summary>
    public Image<TColor, TDepth> Copy(System.Drawing.Rectangle roi)
    {
        using Mat view = new Mat(Mat, new Rect(roi.X, roi.Y, roi.Width, roi.Height));
        return new Image<TColor, TDepth>(view.Clone());
    }

    Mat IInputArray.GetMat() => Mat;

    public void Dispose()
    {
        Mat.Dispose();
    }
}
