// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// Implemented by a view model (or view) that wants to take part in region navigation.
namespace Prism.Regions;

public interface INavigationAware
{
    /// <summary>True to have this existing view reused for a navigation to its name.</summary>
    bool IsNavigationTarget(NavigationContext navigationContext);

    void OnNavigatedTo(NavigationContext navigationContext);

    void OnNavigatedFrom(NavigationContext navigationContext);
}
