/*
 * Code-behind for the Escuela view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace JalraTor.Modules.Escuelas.Views;

public partial class Escuela : UserControl
{
    public Escuela()
    {
        InitializeComponent();
    }
}
