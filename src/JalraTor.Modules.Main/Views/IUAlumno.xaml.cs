using System.Windows.Controls;

namespace JalraTor.Modules.Main.Views
{
    /// <summary>
    /// Interaction logic for IUAlumno.xaml
    /// </summary>
    public partial class IUAlumno : UserControl
    {
        /// <summary>
        /// Student view, registered for navigation under its class name.
        /// </summary>
        public IUAlumno()
        {
            InitializeComponent();
        }
    }
}
