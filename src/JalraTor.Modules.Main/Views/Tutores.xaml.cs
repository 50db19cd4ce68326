using System.Windows.Controls;

namespace JalraTor.Modules.Main.Views
{
    /// <summary>
    /// Lógica de interacción para Tutores.xaml
    /// </summary>
    public partial class Tutores : UserControl
    {
        /// <summary>
        /// Tutor list view, registered for navigation by MainModule.
        /// </summary>
        public Tutores()
        {
            InitializeComponent();
        }
    }
}
