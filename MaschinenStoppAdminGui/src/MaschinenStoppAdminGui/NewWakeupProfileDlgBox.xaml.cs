/*
 * Asks for the name of a new profile and offers the existing ones as templates. The constructor
 * lists every .cfg file in the given folder into the template combo box, without folder or
 * extension. OK checks the new name against that same list. OK closes the dialog with DialogResult
 * true only when the name is not already listed, contains none of the forbidden characters and is
 * not blank.
 */
using System;
using Microsoft.Win32;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace MaschinenStoppAdminGui
{
    /// <summary>
    /// Interaktionslogik für NewWakeupProfileDlgBox.xaml
    /// </summary>
    public partial class NewWakeupProfileDlgBox : Window
    {
        public string MaschinenStoppShare = "";
        /// <summary>
        /// The folder scanned for .cfg files. Directory.GetFiles throws if it does not exist, and
        /// that exception reaches the code that constructs the dialog.
        /// </summary>
        public string path_to_readwrite = "";

        // ---------------------------------------------------------
        public NewWakeupProfileDlgBox(string tempMaschinenStoppShare, string path)
        // ---------------------------------------------------------
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            MaschinenStoppShare = tempMaschinenStoppShare;
            path_to_readwrite = path;

            string cfg_dateiname = @"";
            string[] dateien = Directory.GetFiles(path_to_readwrite, "*.cfg");
            foreach (string dateiname in dateien)
            {
                cfg_dateiname = pfad_und_endung_entfernen(dateiname, ".cfg");
                ComboBoxTemplate.Items.Add(cfg_dateiname);
            }
            TextBoxNewProfile.Focus();
        }

        // ---------------------------------------------------------
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        // ---------------------------------------------------------
        {
            // Compares case-insensitively against every listed name, so Office is rejected if
            // Office.cfg or OFFICE.cfg is listed. The text is not trimmed here, so "Office " with
            // a trailing space passes this check.
            for (int i = 0; i < ComboBoxTemplate.Items.Count; i++)
            {
                if (ComboBoxTemplate.Items[i].ToString().ToLower() == TextBoxNewProfile.Text.ToLower())
                {
                    msg("Profilname '" + TextBoxNewProfile.Text + "' existiert bereits. Bitte wählen Sie einen anderen Namen.");
                    return;
                }
            }
            string name = TextBoxNewProfile.Text;
            // Rejects the nine characters Windows does not allow in file names. Each check returns
            // on its first failure, so only one message is shown, in the order duplicate,
            // forbidden character, blank.
            if (name.Contains("<") || name.Contains(">") || name.Contains("?") || name.Contains('"') ||
                name.Contains(":") || name.Contains("|") || name.Contains(@"\") || name.Contains(@"/") || name.Contains(@"*"))
            {
                MessageBox.Show(@"Folgende Zeichen sind im Profilnamen nicht erlaubt: < > ? "" : | \ / *");
                return;
            }
            // A name made only of spaces passes both checks above and is caught here.
            if (name.Trim() == "")
            {
                MessageBox.Show("Bitte Profilnamen eingeben.");
                return;
            }
            DialogResult = true;
        }

        // ---------------------------------------------------------
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        // ---------------------------------------------------------
        {
            DialogResult = false;
        }

        // ---------------------------------------------------------
        private string pfad_und_endung_entfernen(string datei, string endung)
        // ---------------------------------------------------------
        {
            string datei_lokal;
            // Keeps everything after the last backslash; LastIndexOf gives -1 when there is none,
            // so Substring(0) keeps the whole string. E.g. C:\Profiles\Office.cfg gives Office.
            int position = datei.LastIndexOf('\\');
            datei_lokal = datei.Substring(position + 1);
            int len_datei_lokal = datei_lokal.Length;
            int len_endung = endung.Length;
            // Removes the extension only if the name really ends with it. The comparison is
            // case-sensitive, so Office.CFG keeps its extension.
            if (len_endung > 0 && datei_lokal.Substring(len_datei_lokal - len_endung) == endung)
            { datei_lokal = datei_lokal.Remove(datei_lokal.Length - endung.Length); }
            return datei_lokal;
        }


        // ---------------------------------------------------------
        private void msg(string text)
        // ---------------------------------------------------------
        {
            MessageBox.Show(text);
        }


        // ---------------------------------------------------------
        // Textdatei Zeilenweise lesen, gibt die letzte Zeile zurück
        private static string TextAusDateiLesen(string datei)
        // ---------------------------------------------------------
        {
            String Inhalt = "";
            String zeile = "";
            try
            {
                StreamReader sr = new StreamReader(datei, System.Text.Encoding.Default);
                while (sr.Peek() != -1)
                {
                    zeile = sr.ReadLine();
                    if (zeile.Length > 1)
                    {
                        Inhalt = zeile;
                    }
                }
                sr.Close();
            }
            catch (Exception)
            {
            }
            return Inhalt;
        }

    }
}
