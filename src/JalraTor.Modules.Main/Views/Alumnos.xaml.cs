using System.Windows.Controls;

namespace JalraTor.Modules.Main.Views
{
    /// <summary>
    /// Lógica de interacción para Alumnos.xaml
    /// </summary>
    public partial class Alumnos : UserControl
    {
        /// <summary>
        /// Student list view, registered for navigation by MainModule.
        /// </summary>
        public Alumnos()
        {
            InitializeComponent();
        }
    }
}
