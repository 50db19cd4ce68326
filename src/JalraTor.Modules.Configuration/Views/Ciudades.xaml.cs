using System.Windows.Controls;

namespace JalraTor.Modules.Configuration.Views
{
    /// <summary>
    /// Interaction logic for Ciudades.xaml
    /// </summary>
    public partial class Ciudades : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; the view holds no logic of its own.
        /// </summary>
        public Ciudades()
        {
            InitializeComponent();
        }
    }
}
