using System.Windows.Controls;

namespace JalraTor.Modules.Configuration.Views
{
    /// <summary>
    /// Interaction logic for Estado.xaml
    /// </summary>
    public partial class Estado : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; the view holds no logic of its own.
        /// </summary>
        public Estado()
        {
            InitializeComponent();
        }
    }
}
