/*
 * Bindable view model that exposes no properties, commands or behavior.
 */
using Prism.Mvvm;

namespace JalraTor.Modules.Escuelas.ViewModels;

public class EscuelaViewModel:BindableBase
{


    public EscuelaViewModel()
    {



    }

}
