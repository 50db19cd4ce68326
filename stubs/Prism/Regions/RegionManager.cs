// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// IRegionManager for ContentControl regions, plus the attached property RegionName that makes a
// ContentControl a region. A region shows one view at a time as the control's Content and keeps
// every view it has shown, so a later navigation can reuse one.
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions;

public class RegionManager : IRegionManager
{
    public static readonly DependencyProperty RegionNameProperty =
        DependencyProperty.RegisterAttached(
            "RegionName",
            typeof(string),
            typeof(RegionManager),
            new PropertyMetadata(null, OnRegionNameChanged));

    public static string GetRegionName(DependencyObject obj)
    {
        return (string)obj.GetValue(RegionNameProperty);
    }

    public static void SetRegionName(DependencyObject obj, string value)
    {
        obj.SetValue(RegionNameProperty, value);
    }

    /// <summary>
    /// The manager that controls get attached to when RegionName is set on them; set by
    /// PrismApplication before the shell is created.
    /// </summary>
    internal static RegionManager Current { get; set; }

    private readonly IContainerProvider container;
    private readonly Dictionary<string, Region> regions = new Dictionary<string, Region>();

    // Work asked for before its region was attached, run when it attaches.
    private readonly Dictionary<string, List<Action<Region>>> pending = new Dictionary<string, List<Action<Region>>>();

    public RegionManager(IContainerProvider container)
    {
        this.container = container;
    }

    public void RequestNavigate(string regionName, string target)
    {
        RequestNavigate(regionName, target, null);
    }

    public void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters)
    {
        WhenAttached(regionName, region => Navigate(region, target, new NavigationContext(navigationParameters)));
    }

    public void RegisterViewWithRegion(string regionName, string viewName)
    {
        WhenAttached(regionName, region => region.Show(CreateView(viewName)));
    }

    private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not string name || name.Length == 0)
            return;
        if (d is not ContentControl host)
            throw new InvalidOperationException(
                $"RegionName \"{name}\" is set on a {d.GetType().Name}; only a ContentControl can be a region.");

        Current?.Attach(name, host);
    }

    private void Attach(string regionName, ContentControl host)
    {
        Region region = new Region(host);
        regions[regionName] = region;

        if (pending.Remove(regionName, out List<Action<Region>> actions))
        {
            foreach (Action<Region> action in actions)
                action(region);
        }
    }

    private void WhenAttached(string regionName, Action<Region> action)
    {
        if (regions.TryGetValue(regionName, out Region region))
        {
            action(region);
            return;
        }

        if (!pending.TryGetValue(regionName, out List<Action<Region>> actions))
        {
            actions = new List<Action<Region>>();
            pending.Add(regionName, actions);
        }
        actions.Add(action);
    }

    private void Navigate(Region region, string target, NavigationContext context)
    {
        // Reuse a view of that name unless its view model declines (IsNavigationTarget false).
        object view = region.Views.Find(candidate =>
            candidate.GetType().Name == target
            && (GetNavigationAware(candidate)?.IsNavigationTarget(context) ?? true));
        view ??= CreateView(target);

        if (region.ActiveView != null)
            GetNavigationAware(region.ActiveView)?.OnNavigatedFrom(context);

        region.Show(view);
        GetNavigationAware(view)?.OnNavigatedTo(context);
    }

    private object CreateView(string viewName)
    {
        return container.Resolve(typeof(object), viewName);
    }

    private static INavigationAware GetNavigationAware(object view)
    {
        return view as INavigationAware ?? (view as FrameworkElement)?.DataContext as INavigationAware;
    }

    private sealed class Region
    {
        private readonly ContentControl host;

        public Region(ContentControl host)
        {
            this.host = host;
        }

        public List<object> Views { get; } = new List<object>();

        public object ActiveView => host.Content;

        public void Show(object view)
        {
            if (!Views.Contains(view))
                Views.Add(view);
            host.Content = view;
        }
    }
}
