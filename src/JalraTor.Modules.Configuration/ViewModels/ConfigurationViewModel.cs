/*
 * Empty view model with no state or behavior beyond BindableBase.
 */
using Prism.Mvvm;
using Prism.Regions;

namespace JalraTor.Modules.Configuration.ViewModels
{
    public class ConfigurationViewModel : BindableBase
    {
        public ConfigurationViewModel()
        {
            
        }
    }
}
