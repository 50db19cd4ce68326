using Microsoft.Win32;
using System.Drawing;

namespace JalraTor.Core.Services.Services
{
    public static class IOWrapper
    {
        /// <summary>
        /// Lets the user pick an image file; null when the dialog is cancelled.
        /// </summary>
        public static Bitmap FotoUpload()
        {
            var dialog = new OpenFileDialog { Filter = "Imagenes|*.png;*.jpg;*.jpeg;*.bmp" };
            if (dialog.ShowDialog() != true)
                return null;
            return new Bitmap(dialog.FileName);
        }
    }
}
