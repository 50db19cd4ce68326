// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// What a navigation carries to the views involved.
namespace Prism.Regions;

public class NavigationContext
{
    public NavigationContext(NavigationParameters parameters)
    {
        Parameters = parameters ?? new NavigationParameters();
    }

    /// <summary>The navigation's parameters; never null.</summary>
    public NavigationParameters Parameters { get; }
}
