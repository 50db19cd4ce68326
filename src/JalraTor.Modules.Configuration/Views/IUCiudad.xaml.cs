using System.Windows.Controls;

namespace JalraTor.Modules.Configuration.Views
{
    /// <summary>
    /// Interaction logic for IUCiudad.xaml
    /// </summary>
    public partial class IUCiudad : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; the view holds no logic of its own.
        /// </summary>
        public IUCiudad()
        {
            InitializeComponent();
        }
    }
}
