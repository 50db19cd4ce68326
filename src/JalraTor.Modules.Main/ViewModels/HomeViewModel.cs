/*
 * Backs the home view and holds no state, commands or navigation logic.
 */
using JalraTor.Core;
using Prism.Mvvm;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace JalraTor.Modules.Main.ViewModels
{
    public class HomeViewModel : BindableBase
    {
        public HomeViewModel(){}

    }
}
