using System.Windows.Controls;

namespace JalraTor.Modules.Main.Views
{
    /// <summary>
    /// Interaction logic for Home.xaml
    /// </summary>
    public partial class Home : UserControl
    {
        /// <summary>
        /// Home view, the first screen MainModule navigates to.
        /// </summary>
        public Home()
        {
            InitializeComponent();
        }
    }
}
