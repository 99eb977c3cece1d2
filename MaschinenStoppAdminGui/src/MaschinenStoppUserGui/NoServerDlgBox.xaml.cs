/*
 * Asks the user for a server name. OK closes with a true result only for non-blank text, and
 * Cancel closes with false. The constructor stores the folder of the running assembly. When the
 * standard checkbox is ticked, that folder is used to test write access to MaschinenStopp.ini; if
 * the test fails, the user is warned and the box is unticked.
 */
using System;
using System.IO;

using System.Windows;
using System.Reflection;

namespace MaschinenStoppUserGui
{
    public partial class NoServerDlgBox : Window
    {
        public string owndir = "";

        public NoServerDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            // In welchem Verzeichnis liegt diese Exe?
            string exe = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // If the path has no backslash, owndir stays empty and the ini paths start at the root
            // of the current drive.
            int l = exe.LastIndexOf("\\");
            if (l > -1) {
                owndir = exe.Substring(0, l);
            }

            TextBoxAlternateServer.Focus();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            if (TextBoxAlternateServer.Text.Trim() == "") {
                MessageBox.Show("Bitte Servernamen eingeben!");
                return;
            }

            DialogResult = true;
        }

        private void ButtonAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        // Schreibrechte für MaschinenStopp.ini durch Hin- und Zurückbenennen prüfen
        private void CheckBoxStandard_Checked(object sender, RoutedEventArgs e)
        {
            try {
                // Renaming needs write access. File.Move also throws if the ini is missing, so a
                // missing file leads to the same warning.
                File.Move(owndir + "\\MaschinenStopp.ini", owndir + "\\MaschinenStopp.ini.tmp");
                File.Move(owndir + "\\MaschinenStopp.ini.tmp", owndir + "\\MaschinenStopp.ini");
            }
            catch (Exception) {
                MessageBox.Show("Zum Speichern des Standardservers benötigen Sie Schreibrechte für die Datei MaschinenStopp.ini. Starten Sie dazu diese Oberfläche mit 'Rechte Maustaste / Als Administrator ausführen'. Alternativ können Sie die Datei MaschinenStopp.ini manuell editieren.");
                CheckBoxStandard.IsChecked = false;
            }
        }
    }
}
