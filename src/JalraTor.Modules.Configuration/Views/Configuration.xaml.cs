using System.Windows.Controls;

namespace JalraTor.Modules.Configuration.Views
{
    /// <summary>
    /// Interaction logic for Configuration.xaml
    /// </summary>
    public partial class Configuration : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; the view holds no logic of its own.
        /// </summary>
        public Configuration()
        {
            InitializeComponent();
        }
    }
}
