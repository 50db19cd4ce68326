using Emgu.CV;
using Emgu.CV.Structure;
using System.Drawing;
using System.Linq;

using System;
namespace JalraTor.Modules.Capture.Utilities;

public class VisionService
{
    /// <summary>
    /// Returns null when no face is found or when detection or cropping throws, so callers need
    /// only one null check.
    /// </summary>
    public static Bitmap? SearchFace(Bitmap image)
    {
        try
        {
            using Image<Bgr, byte> frame = image.ToImage<Bgr, byte>();
            using CascadeClassifier cascadeClassifier = new CascadeClassifier("Resources/haarcascade_frontalface_default.xml");
            // Scale step 1.1 and three neighbours per hit; default sizes leave the minimum and
            // maximum face size unlimited.
            Rectangle[] faces = cascadeClassifier.DetectMultiScale(frame, 1.1, 3, default(Size), default(Size));
            if (!faces.Any())
            {
                return null;
            }

            Rectangle face = faces.First();
            int spaceRight = frame.Width - (face.X + face.Width);
            int spaceBelow = frame.Height - (face.Y + face.Height);
            // Pads the first face by a share of the free space on each side: a third to the left
            // and right, half above and below. Example: face X=90, W=120 in a 640-wide frame gives
            // spaceRight=430, a crop X of 60 and a width of 120+30+143=293. The padding is a
            // fraction of each gap, so the crop stays inside the image.
            return frame.Copy(new Rectangle(face.X - face.X / 3,
                face.Y - face.Y / 2,
                face.Width + face.X / 3 + spaceRight / 3,
                face.Height + face.Y / 2 + spaceBelow / 2
            )).ToBitmap();
        }
        catch (Exception)
        {
            return null;
        }
    }
}
