// Stand-in for Emgu.CV.Structure.Bgr (package Emgu.CV, not served by NuGet here): the colour tag of
// Image<Bgr, byte>; the pixels themselves are held as an OpenCvSharp BGR Mat.
namespace Emgu.CV.Structure;

public struct Bgr
{
}
