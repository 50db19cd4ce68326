// Stand-in for Emgu.CV's IInputArray (package Emgu.CV, not served by NuGet here): marks what can be
// handed to CascadeClassifier.DetectMultiScale; the OpenCvSharp Mat behind it stays internal.
namespace Emgu.CV;

public interface IInputArray
{
    internal OpenCvSharp.Mat GetMat();
}
