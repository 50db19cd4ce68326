/*
 * Code-behind for the IUProfesor view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace JalraTor.Modules.Escuelas.Views;

public partial class IUProfesor : UserControl
{
    public IUProfesor()
    {
        InitializeComponent();
    }
}
