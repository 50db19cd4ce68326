using System.Windows.Controls;

namespace JalraTor.Modules.Main.Views
{
    /// <summary>
    /// Interaction logic for Reportes.xaml
    /// </summary>
    public partial class Reportes : UserControl
    {
        /// <summary>
        /// Reports view, registered for navigation by MainModule.
        /// </summary>
        public Reportes()
        {
            InitializeComponent();
        }
    }
}
