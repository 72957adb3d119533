using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using App;

namespace mideLio
{
    /// <summary>
    /// Interaction logic for OknoDrugie.xaml
    /// </summary>
    public partial class OknoDrugie : ModernWindow
    {
        private DispatcherTimer mIdle;

        /// <summary>
        /// The timer ticks once a second at ApplicationIdle priority, so ticks only run when the
        /// dispatcher has no pending input work.
        /// </summary>
        public OknoDrugie()
        {
            InitializeComponent();
            mIdle = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(1),
            DispatcherPriority.ApplicationIdle, new EventHandler(Idle_Tick), System.Windows.Application.Current.Dispatcher);
            // Resets the shared idle counter first, so time left over from an earlier window does
            // not count toward logout.
            MainApp.ResetIdleTimer();
            mIdle.IsEnabled = true;
        }

        /// <summary>
        /// jesli uzytkownik nie robi sobie przez 10 min nic to serwujemy logout
        /// </summary>
        private void Idle_Tick(object sender, EventArgs e)
        {
            // Adds one second per tick; other code resets MainApp.idleTime through
            // MainApp.ResetIdleTimer on user actions.
            MainApp.idleTime = MainApp.idleTime.Add(TimeSpan.FromSeconds(1));
            // Over 10 minutes the timer is stopped before logging out, so Logout is called only
            // once. czyTimeout tells OknoPierwsze that the logout was caused by timeout.
            if (MainApp.idleTime > TimeSpan.FromMinutes(10))
            {
                mIdle.IsEnabled = false;
                OknoPierwsze.czyTimeout = true;
                MainApp.Logout(false);
            }

            if (LogPracy.trybDebug)
                this.Title="mideLio - TRYB DEBUG";
            else
                this.Title="mideLio";
        }

        /// <summary>
        /// Stops the timer so a closed window cannot still trigger logout, and resets the counter
        /// for the next window.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            mIdle.IsEnabled = false;
            MainApp.ResetIdleTimer();
            base.OnClosing(e);
        }



    }
}
