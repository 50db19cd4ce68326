using System.Windows.Controls;

namespace JalraTor.Modules.Configuration.Views
{
    /// <summary>
    /// Interaction logic for IUEstado.xaml
    /// </summary>
    public partial class IUEstado : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; the view holds no logic of its own.
        /// </summary>
        public IUEstado()
        {
            InitializeComponent();
        }
    }
}
