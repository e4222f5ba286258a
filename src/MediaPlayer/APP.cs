/*
 * Custom entry point: shows a splash image that closes automatically once the application has
 * started, then sets the player's main window as the startup URI and runs the application.
 */
using System;
using System.Windows;

namespace com.alvoto.MediaPlayer
{
    public class App : Application
    {
        private static System.Windows.SplashScreen splashScreen;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            this.StartupUri = new System.Uri("Player/PlayerMainWindow.xaml", System.UriKind.Relative);
        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main()
        {
            splashScreen = new SplashScreen("splashscreen/splashimage/splashimage.png");
            splashScreen.Show(true);

            App app = new App();
            app.InitializeComponent();

            app.Run();
        }
    }
}
