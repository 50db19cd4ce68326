/*
 * Code-behind for the IUModerador view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace JalraTor.Modules.Escuelas.Views;

public partial class IUModerador : UserControl
{
    public IUModerador()
    {
        InitializeComponent();
    }
}
