/*
 * Lets the administrator put a named remote computer into standby, hibernation or shutdown by
 * creating a flag file in its MaschinenStopp Commands folder over the c$ admin share. Each of the
 * three image click handlers checks the typed name and asks for confirmation through
 * WarningDlgBox. It then starts cmd.exe to write the flag file, without waiting for it to finish.
 * One second after the dialog opens, a timer shows HinweisDlgBox unless the marker file that
 * HinweisDlgBox writes already exists in the temp folder next to the assembly.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Windows.Threading;


namespace MaschinenStoppAdminGui
{
    /// <summary>
    /// Interaktionslogik für ShutdownDlgBox.xaml
    /// </summary>
    public partial class ShutdownDlgBox : Window
    {
        private string host = "";

        // ---------------------------------------------------------
        public ShutdownDlgBox(string param_host)
        // ---------------------------------------------------------
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            host = param_host;            
            
            // The notice check runs from a timer tick one second after the constructor has
            // returned, not during construction.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += new EventHandler(dispatcherTimerHinweis_Tick);
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Start();
        }

        // ---------------------------------------------------------
        private void dispatcherTimerHinweis_Tick(object sender, EventArgs e)
        // ---------------------------------------------------------
        {
            // Same folder derivation as in HinweisDlgBox, so both refer to the same
            // temp\NoAdminNotice.tmp.
            string fullpath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string path = "";
            int position = fullpath.LastIndexOf("\\");
            if (position > -1) { path = fullpath.Substring(0, position); }

            //------------------------------------------------
            // Hinweis anzeigen
            if (File.Exists(path + "\\temp\\NoAdminNotice.tmp") == false)
            {
                // The timer is stopped after ShowDialog returns, so it does not repeat every
                // second once the notice is closed. A user who ticked the check box in the notice
                // will not see it again, because the marker file now exists.
                HinweisDlgBox dlg = new HinweisDlgBox();
                dlg.ShowDialog();
            }
            (sender as DispatcherTimer).Stop();
        }

        // ---------------------------------------------------------
        private void ImageStandby_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        // ---------------------------------------------------------
        {
            // A blank or whitespace-only name is reported first. A name with surrounding spaces
            // fails the next check, because spaces are not allowed characters.
            if (TextBoxComputer.Text.Trim() == "") { MessageBox.Show("Bitte Computernamen eingeben."); return; }
            if (!ComputernameGueltig(TextBoxComputer.Text)) { MessageBox.Show("Ungültiger Computername."); return; }
            WarningDlgBox dlg = new WarningDlgBox();
            // WarningDlgBox's only button sets DialogResult true. Closing it any other way leaves
            // the result not true, and no flag file is written.
            dlg.TextBoxWarning.Text = "Achtung: " + TextBoxComputer.Text + " wird ohne Vorwarnung für den Benutzer innerhalb der nächsten 60 Sekunden in den Standby-Modus versetzt!";
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                if (dlg.DialogResult == true)
                {
                    // cmd.exe /c echo. > file creates or overwrites RemoteStandby.flag on the
                    // target's c$ share; the quotes keep the path with spaces together. wait is
                    // false, so the GUI does not block while cmd runs, and a failed write is not
                    // reported back.
                    StartProcess("cmd.exe", @"/c echo. >""\\" + TextBoxComputer.Text + @"\c$\Program Files (x86)\MaschinenStopp\Commands\RemoteStandby.flag""", false);
                }
            }
        }

        // ---------------------------------------------------------
        public void StartProcess(string befehl, string argumente, bool wait)
        // ---------------------------------------------------------
        {
            // UseShellExecute false starts the given file directly, and with CreateNoWindow false
            // its console window is shown. Close only releases the Process object; the started
            // process keeps running. Any exception from Start, such as an executable that cannot
            // be found, is caught and ignored.
            try
            {
                System.Diagnostics.Process P1 = new System.Diagnostics.Process();
                System.Diagnostics.ProcessStartInfo PSI = new System.Diagnostics.ProcessStartInfo();
                P1.StartInfo = PSI;
                PSI.CreateNoWindow = false;
                PSI.UseShellExecute = false;
                PSI.FileName = befehl;
                PSI.WindowStyle = ProcessWindowStyle.Normal;
                PSI.Arguments = argumente;
                P1.Start();
                if (wait) { P1.WaitForExit(); }
                P1.Close();
            }
            catch (Exception)
            {
            }
        }

        // ---------------------------------------------------------
        private void ImageHibernate_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        // ---------------------------------------------------------
        {
            if (TextBoxComputer.Text.Trim() == "") { MessageBox.Show("Bitte Computernamen eingeben."); return; }
            if (!ComputernameGueltig(TextBoxComputer.Text)) { MessageBox.Show("Ungültiger Computername."); return; }
            WarningDlgBox dlg = new WarningDlgBox();
            dlg.TextBoxWarning.Text = "Achtung: " + TextBoxComputer.Text + " wird ohne Vorwarnung für den Benutzer innerhalb der nächsten 60 Sekunden in den Ruhezustand gefahren!";
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                if (dlg.DialogResult == true)
                {
                    // Same flow as standby; only the flag file name RemoteHibernate.flag differs.
                    StartProcess("cmd.exe", @"/c echo. >""\\" + TextBoxComputer.Text + @"\c$\Program Files (x86)\MaschinenStopp\Commands\RemoteHibernate.flag""", false);
                }
            }
        }

        // ---------------------------------------------------------
        private void ImageShutdown_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        // ---------------------------------------------------------
        {
            if (TextBoxComputer.Text.Trim() == "") { MessageBox.Show("Bitte Computernamen eingeben."); return; }
            if (!ComputernameGueltig(TextBoxComputer.Text)) { MessageBox.Show("Ungültiger Computername."); return; }
            WarningDlgBox dlg = new WarningDlgBox();
            dlg.TextBoxWarning.Text = "Achtung: " + TextBoxComputer.Text + " wird ohne Vorwarnung für den Benutzer innerhalb der nächsten 60 Sekunden mit einer Verzögerung von 1 Minute heruntergefahren!";
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                if (dlg.DialogResult == true)
                {
                    // Same flow as standby, using RemoteShutdown.flag.
                    StartProcess("cmd.exe", @"/c echo. >""\\" + TextBoxComputer.Text + @"\c$\Program Files (x86)\MaschinenStopp\Commands\RemoteShutdown.flag""", false);                           
                }
            }
        }

        //--------------------------------------------------------
        // Nur Buchstaben, Ziffern, '-', '.' und '_' sind im Computernamen erlaubt
        private static bool ComputernameGueltig(string name)
        //--------------------------------------------------------
        {
            // Every character must be a letter, digit, '-', '.' or '_', so PC-01.lan passes and PC
            // 01 fails on the space. Quotes, &, > and backslashes therefore never reach the
            // cmd.exe line or the UNC path the name is inserted into. char.IsLetterOrDigit also
            // accepts non-ASCII letters such as ä. An empty string returns true, which is why
            // callers test for a blank name first.
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '-' && c != '.' && c != '_') { return false; }
            }
            return true;
        }

        //--------------------------------------------------------
        private bool AdminShareExists(string pcname)
        //--------------------------------------------------------
        {
            bool exists = false;
            if (System.IO.Directory.Exists(@"\\" + pcname + @"\c$\Program Files (x86)\MaschinenStopp\Commands"))
            {
                exists = true;
            }
            return exists;
        }

    } // Klassenende
}
