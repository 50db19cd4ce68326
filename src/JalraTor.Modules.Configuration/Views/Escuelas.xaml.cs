using System.Windows.Controls;

namespace JalraTor.Modules.Configuration.Views
{
    /// <summary>
    /// Interaction logic for Escuelas.xaml
    /// </summary>
    public partial class Escuelas : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; the view holds no logic of its own.
        /// </summary>
        public Escuelas()
        {
            InitializeComponent();
        }
    }
}
