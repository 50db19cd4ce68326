using System.Windows.Controls;

namespace JalraTor.Modules.Menu.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationMenu.xaml
    /// </summary>
    public partial class ConfigurationMenu : UserControl
    {
        public ConfigurationMenu()
        {
            InitializeComponent();
        }
    }
}
