using System.Windows.Controls;

namespace JalraTor.Modules.Main.Views
{
    /// <summary>
    /// Lógica de interacción para PerfilAlumno.xaml
    /// </summary>
    public partial class PerfilAlumno : UserControl
    {
        /// <summary>
        /// Student profile view, registered for navigation by MainModule.
        /// </summary>
        public PerfilAlumno()
        {
            InitializeComponent();
        }
    }
}
