using System.Windows.Controls;

namespace JalraTor.Modules.Escuelas.Views;
/// <summary>
/// Interaction logic for Profesores.xaml
/// </summary>
public partial class Profesores : UserControl
{
    public Profesores()
    {
        // Loads the XAML; the view has no logic of its own.
        InitializeComponent();
    }
}
