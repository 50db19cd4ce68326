/*
 * Code-behind for the group form, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace JalraTor.Modules.Escuelas.Views;

public partial class IUGrupo : UserControl
{
    public IUGrupo()
    {
        InitializeComponent();
    }
}
