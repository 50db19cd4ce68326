/*
 * Starts the WPF Prism application: it registers a shared session, an HTTP requestor and the email
 * and notification services as singletons, loads five modules, and resolves MainWindow as the
 * shell. Before the shell appears, it checks for an installed update and applies it with a restart
 * when one exists. It then requires a successful login dialog and, when the server flags the
 * user's first login, a password change. Closing or cancelling either dialog ends the process.
 */
using JalraTor.Core;
using JalraTor.Core.Objects;
using JalraTor.Core.Services.Interfaces;
using JalraTor.Core.Services.Services;
using JalraTor.MiniModules;
using JalraTor.Modules.Capture;
using JalraTor.Modules.Configuration;
using JalraTor.Modules.Escuelas;
using JalraTor.Modules.Main;
using JalraTor.Modules.Menu;
using JalraTor.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using System.Windows;
using Velopack;
using Velopack.Sources;

namespace JalraTor
{
    public partial class App : PrismApplication
    {

        protected override Window CreateShell()
        {
            // Resolving through the container lets Prism build the window with any registered
            // dependencies.
            return Container.Resolve<MainWindow>();
        }

        protected override void OnInitialized()
        {
            // The update check runs first, so an available update restarts the app before any
            // login is asked for.
            CheckForUpdates();
            LogIn logIn = new LogIn(Container);

            var loginDialog = logIn.ShowDialog();
            // ShowDialog returns bool?, so null is treated like false; in both cases the process
            // exits with code -11 and the shell is never shown.
            if(loginDialog == false || loginDialog == null)
                Environment.Exit(-11);

            // EsPrimeraVez is only set by the login dialog when the login succeeds.
            if(logIn.EsPrimeraVez)
            {
                var changePassword = new CambioPassword(Container);
                var changeDialog = changePassword.ShowDialog();
                if (changeDialog == false || changeDialog == null)
                    Environment.Exit(-11);
            }
            // Reached only after login, and the password change when needed, succeed; the base
            // call shows the shell.
            base.OnInitialized();
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // As singletons, the dialogs and modules share one session, and the JWT that LogIn
            // adds to the requestor applies to every later request.
            containerRegistry.RegisterSingleton<DesktopSession>();
           containerRegistry.RegisterSingleton<IRequestor>(() => new Requestor(MESConstants.ApiBaseUrl));
            containerRegistry.RegisterSingleton<IEmailService, EmailService>();
            containerRegistry.RegisterSingleton<INotificacionService, NotificacionService>();
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            moduleCatalog.AddModule<MenuModule>();
            moduleCatalog.AddModule<MainModule>();
            moduleCatalog.AddModule<ConfigurationModule>();
            moduleCatalog.AddModule<EscuelasModule>();
            moduleCatalog.AddModule<CaptureModule>();
        }


        private void CheckForUpdates()
        {
            UpdateManager mgr = new UpdateManager(MESConstants.DesktopUpdatesUrl);

            // When the app runs without a Velopack install, updating is skipped.
            if (!mgr.IsInstalled)
                return;


            UpdateInfo? updateInfo;
            try
            {
                updateInfo = mgr.CheckForUpdates();
            }
            catch (Exception)
            {
                // An unreachable update source, e.g. when offline, skips the update and the app
                // starts as installed.
                return;
            }

            // A null result means no newer version was found.
            if (updateInfo == null)
                return;


            // The message only informs; the user cannot decline the update.
            MessageBox.Show("Hay una nueva actualizacion disponible!\nSe descargara y reiniciara la aplicacion", "Actualizacion");

            mgr.DownloadUpdates(updateInfo);

            // This exits the running process to apply the update, so startup does not continue
            // past this call.
            mgr.ApplyUpdatesAndRestart(updateInfo);
        }

    }
}
