using System.Windows.Controls;

namespace JalraTor.Modules.Configuration.Views
{
    /// <summary>
    /// Interaction logic for IUEscuela.xaml
    /// </summary>
    public partial class IUEscuela : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; the view holds no logic of its own.
        /// </summary>
        public IUEscuela()
        {
            InitializeComponent();
        }
    }
}
