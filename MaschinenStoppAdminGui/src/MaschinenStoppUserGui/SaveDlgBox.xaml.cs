/*
 * Progress dialog that fills its progress bar in steps and then closes itself. A DispatcherTimer
 * ticks every 250 ms. Each tick raises the counter and sets the bar to counter times
 * multiplikator, until the counter passes max_counter.
 */
using System;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MaschinenStoppUserGui
{
    /// <summary>
    /// Interaktionslogik für SaveDlgBox.xaml
    /// </summary>
    public partial class SaveDlgBox : Window
    {
        /// <summary>
        /// The defaults match "slow", so a speed string other than "slow" or "fast" keeps the slow
        /// timing.
        /// </summary>
        public String speed = "slow";
        public int counter = 0;
        public int max_counter = 10;
        public int multiplikator = 10;

        // ---------------------------------------------------------
        public SaveDlgBox(String speed_arg)
        // ---------------------------------------------------------
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            speed = speed_arg;
            if (speed == "slow") { max_counter = 10; multiplikator = 10; }
            if (speed == "fast") { max_counter = 5; multiplikator = 20; }
            // Slow closes on the 11th tick, about 2.75 s after opening; fast closes on the 6th
            // tick, about 1.5 s after opening.
            DispatcherTimer dispatcherTimerSave = new DispatcherTimer();
            dispatcherTimerSave.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimerSave.Interval = new TimeSpan(0, 0, 0, 0, 250);
            dispatcherTimerSave.Start();
        }

        // ---------------------------------------------------------
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        // ---------------------------------------------------------
        {
            counter++;
            // The bar reaches 100 at counter 10 for slow (10*10) or counter 5 for fast (5*20); the
            // close happens one tick later, so 100 stays visible briefly, and stops the timer.
            ProgressBarSave.Value = counter * multiplikator;
            if (counter > max_counter) { (sender as DispatcherTimer).Stop(); this.Close(); }
        }

    }
}
