using System.Windows.Controls;

namespace JalraTor.Modules.Escuelas.Views;

/// <summary>
/// Vista que maneja la inforamción atravez de un  Listview los grupos de cada escuela
/// </summary>
public partial class Grupos : UserControl
{
    public Grupos()
    {
        // Loads the XAML; the list contents come from the bound view model.
        InitializeComponent();
    }
}
