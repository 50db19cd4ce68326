using System.Windows.Controls;

namespace JalraTor.Modules.Main.Views
{
    /// <summary>
    /// Lógica de interacción para PerfilTutor.xaml
    /// </summary>
    public partial class PerfilTutor : UserControl
    {
        /// <summary>
        /// Tutor profile view, registered for navigation by MainModule.
        /// </summary>
        public PerfilTutor()
        {
            InitializeComponent();
        }
    }
}
