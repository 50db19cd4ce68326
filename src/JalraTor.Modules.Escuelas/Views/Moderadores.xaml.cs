using System.Windows.Controls;

namespace JalraTor.Modules.Escuelas.Views;

/// <summary>
/// Vista que maneja la inforamción atravez de un  Listview los moderadores de cada escuela
/// </summary>
public partial class Moderadores : UserControl
{
    public Moderadores()
    {
        // Loads the XAML; the list contents come from the bound view model.
        InitializeComponent();
    }
}
