using System;
using System.ServiceProcess;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Text;
using System.Windows.Threading;
using System.Net.NetworkInformation;

namespace MaschinenStoppSetup
{
    public partial class WakeupDlgBox : Window
    {
        public string owndir = "";
        public WakeupDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow ;

            // owndir is the folder of the running exe. It stays empty if the path holds no
            // backslash.
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            int idx = path.LastIndexOf("\\");
            if (idx > -1) owndir = path.Substring(0, idx);
        }

        private void ButtonServerEinrichten_Click(object sender, RoutedEventArgs e)
        {
            var wakeupverzeichnis = TextBoxVerzeichnis.Text;
            var servername = TextBoxServer.Text;
            var subnetmask = TextBoxSubnetMask.Text;



            // Any existing task of this name is deleted first so the /CREATE below does not stop
            // at an overwrite prompt. /F suppresses the deletion prompt.
            StartProcess("SCHTASKS.EXE", "/DELETE /F /TN MaschinenStoppWakeup", true);

            try
            {
                // An error ends the setup with a message. An already existing directory is not an
                // error for CreateDirectory.
                Directory.CreateDirectory(wakeupverzeichnis);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Das Verzeichnis " + wakeupverzeichnis + " konnte nicht angelegt werden: " + ex.Message);
                return;
            }


            // The sources come from the setup's own directory, and existing copies in the target
            // are overwritten. A failed copy or ini file ends the setup before the task is created.
            if (!DateiKopieren(owndir + "\\MaschinenStoppWakeup.exe", wakeupverzeichnis)) return;
            if (!DateiKopieren(owndir + "\\MaschinenStoppWakeup.exe.config", wakeupverzeichnis)) return;
            if (!DateiKopieren(owndir + "\\wol.exe", wakeupverzeichnis)) return;

            if (!TextdateiErzeugen(wakeupverzeichnis + "\\MaschinenStoppWakeup.ini", "Server=" + servername + " " + Environment.NewLine + "SubnetMask=" + subnetmask + " ")) return;

            // The escaped quotes put the exe path in quotes inside /TR, so a directory with spaces
            // such as Program Files stays one path. Quotes typed into the box are stripped so they
            // cannot break that nesting. The task runs every minute as SYSTEM with highest rights.
            StartProcess("SCHTASKS.EXE", "/CREATE /RU system /SC MINUTE /MO 1 /ST 00:00:00 /RL HIGHEST /TN MaschinenStoppWakeup /TR \"\\\"" + wakeupverzeichnis.Replace("\"", "") + "\\MaschinenStoppWakeup.exe\\\"\"", true);

            // Runs the task once right away instead of waiting for the next full minute.
            StartProcess("SCHTASKS.EXE", "/RUN /TN MaschinenStoppWakeup", true);


            UniversalDlgBox MyDialog = new UniversalDlgBox();
            MyDialog.Title = "Server eingerichtet";
            MyDialog.LabelText1.Content = "Der Aufweck-Server wurde auf diesem Computer eingerichtet.";
            MyDialog.LabelText2.Content = "Über 'Server testen' können Sie die Funktionstüchtigkeit überprüfen.";
            MyDialog.ShowDialog();

            bool result;
            // --- Process the result of the dialog box ---
            if (MyDialog.DialogResult.HasValue)
                result = MyDialog.DialogResult.Value;


        }
        /// <summary>
        /// Starts the program without the shell and with a visible window. With wait set, the UI
        /// thread blocks until the program exits.
        /// </summary>
        public void StartProcess(string befehl, string argumente, bool wait)
        {
            Process productProcess = new Process();
            ProcessStartInfo productStartInfo = new ProcessStartInfo();
            productProcess.StartInfo = productStartInfo;
            productStartInfo.CreateNoWindow = false;
            productStartInfo.UseShellExecute = false;
            productStartInfo.FileName = befehl;
            productStartInfo.WindowStyle = ProcessWindowStyle.Normal;
            productStartInfo.Arguments = argumente;

            productProcess.Start();

            if (wait)
                productProcess.WaitForExit();
            productProcess.Close();
        }

        private void ButtonManuell_Click(object sender, RoutedEventArgs e)
        {
            WakeupManualDlgBox MyDialog = new WakeupManualDlgBox();


            // --- Open dialog box modally ---
            MyDialog.ShowDialog();

            bool result;
            // --- Process the result of the dialog box ---
            if (MyDialog.DialogResult.HasValue)
                result = MyDialog.DialogResult.Value;

        }

        private void ButtonFreigabeTesten_Click(object sender, RoutedEventArgs e)
        {
            string wakeupverzeichnis = TextBoxVerzeichnis.Text;
            TaskTestDlgBox MyDialog = new TaskTestDlgBox(wakeupverzeichnis);


            // --- Open dialog box modally ---
            MyDialog.ShowDialog();

            bool result;
            // --- Process the result of the dialog box ---
            if (MyDialog.DialogResult.HasValue)
                result = MyDialog.DialogResult.Value;

        }

        /// <summary>
        /// Keeps the source file name in the target directory and overwrites an existing file. An
        /// error is shown and gives false.
        /// </summary>
        private bool DateiKopieren(string quelle, string zielverzeichnis)
        {
            try
            {
                File.Copy(quelle, Path.Combine(zielverzeichnis, Path.GetFileName(quelle)), true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(quelle + " konnte nicht nach " + zielverzeichnis + " kopiert werden: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the whole file, written in the system default code page. An error is shown and
        /// gives false.
        /// </summary>
        private bool TextdateiErzeugen(string name, string inhalt)
        {
            try
            {

                StreamWriter zieldatei = new StreamWriter(name, false, Encoding.Default);
                zieldatei.WriteLine(inhalt);
                zieldatei.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(name + " konnte nicht geschrieben werden: " + ex.Message);
                return false;
            }
            return true;
        }
    }
}
