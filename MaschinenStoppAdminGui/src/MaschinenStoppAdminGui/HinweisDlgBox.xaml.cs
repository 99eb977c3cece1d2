/*
 * Asks the user whether the administrator notice should keep appearing, and records a "no" answer
 * as a marker file. OK works out the folder of the running assembly. If the check box is ticked,
 * it writes temp\NoAdminNotice.tmp below that folder. ShutdownDlgBox only tests whether that file
 * exists before showing this dialog, so what the file contains does not matter.
 */
using System;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace MaschinenStoppAdminGui
{
    /// <summary>
    /// Interaktionslogik für HinweisDlgBox.xaml
    /// </summary>
    public partial class HinweisDlgBox : Window
    {
        public HinweisDlgBox()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        // ---------------------------------------------------------
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        // ---------------------------------------------------------
        {
            // Cuts the assembly path at its last backslash to get its folder, e.g. C:\Apps\Gui.exe
            // becomes C:\Apps.
            string fullpath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string path = "";
            int position = fullpath.LastIndexOf("\\");
            if (position > -1) { path = fullpath.Substring(0, position); }
            if (CheckBoxHinweis.IsChecked == true)
            {
                TextdateiErzeugen(path + "\\temp\\NoAdminNotice.tmp", ".");
            }
            DialogResult = true;
        }


        // ---------------------------------------------------------
        private static void TextdateiErzeugen(string name, string inhalt)
        // ---------------------------------------------------------
        {
            // Overwrites any existing file (append is false) in the system default encoding. Any
            // exception, such as a missing temp folder, is caught and ignored, so OK still closes
            // the dialog and the notice will appear again next time.
            try
            {
                StreamWriter sw = new StreamWriter(name, false, System.Text.Encoding.Default);
                sw.WriteLine(inhalt);
                sw.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
