using Velopack;

namespace JalraTor
{
    public class EntryPoint
    {
        [STAThread]
        public static void Main()
        {
            // Must run before App.Main so Velopack install and update hooks can act and exit
            // before WPF starts.
            VelopackApp.Build().Run(); //This method must be called first thing in the app startup, if other classes are initializing they are not called
            App.Main();
        }
    }
}
