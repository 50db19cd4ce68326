
using System.Windows.Controls;

namespace JalraTor.Modules.Main.Views
{
    /// <summary>
    /// Lógica de interacción para BusquedaTutor.xaml
    /// </summary>
    public partial class BusquedaTutor : UserControl
    {
        /// <summary>
        /// Tutor search view, registered for navigation by MainModule.
        /// </summary>
        public BusquedaTutor()
        {
            InitializeComponent();
        }
    }
}
