/*
 * Shows a timed progress dialog that closes itself. A speed word picks the tick count and progress
 * step, and a 250 ms timer advances the bar until the count passes its limit.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace MaschinenStoppUserGui
{
    /// <summary>
    /// Interaktionslogik für SaveDlgBox.xaml
    /// </summary>
    public partial class SaveDlgBox : Window
    {
        public int counter = 0;
        public string speed = "slow";
        public int max_counter = 10;
        public int multiplikator = 10;

        public SaveDlgBox(string speed_arg)
        {
            this.InitializeComponent();
            this.Owner = System.Windows.Application.Current.MainWindow;
            speed = speed_arg;
            // Unknown speed words keep the slow defaults.
            if (speed == "slow")
            {
                max_counter = 10;
                multiplikator = 10;
            }
            if (speed == "fast")
            {
                max_counter = 5;
                multiplikator = 20;
            }
            if (speed == "veryslow")
            {
                max_counter = 25;
                multiplikator = 4;
            }
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            dispatcherTimer.Start(); ;
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            counter ++;
            // For slow, tick 10 gives 100 and tick 11 gives 110 before closing, about 2.75 s in
            // all; fast closes on tick 6, veryslow on tick 26.
            ProgressBarSave.Value = counter * multiplikator;
            // In veryslow mode the label text changes from tick 11 on, but only while it still
            // shows the reading text.
            if ((speed == "veryslow") && ((LabelText.Content as string) == "Werte werden gelesen") && (counter > 10))
            {
                LabelText.Content = "Werte werden neu berechnet und aktualisiert";
            }
            if (counter > max_counter)
            {
                (sender as DispatcherTimer).Stop();
                Close();
            }
        }
    }
}
