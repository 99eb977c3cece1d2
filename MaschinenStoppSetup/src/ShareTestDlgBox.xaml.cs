/*
 * Tests a server's MaschinenStopp$ share from this machine, running one check per 800 ms timer
 * tick so each result mark appears before the next check starts. A step counter picks the check,
 * and a failure count kept across ticks decides the final green or red status. The share check
 * only asks whether the UNC path exists. The folder checks prove write access by creating and
 * deleting a test file.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using System;
using System.IO;
using System.Text;

namespace MaschinenStoppSetup {
  /// <summary>
  /// Interaktionslogik für ShareTestDlgBox.xaml
  /// </summary>
  public partial class ShareTestDlgBox : Window {
    /// <summary>
    /// Index of the next check. The timer stops after index 3 and leaves it at 4.
    /// </summary>
    public int done = 0;
    public int anzahl_fehler=0;
    public string gl_server = "";
    public ShareTestDlgBox(string server) {
      gl_server = server;
      InitializeComponent();
      Owner = Application.Current.MainWindow;
      // All marks start hidden so that only those set by a finished check show.
      ImageOK1.Visibility = Visibility.Hidden;
      ImageOK2.Visibility = Visibility.Hidden;
      ImageOK3.Visibility = Visibility.Hidden;
      ImageOK4.Visibility = Visibility.Hidden;
      ImageError1.Visibility = Visibility.Hidden;
      ImageError2.Visibility = Visibility.Hidden;
      ImageError3.Visibility = Visibility.Hidden;
      ImageError4.Visibility = Visibility.Hidden;
      DispatcherTimer dispatcherTimer = new DispatcherTimer();
      dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
      dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 800);
      dispatcherTimer.Start();
      LabelStatus.Content = "Test läuft...";
   }
    /// <summary>
    /// done selects the step: 0 share, 1 Wakeup, 2 Hibernate, 3 Hibernate\Users and the summary.
    /// Step 3 stops the timer, so results stay unchanged.
    /// </summary>
    private void dispatcherTimer_Tick(object sender, EventArgs e) {
      if (done == 0) {
        if (ShareExists(gl_server)) {
          ImageOK1.Visibility = Visibility.Visible;
        }
        else {
          ImageError1.Visibility = Visibility.Visible;
          anzahl_fehler++;
        }
      }
      if (done == 1) {
        if (FolderWriteable(@"\\" + gl_server + @"\MaschinenStopp$\Wakeup")) {
          ImageOK2.Visibility = Visibility.Visible;
        }
        else {
          ImageError2.Visibility = Visibility.Visible;
          anzahl_fehler++;
        }
      }
      if (done == 2) {
        if (FolderWriteable(@"\\" + gl_server + @"\MaschinenStopp$\Hibernate")) {
          ImageOK3.Visibility = Visibility.Visible;
        }
        else {
          ImageError3.Visibility = Visibility.Visible;
          anzahl_fehler++;
        }
      }
      if (done == 3) {
        if (FolderWriteable(@"\\" + gl_server + @"\MaschinenStopp$\Hibernate\Users")) {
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
          // For example, two failed checks give "Test beendet - es trat(en) 2 Fehler auf".
          LabelStatus.Content = "Test beendet - es trat(en) " + anzahl_fehler + " Fehler auf";
          LabelStatus.Foreground = Brushes.Red;
        }
        (sender as DispatcherTimer).Stop();
      }

      done++;
    }    
    private bool ShareExists(string server) {
      bool result = false;
      // Directory.Exists reports false instead of throwing when the server or share cannot be
      // reached.
      if (System.IO.Directory.Exists(@"\\" + server + @"\MaschinenStopp$")) {
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Writes Testfile.txt into the folder and deletes it again. A failure at either step,
    /// including a failed delete, yields false.
    /// </summary>
    private bool FolderWriteable(string testfolder) {
      bool result = true;
      try {
        StreamWriter sw = new StreamWriter(testfolder+"\\Testfile.txt", false, Encoding.Default);
        sw.WriteLine("Test");
        sw.Close();
        File.Delete(testfolder + "\\Testfile.txt");
      }
      catch (Exception ex) {
        result = false;
      }

      return result;
    }
  }

}
