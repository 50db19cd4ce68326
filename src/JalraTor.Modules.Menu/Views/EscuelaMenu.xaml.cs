using System.Windows.Controls;

namespace JalraTor.Modules.Menu.Views
{
    /// <summary>
    /// Interaction logic for EscuelaMenu.xaml
    /// </summary>
    public partial class EscuelaMenu : UserControl
    {
        public EscuelaMenu()
        {
            InitializeComponent();
        }
    }
}
