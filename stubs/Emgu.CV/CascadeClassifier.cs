// Stand-in for Emgu.CV.CascadeClassifier (package Emgu.CV, not served by NuGet here): hands detection
// on to OpenCvSharp's CascadeClassifier and answers in System.Drawing rectangles.
using OpenCvSharp;

namespace Emgu.CV;

public class CascadeClassifier : IDisposable
{
    private readonly OpenCvSharp.CascadeClassifier classifier;

    public CascadeClassifier(string fileName)
    {
        classifier = new OpenCvSharp.CascadeClassifier(fileName);
    }

    /// <summary>A minSize or maxSize of (0,0) leaves that bound unlimited.</summary>
    public System.Drawing.Rectangle[] DetectMultiScale(IInputArray image, double scaleFactor, int minNeighbors,
        System.Drawing.Size minSize, System.Drawing.Size maxSize)
    {
        Mat source = image.GetMat();
        using Mat gray = new Mat();
        if (source.Channels() == 1)
            source.CopyTo(gray);
        else
            Cv2.CvtColor(source, gray, source.Channels() == 4 ? ColorConversionCodes.BGRA2GRAY : ColorConversionCodes.BGR2GRAY);

        Rect[] found = classifier.DetectMultiScale(gray, scaleFactor, minNeighbors, 0, ToCvSize(minSize), ToCvSize(maxSize));
        return found.Select(r => new System.Drawing.Rectangle(r.X, r.Y, r.Width, r.Height)).ToArray();
    }

    private static OpenCvSharp.Size? ToCvSize(System.Drawing.Size size) =>
        size.IsEmpty ? null : new OpenCvSharp.Size(size.Width, size.Height);

    public void Dispose()
    {
        classifier.Dispose();
    }
}
