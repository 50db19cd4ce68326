// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// Shows views, looked up by their registered name, in the shell's named regions.
namespace Prism.Regions;

public interface IRegionManager
{
    void RequestNavigate(string regionName, string target);

    void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters);

    void RegisterViewWithRegion(string regionName, string viewName);
}
