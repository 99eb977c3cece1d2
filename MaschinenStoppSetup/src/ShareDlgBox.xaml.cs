/*
 * Sets up and checks the hidden network share MaschinenStopp$ for the setup program. Creating the
 * share runs a fixed chain of external commands in order: remove any old share, create the Wakeup
 * and Hibernate folders, widen their permissions, copy two files from the program's own folder,
 * then share the chosen directory. Afterwards the local computer name goes into the computer box.
 * That box's change handler writes the name to servername.txt beside the program. Testing and the
 * manual instructions open separate modal dialogs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Diagnostics;
using System;
using System.IO;
using System.Text;

namespace MaschinenStoppSetup {
  /// <summary>
  /// Interaktionslogik für ShareDlgBox.xaml
  /// </summary>
  public partial class ShareDlgBox : Window {
    /// <summary>
    /// Folder that holds the running assembly, without a trailing backslash. It is the source for
    /// the copied files and the location of servername.txt.
    /// </summary>
    public string owndir = "";
    public ShareDlgBox() {
      InitializeComponent();
      Owner = Application.Current.MainWindow;
      string fullName = Assembly.GetExecutingAssembly().Location;
      // Cuts at the last backslash, so C:\Setup\App.exe gives C:\Setup. If the path has no
      // backslash, owndir stays empty.
      int pos = fullName.LastIndexOf("\\");
      if( pos>-1) {
        owndir = fullName.Substring(0, pos);
      }
    }

    private void ButtonFreigabeErstellen_Click(object sender, RoutedEventArgs e) {
      string verzeichnis = TextBoxVerzeichnis.Text;
      // A quote inside the path would end the quoted arguments built below too early, so such
      // input is refused before any command runs.
      if (verzeichnis.Contains("\"")) {
        MessageBox.Show("Das Verzeichnis darf keine Anführungszeichen enthalten.");
        return;
      }
      // Deleting any existing share first lets the later net share calls bind the name to the
      // newly chosen directory.
      StartProcess("net.exe", "share MaschinenStopp$ /d /yes", true);
      StartProcess("cmd.exe", "/c md \""+ verzeichnis+ "\"", true);
      StartProcess("cmd.exe", "/c md \"" + verzeichnis + @"\Wakeup""", true);
      StartProcess("cmd.exe", "/c md \"" + verzeichnis + @"\Hibernate""", true);
      StartProcess("cmd.exe", "/c md \"" + verzeichnis + @"\Hibernate\Users""", true);
      // With /E, cacls edits the existing access list instead of replacing it, and /G grants
      // change rights. Each folder is granted to the group under both the name Jeder and the name
      // Everyone, since the group's name depends on the Windows language.
      StartProcess("cacls.exe", "\"" + verzeichnis + @"\Hibernate"" /E /G Jeder:C", true);
      StartProcess("cacls.exe", "\"" + verzeichnis + @"\Hibernate\Users"" /E /G Jeder:C", true);
      StartProcess("cacls.exe", "\"" + verzeichnis + @"\Wakeup"" /E /G Jeder:C", true);
      StartProcess("cacls.exe", "\"" + verzeichnis + @"\Hibernate"" /E /G Everyone:C", true);
      StartProcess("cacls.exe", "\"" + verzeichnis + @"\Hibernate\Users"" /E /G Everyone:C", true);
      StartProcess("cacls.exe", "\"" + verzeichnis + @"\Wakeup"" /E /G Everyone:C", true);
      StartProcess("cmd.exe", @"/c copy """ + owndir + @"\PublicHolidays.txt"" """ + verzeichnis + @"\Wakeup""",true);
      StartProcess("cmd.exe", @"/c copy """ + owndir + @"\AllComputers.profile"" """ + verzeichnis + @"\Hibernate""", true);
      StartProcess("net.exe", "share MaschinenStopp$=\"" + TextBoxVerzeichnis.Text + "\" /grant:Everyone,FULL", true);
      StartProcess("net.exe", "share MaschinenStopp$=\"" + TextBoxVerzeichnis.Text + "\" /grant:Jeder,FULL", true);
      // Filling the box fires TextBoxComputer_TextChanged, which stores this name in
      // servername.txt.
      string compname = System.Environment.GetEnvironmentVariable("COMPUTERNAME");
      TextBoxComputer.Text = compname;

      UniversalDlgBox dlg = new UniversalDlgBox();
      dlg.Title = "Freigabe erstellt";
      dlg.LabelText1.Content = "Die Freigabe wurde auf diesem Computer erstellt. ";
      dlg.LabelText2.Content = "Über 'Freigabe testen' können Sie die Funktionstüchtigkeit überprüfen."; 
      dlg.ShowDialog();
      if (dlg.DialogResult.HasValue) {
        bool result = dlg.DialogResult.Value;
      }
    }
    /// <summary>
    /// Runs a program with a visible console window. When wait is set, the calling UI thread blocks
    /// until the program exits, which keeps the commands above in strict order.
    /// </summary>
    public void StartProcess(string befehl, string argumente, bool wait) {
      Process p1 = new Process();
      ProcessStartInfo info = new ProcessStartInfo();
      p1.StartInfo = info;
      info.CreateNoWindow = false;
      info.UseShellExecute = false;
      info.FileName = befehl;
      info.WindowStyle = ProcessWindowStyle.Normal;
      info.Arguments = argumente;
      p1.Start();
      if (wait) {
        p1.WaitForExit();
      }
      p1.Close();
    }
    private void ButtonManuell_Click(object sender, RoutedEventArgs e) {
      ShareManualDlgBox manDlgBox = new ShareManualDlgBox();
      manDlgBox.ShowDialog();
      if (manDlgBox.DialogResult.HasValue) {
        bool result = manDlgBox.DialogResult.Value;
      }
    }

    private void ButtonFreigabeTesten_Click(object sender, RoutedEventArgs e) {
      if (TextBoxComputer.Text.Trim()=="") {
        MessageBox.Show("Bitte tragen Sie den Namen des Computers ein, auf dem sich die Freigabe MaschinenStopp$ befindet.");
        return;
      }
      ShareTestDlgBox testDlgBox = new ShareTestDlgBox(TextBoxComputer.Text);
      testDlgBox.LabelHeadline.Content = @"\\" + TextBoxComputer.Text + @"\MaschinenStopp$";
      testDlgBox.ShowDialog();
      if (testDlgBox.DialogResult.HasValue) {
        bool result = testDlgBox.DialogResult.Value;
      }
    }

    private void TextBoxComputer_TextChanged(object sender, TextChangedEventArgs e) {
      // Runs on every keystroke, so the file always holds the box's current text.
      TextdateiErzeugen(owndir+"\\servername.txt", TextBoxComputer.Text);
    }
    /// <summary>
    /// Replaces the file with the text and a line break in the system's default code page. Any
    /// exception is discarded.
    /// </summary>
    private void TextdateiErzeugen(string name, string inhalt) {
      try {
        StreamWriter sw = new StreamWriter(name, false, Encoding.Default);
        sw.WriteLine(inhalt);
        sw.Close();
      }
      catch (Exception ex) {
      }
    }
  }
}
