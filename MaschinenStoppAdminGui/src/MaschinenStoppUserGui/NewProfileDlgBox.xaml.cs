/*
 * Lets the user name a new profile. The constructor fills the template combo box with the base
 * name of every *.profile file in the given directory whose content lacks the "<deleted>" marker.
 * OK checks the entered name in three steps: against those listed names, against characters
 * invalid in file names, then against blank input. Only when all three pass does it close with a
 * true dialog result. The share and directory passed in are kept in public fields.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace MaschinenStoppUserGui
{
    public partial class NewProfileDlgBox : Window
    {
        public string MaschinenStoppShare = "";
        public string path_to_readwrite = "";

        public NewProfileDlgBox(string tempMaschinenStoppShare, string path)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            MaschinenStoppShare = tempMaschinenStoppShare;
            path_to_readwrite = path;

            // Profile aus MaschinenStopp-Profileverzeichnis einlesen
            string dateibasis = "";
            // If a file cannot be read, its text comes back empty and lacks the marker, so that
            // profile is still listed.
            string[] profile = Directory.GetFiles(path_to_readwrite, "*.profile");
            foreach (var datei in profile) {
                string text = KomplettenTextAusDateiLesen(datei);
                if (!text.Contains("<deleted>")) {
                    // Example: "C:\share\Werk1.profile" becomes "Werk1".
                    dateibasis = pfad_und_endung_entfernen(datei, ".profile");
                    ComboBoxTemplate.Items.Add(dateibasis);
                }
            }

            TextBoxNewProfile.Focus();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Falls der Profilname bereits existiert, Hinweis & Abbruch (case insensitive!)
            for (int x = 0; x < ComboBoxTemplate.Items.Count; x++) {
                // Both sides are lower-cased, so "werk1" clashes with "WERK1". Only listed names
                // count, so names of profiles marked deleted are not treated as taken.
                if (ComboBoxTemplate.Items[x].ToString().ToLower() == TextBoxNewProfile.Text.ToLower()) {
                    msg("Profilname '" + TextBoxNewProfile.Text + "' existiert bereits. Bitte wählen Sie einen anderen Namen.");
                    return;
                }
            }

            // Zeichen, die in Dateinamen im Maschinenstoppshare ungültig wären, sowie Leerstring nicht erlauben
            string str = TextBoxNewProfile.Text;
            // Runs after the duplicate check, so a duplicate name gets the duplicate message even
            // if it also holds invalid characters.
            if (
               str.Contains("<")
            || str.Contains(">")
            || str.Contains("?")
            || str.Contains("\"")
            || str.Contains(":")
            || str.Contains("|")
            || str.Contains("\\")
            || str.Contains("/")
            || str.Contains("*")
            ) {
                MessageBox.Show("Folgende Zeichen sind im Profilnamen nicht erlaubt: < > ? \" : | \\ / *");
                return;
            }
            // Trim makes a whitespace-only name count as empty.
            if (str.Trim() == "") {
                MessageBox.Show("Bitte Profilnamen eingeben.");
                return;
            }

            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private string pfad_und_endung_entfernen(string datei, string endung)
        {
            // Dateiname aus eingelesener Datei extrahieren und Endung entfernen
            string dateibasis;
            // Without a backslash, LastIndexOf gives -1 and Substring(0) keeps the whole string.
            int l = datei.LastIndexOf('\\');
            dateibasis = datei.Substring(l + 1);
            int neuelaenge2 = dateibasis.Length;
            int endlaenge2 = endung.Length;
            if (endlaenge2 > 0) {
                // Example: "Werk1.profile" has length 13 and the ending has length 8, so
                // Substring(5) is ".profile" and Remove(5) leaves "Werk1". The comparison is
                // case-sensitive.
                if (dateibasis.Substring(neuelaenge2 - endlaenge2) == endung) {
                    dateibasis = dateibasis.Remove(dateibasis.Length - endung.Length);
                }
            }
            return dateibasis;
        }

        private void msg(string text)
        {
            MessageBox.Show(text);
        }

        private static string TextAusDateiLesen(string datei)
        {
            // !.Length>1 filtert leere Zeilen bzw. mit CR/LF raus
            string zeile = "";
            string text = "";
            try {
                StreamReader reader = new StreamReader(datei, Encoding.Default);
                while (reader.Peek() != -1) { // solange bis dateiende erreicht
                    zeile = reader.ReadLine();
                    // Each longer line overwrites the previous one, so the result is the last line
                    // with more than one character.
                    if (zeile.Length > 1) text = zeile; // nur die letzte Zeile kommt ins Ergebnis
                }
                reader.Close();
            }
            catch (System.Exception) {
            }
            return text;
        }

        private static string KomplettenTextAusDateiLesen(string datei)
        {
            // !.Length>1 filtert leere Zeilen bzw. mit CR/LF raus
            string zeile = "";
            string text = "";
            try {
                using StreamReader reader = new StreamReader(datei, Encoding.Default);
                while (reader.Peek() != -1) { // solange bis dateiende erreicht
                    zeile = reader.ReadLine();
                    // Lines are joined with no separator, and lines of zero or one character are
                    // skipped. On a read error, the text collected so far is returned.
                    if (zeile.Length > 1) text += zeile;
                }
                reader.Close();
            }
            catch (System.Exception) {
            }
            return text;
        }

    }
}
