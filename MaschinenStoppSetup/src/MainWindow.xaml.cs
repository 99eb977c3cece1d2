/*
 * Runs the setup front end, which starts hidden and, one second after start, opens the start
 * dialog modally from a timer tick and only then shows itself. Its buttons either open the share
 * or wakeup dialog, prefilled with a server name, install folder and subnet mask, or run
 * Client.msi or Admin.msi through msiexec and wait for it to exit. The server name is the last
 * line of servername.txt beside the executable. Every file lookup depends on owndir, which the
 * constructor fills before any button can be clicked.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Interop;
using System.ServiceProcess;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Windows.Controls;
using System.Reflection;
using System.Net.NetworkInformation;

namespace MaschinenStoppSetup
{
    public partial class MainWindow : Window
    {
        public string own_hostname = "";
        /// <summary>
        /// Folder of the running assembly without a trailing backslash; if it stays empty, the
        /// lookups below use paths such as "\Client.msi" at the drive root.
        /// </summary>
        public string owndir = "";

        public MainWindow()
        {
            InitializeComponent();
            // The window starts hidden: give it a handle, so that the start dialog can take it as Owner.
            new WindowInteropHelper(this).EnsureHandle();


            own_hostname = Environment.GetEnvironmentVariable("COMPUTERNAME");

            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            int idx = path.LastIndexOf("\\");
            // Example: "C:\Setup\MaschinenStoppSetup.exe" gives "C:\Setup".
            if (idx > -1) owndir = path.Substring(0, idx);


            // The tick handler stops this timer only after the start dialog has closed.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Start();

        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {

            StartDlgBox MyDialog = new StartDlgBox();


            // --- Open dialog box modally ---
            MyDialog.ShowDialog();

            bool result;
            // --- Process the result of the dialog box ---
            if (MyDialog.DialogResult.HasValue)
                result = MyDialog.DialogResult.Value;

            // The main window becomes visible only once the start dialog has returned.
            this.Visibility = System.Windows.Visibility.Visible;

            DispatcherTimer dt = sender as DispatcherTimer;
            dt.Stop();

        }

        private void Button1Durchfuehren_Click(object sender, RoutedEventArgs e)
        {
            ShareDlgBox MyDialog = new ShareDlgBox();

            // Stays empty when servername.txt is missing or unreadable.
            MyDialog.TextBoxComputer.Text = ServerNameHolen();

            // Takes the x86 program folder when it exists, otherwise the plain one.
            if (System.IO.Directory.Exists(@"C:\Program Files (x86)"))
                MyDialog.TextBoxVerzeichnis.Text = @"C:\Program Files (x86)\MaschinenStoppServer";
            else
                MyDialog.TextBoxVerzeichnis.Text = @"C:\Program Files\MaschinenStoppServer";

            // --- Open dialog box modally ---
            MyDialog.ShowDialog();

            bool result;
            // --- Process the result of the dialog box ---
            if (MyDialog.DialogResult.HasValue)
                result = MyDialog.DialogResult.Value;
        }

        private void Button2Durchfuehren_Click(object sender, RoutedEventArgs e)
        {
            string servername = "";
            string param = "";

            servername = ServerNameHolen();

            // Example: a file line " srv01 " gives ' MASCHINENSTOPP_SERVERNAME="srv01"'. Quotes
            // are removed so the value cannot end the quoted argument early.
            param = " MASCHINENSTOPP_SERVERNAME=\"" + servername.Trim().Replace("\"", "") + "\"";
            // A blank or whitespace-only name passes no property to the installer.
            if (servername.Trim() == "")
                param = "";

            // The UI thread blocks until msiexec exits.
            if (File.Exists(owndir + "\\Client.msi"))
                StartProcess("msiexec.exe", "-i \"" + owndir + "\\Client.msi\"" + param, true);
            else
                MessageBox.Show("Datei 'Client.msi' fehlt.");

        }

        private void Button3Durchfuehren_Click(object sender, RoutedEventArgs e)
        {
            string servername = "";
            string param = "";

            servername = ServerNameHolen();

            param = " MASCHINENSTOPP_SERVERNAME=\"" + servername.Trim().Replace("\"", "") + "\"";
            // Same rule as the client install: a blank name adds no property.
            if (servername.Trim() == "")
                param = "";

            if (File.Exists(owndir + "\\Admin.msi"))
                StartProcess("msiexec.exe", "-i \"" + owndir + "\\Admin.msi\"" + param, true);
            else
                MessageBox.Show("Datei 'Admin.msi' fehlt.");
        }
        /// <summary>
        /// Returns "" when the file is absent.
        /// </summary>
        public string ServerNameHolen()
        {
            string servername = "";
            if (System.IO.File.Exists(owndir + "\\servername.txt"))
                servername = TextAusDateiLesen(owndir + "\\servername.txt");

            return servername;
        }

        /// <summary>
        /// With UseShellExecute off, befehl is started directly as an executable. Close only frees
        /// the handle, so a process that was not waited for keeps running.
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

        /// <summary>
        /// Keeps only the last line read, and an empty file gives "". If an exception occurs, the
        /// last line read before it is returned and the error is swallowed. The file is decoded
        /// with the system default code page.
        /// </summary>
        static string TextAusDateiLesen(string datei)
        {
            string zeile = "";
            try
            {
                StreamReader quelldatei = new StreamReader(datei, System.Text.Encoding.Default);
                while (quelldatei.Peek() != -1)
                {
                    zeile = quelldatei.ReadLine();
                }
                quelldatei.Close();
            }
            catch (Exception)
            {
            }
            return zeile;
        }

        private void Button4Durchfuehren_Click(object sender, RoutedEventArgs e)
        {
            WakeupDlgBox MyDialog = new WakeupDlgBox();

            if (System.IO.Directory.Exists(@"C:\Program Files (x86)"))
                MyDialog.TextBoxVerzeichnis.Text = @"C:\Program Files (x86)\MaschinenStoppWakeup";
            else
                MyDialog.TextBoxVerzeichnis.Text = @"C:\Program Files\MaschinenStoppWakeup";

            MyDialog.TextBoxServer.Text = ServerNameHolen();
            MyDialog.TextBoxSubnetMask.Text = GetSubnetMask();

            // --- Open dialog box modally ---
            MyDialog.ShowDialog();

            bool result;
            // --- Process the result of the dialog box ---
            if (MyDialog.DialogResult.HasValue)
                result = MyDialog.DialogResult.Value;

        }

        /// <summary>
        /// Returns the IPv4 mask of the first adapter whose name contains "lan" in any case, in the
        /// order the system lists the adapters. For example, "LAN-Verbindung" matches and
        /// "Ethernet" does not.
        /// </summary>
        public string GetSubnetMask()
        {
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses)
                    {
                        //Check for IPv4 on a LAN adapter
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork && adapter.Name.ToLower().Contains("lan"))
                        {
                            return ip.IPv4Mask.ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Fallback when no adapter matches or the network query throws.
            return "255.255.255.0";
        }
    }
}
