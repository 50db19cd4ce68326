/*
 * Shows a live feed from camera 0 and lets the user freeze it into a face-cropped photo. A 50 ms
 * timer marshals LoadImage onto the UI thread, which draws the next frame into Feed. Capturing
 * stops the timer, grabs a new frame, crops it with VisionService.SearchFace, resizes it and keeps
 * its bytes for GetCapturedFoto. Confirm ends the dialog with a true result, and closing stops the
 * timer before disposing the frame source.
 */
using JalraTor.Core.Services.Services;
using JalraTor.Modules.Capture.Utilities;
using OpenCvSharp;
using OpenCvSharp.WpfExtensions;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Timer = System.Timers.Timer;

namespace JalraTor.Modules.Capture.Foto
{
    public partial class OSCameraFoto : System.Windows.Window
    {
        private byte[] captureData;

        private Timer frameTimer = null!;
        private FrameSource frameSource = null!;

        public OSCameraFoto()
        {
            InitializeComponent();

            // The feed starts running below, so starting stays disabled until a capture stops it.
            btn_IniciarCaptura.IsEnabled = false;

            frameSource = Cv2.CreateFrameSource_Camera(0);
            frameSource.IsEnabledDispose = true;

            frameTimer = new Timer();
            frameTimer.Elapsed += CaptureFrame;
            frameTimer.Enabled = true;
            frameTimer.Interval = 50;
            frameTimer.Start();
        }

        private void CaptureFrame(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed off the UI thread, and Feed may only be touched
            // on the dispatcher.
            Dispatcher.Invoke(LoadImage);
        }
        private void LoadImage()
        {
            if (frameSource == null)
                return;
            if (frameSource.IsDisposed)
                return;
            using (Mat frameMat = new Mat())
            {
                frameSource.NextFrame(frameMat);
                // A zero element size means the camera gave no frame, so the source is reset
                // instead of drawn.
                if (frameMat.ElemSize() != 0)
                {
                    WriteableBitmap frameBitmap = WriteableBitmapConverter.ToWriteableBitmap(frameMat);
                    Feed.Source = null;
                    Feed.Source = frameBitmap;
                }
                else
                {
                    frameSource.Reset();
                }
            }
        }

        #region Events

        private void btn_IniciarCaptura_Click(object sender, RoutedEventArgs e)
        {
            // Only restarts a stopped timer, so repeated clicks do not start it twice.
            if (frameTimer.Enabled == false)
            {
                frameTimer.Enabled = true;
                frameTimer.Start();

                btn_IniciarCaptura.IsEnabled = false;
                btn_Confirmar.IsEnabled = false;
                btn_Capturar.IsEnabled = true;
            }
        }
        private void btn_Capturar_Click(object sender, RoutedEventArgs e)
        {
            btn_IniciarCaptura.IsEnabled = true;
            btn_Confirmar.IsEnabled = true;
            btn_Capturar.IsEnabled = false;
            frameTimer.Stop();
            frameTimer.Enabled = false;
            Thread.Sleep(123);

            using Mat matrix = new();
            // Reads a new frame rather than reusing the one on screen.
            frameSource.NextFrame(matrix);

            Bitmap? raw;
            // Bitmap(Stream) needs its stream for the bitmap's life, so a copy is kept.
            using (MemoryStream memory = new(matrix.ToBytes(".png")))
            using (Bitmap decoded = new(memory))
            {
                raw = new Bitmap(decoded);
            }

            Bitmap? image = VisionService.SearchFace(raw);
            // Null covers both no face found and any detection error, and in either case the live
            // feed is resumed.
            if (image is null)
            {
                MessageBox.Show("ERROR");
                btn_IniciarCaptura_Click(sender, e);
                return;
            }
            image = MediaUtils.ResizeImage(image, 600, 800);

            // Set only on success, so a failed capture keeps any earlier photo.
            captureData = MediaUtils.BitMapToBytes(image);
            Feed.Source = MediaUtils.ImageSourceFromBitmap(image);
        }
        private void btn_confirmar_Click(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult closes a window shown with ShowDialog.
            this.DialogResult = true;
        }

        #endregion Events

        #region UTILITY

        /// <summary>
        /// Null until a capture has found a face.
        /// </summary>
        public byte[] GetCapturedFoto()
        {
            return captureData;
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            frameTimer.Stop();
            frameTimer.Enabled = false;
            frameTimer.Elapsed -= CaptureFrame;
            Thread.Sleep(500);
            // LoadImage checks IsDisposed, so a tick still queued after this returns without
            // reading.
            frameSource.Dispose();
            frameTimer.Dispose();
        }

        #endregion UTILITY
    }
}
