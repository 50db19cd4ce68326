// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// Application base that builds the container, the shell and the modules at start-up.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Unity;

namespace Prism.Unity;

public abstract class PrismApplication : Application
{
    protected IContainerProvider Container { get; private set; }

    /// <summary>Creates the main window; its regions attach while it is created.</summary>
    protected abstract Window CreateShell();

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
    }

    /// <summary>Runs last at start-up, after every module; shows the shell.</summary>
    protected virtual void OnInitialized()
    {
        MainWindow?.Show();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // Dialogs shown before the shell (e.g. a login window) must not end the program when
        // they close; only closing the shell does.
        ShutdownMode = ShutdownMode.OnMainWindowClose;

        UnityContainerAdapter containerAdapter = new UnityContainerAdapter(new UnityContainer());
        Container = containerAdapter;
        RegionManager regionManager = new RegionManager(containerAdapter);
        containerAdapter.RegisterInstance(typeof(IContainerProvider), containerAdapter);
        containerAdapter.RegisterInstance(typeof(IContainerRegistry), containerAdapter);
        containerAdapter.RegisterInstance(typeof(IEventAggregator), new EventAggregator());
        containerAdapter.RegisterInstance(typeof(IRegionManager), regionManager);
        ViewModelLocator.Resolver = containerAdapter.Resolve;
        RegionManager.Current = regionManager;

        RegisterTypes(containerAdapter);

        ModuleCatalog moduleCatalog = new ModuleCatalog();
        ConfigureModuleCatalog(moduleCatalog);

        Window shell = CreateShell();
        if (shell != null)
            MainWindow = shell;

        foreach (Type moduleType in moduleCatalog.Modules)
        {
            IModule module = (IModule)containerAdapter.Resolve(moduleType);
            module.RegisterTypes(containerAdapter);
            module.OnInitialized(containerAdapter);
        }

        OnInitialized();
    }
}
