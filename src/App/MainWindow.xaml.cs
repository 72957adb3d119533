/*
 * Runs the main window's idle countdown and holds a static set of title strings and flags. A timer
 * on the UI dispatcher subtracts a fixed step from MainApp.idleTime on each tick and, once it
 * drops below a threshold, stops itself and logs out, reopening the first window. Closing the
 * window stops the timer and logs out without reopening anything.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;


using System.Windows.Resources;
using FirstFloor.ModernUI.Windows.Controls;

namespace App
{
    public static partial class Diagnostics
    {
        private static string _Creator = StringConstants.Get(12200);
        private static string _Copyright = StringConstants.Get(12215);
        public static string FullTitle = StringConstants.Get(12112) + _Copyright;
        public static bool useSecureMode = false;
        public static bool isIdleTimeout = false;

        public enum LogLevel
        {
            Info = 0,
            Warning = 1,
            Error = 2,
        }
    }

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        private readonly System.Windows.Threading.DispatcherTimer Idle;
        public MainWindow()
        {
            InitializeComponent();

            // Tied to the application dispatcher, so Idle_Tick runs on the UI thread and can close
            // windows directly.
            Idle = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(IntConstants.GetDouble(352)), System.Windows.Threading.DispatcherPriority.Normal, Idle_Tick,
    Application.Current.Dispatcher);
            MainApp.ResetIdleTimer();
            Idle.IsEnabled = true;
        }

        private void Idle_Tick(object sender, EventArgs e)
        {

            MainApp.idleTime -= System.TimeSpan.FromSeconds(IntConstants.GetDouble(300));

            if (MainApp.idleTime < TimeSpan.FromMilliseconds(IntConstants.GetDouble(308)))
            {
                // Stopped before Logout so no further tick fires; Logout(false) closes this window
                // and shows the first window in its place.
                Idle.IsEnabled = false;
                MainApp.czyTimeout = true;

                MainApp.Logout(false);

            }
            Title = Diagnostics.isIdleTimeout ? StringConstants.Get(12236) : StringConstants.Get(12200);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            Idle.IsEnabled = false;
            MainApp.ResetIdleTimer();

            // In the idle path Logout clears czyZalogowany before it closes this window, so this
            // check stops a second logout when OnClosing runs.
            if (MainApp.czyZalogowany)
            {
                MainApp.Logout(true);
            }

            base.OnClosing(e);
        }

    }
}
