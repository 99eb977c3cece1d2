/*
 * Checks whether the scheduled task MaschinenStoppWakeup exists on this computer and whether the
 * expected files are in a given folder. The constructor runs schtasks once, filtered to lines
 * naming the task, and waits for the output file in the TEMP folder to be written. Only then does
 * it start the 800 ms timer, so the first tick finds the file. Each tick runs one check, marks it
 * OK or error and counts failures, and the last tick also shows the summary.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using System;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace MaschinenStoppSetup {
  /// <summary>
  /// Interaktionslogik für TaskTestDlgBox.xaml
  /// </summary>
  public partial class TaskTestDlgBox : Window {
    public int done = 0;
    public int anzahl_fehler = 0;
    /// <summary>
    /// Folder searched for MaschinenStoppWakeup.exe, wol.exe, MaschinenStoppWakeup.ini and
    /// Wakeup.log.
    /// </summary>
    public string gl_testpfad = "";
    public TaskTestDlgBox(string testpfad) {
      InitializeComponent();
      Owner = Application.Current.MainWindow;
      gl_testpfad = testpfad;
      ImageOK1.Visibility = Visibility.Hidden;
      ImageOK2.Visibility = Visibility.Hidden;
      ImageOK3.Visibility = Visibility.Hidden;
      ImageOK4.Visibility = Visibility.Hidden;
      ImageError1.Visibility = Visibility.Hidden;
      ImageError2.Visibility = Visibility.Hidden;
      ImageError3.Visibility = Visibility.Hidden;
      ImageError4.Visibility = Visibility.Hidden;
      string TempDir = System.Environment.GetEnvironmentVariable("TEMP");
      // find /I keeps only the lines that contain the task name, ignoring case, and the redirect
      // writes them to schtasks.txt. If nothing matches, the file is still created but empty.
      string argumente = @"/c schtasks.exe /query | find /I " + '"' + "MaschinenStoppWakeup" + '"' + " >" + '"' + TempDir + @"\schtasks.txt" + '"';
      string befehl = @"cmd.exe";
      StartProcess(befehl, argumente, true);
      LabelStatus.Content = "Test läuft...";
      DispatcherTimer dispatcherTimer = new DispatcherTimer();
      dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
      dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 800);
      dispatcherTimer.Start();
    }
    /// <summary>
    /// One step per tick: 0 task listed, 1 task ready, 2 program files present, 3 log present and
    /// summary, after which the timer stops.
    /// </summary>
    private void dispatcherTimer_Tick(object sender, EventArgs e) {
      string TempDir = System.Environment.GetEnvironmentVariable("TEMP");
      string s = "";
      if (done == 0) {
        try {
          // A missing or unreadable file is ignored and leaves s empty, which then counts as a
          // failed check.
          StreamReader sr = new StreamReader(TempDir+@"\schtasks.txt", Encoding.Default);
          s = sr.ReadToEnd();
          sr.Close();
        }
        catch (Exception ex) {
        }
        if (s.ToLower().Contains("maschinenstoppwakeup")) {
          ImageOK1.Visibility = Visibility.Visible;
        }
        else {
          ImageError1.Visibility = Visibility.Visible;
          anzahl_fehler++;
        }
      }
      if (done == 1) {
        try {
          StreamReader sr = new StreamReader(TempDir + @"\schtasks.txt", Encoding.Default);
          s = sr.ReadToEnd();
          sr.Close();
        }
        catch (Exception ex) {
        }
        // The file holds only the task's lines, so this checks their status text in either the
        // German or the English wording.
        if ((s.ToLower().Contains("bereit")) || (s.ToLower().Contains("ready"))) {
          ImageOK2.Visibility = Visibility.Visible;
        }
        else {
          ImageError2.Visibility = Visibility.Visible;
          anzahl_fehler++;
        }
      }
      if (done == 2) {
        // All three files must be present. Any missing file adds exactly one to the error count.
        if( System.IO.File.Exists(gl_testpfad+ @"\MaschinenStoppWakeup.exe")
          && System.IO.File.Exists(gl_testpfad + @"\wol.exe")
          && System.IO.File.Exists(gl_testpfad + @"\MaschinenStoppWakeup.ini")) { 
          ImageOK3.Visibility = Visibility.Visible;
        }
        else {
          ImageError3.Visibility = Visibility.Visible;
          anzahl_fehler++;
        }
      }
      if (done == 3) {
        if (System.IO.File.Exists(gl_testpfad + @"\Wakeup.log")) {
          ImageOK4.Visibility = Visibility.Visible;
        }
        else {
          ImageError4.Visibility = Visibility.Visible;
          anzahl_fehler++;
        }
        if (anzahl_fehler == 0) {
          LabelStatus.Content = "Test beendet - alles OK";
          LabelStatus.Foreground = Brushes.Green;
        }
        else {
          LabelStatus.Content = "Test beendet - es trat(en) " + anzahl_fehler + " Fehler auf";
          LabelStatus.Foreground = Brushes.Red;
        }
        (sender as DispatcherTimer).Stop();
      }

      done++;
    }

    /// <summary>
    /// Returns true only if the UNC path of MaschinenStopp$ on the given server exists.
    /// </summary>
    private bool ShareExists(string server) {
      bool result = false;
      if (System.IO.Directory.Exists(@"\\" + server + @"\MaschinenStopp$")) {
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Proves write access by creating and then deleting Testfile.txt in the folder. Any exception
    /// yields false.
    /// </summary>
    private bool FolderWriteable(string testfolder) {
      bool result = true;
      try {
        StreamWriter sw = new StreamWriter(testfolder + "\\Testfile.txt", false, Encoding.Default);
        sw.WriteLine("Test");
        sw.Close();
        File.Delete(testfolder + "\\Testfile.txt");
      }
      catch (Exception ex) {
        result = false;
      }

      return result;
    }
    /// <summary>
    /// Starts a program with a visible window. When wait is set, the caller's thread blocks until
    /// the program exits.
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
  }

}
