using System.Windows.Controls;

namespace JalraTor.Modules.Main.Views
{
    /// <summary>
    /// Interaction logic for Notificaciones.xaml
    /// </summary>
    public partial class Notificaciones : UserControl
    {
        /// <summary>
        /// Notifications view, registered for navigation by MainModule.
        /// </summary>
        public Notificaciones()
        {
            InitializeComponent();
        }
    }
}
