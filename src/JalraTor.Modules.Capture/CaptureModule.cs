/*
 * Prism module whose registration and initialization hooks are empty, so loading it registers
 * nothing.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace JalraTor.Modules.Capture;

public class CaptureModule : IModule
{
    public void OnInitialized(IContainerProvider containerProvider)
    {
    }

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
    }
}
