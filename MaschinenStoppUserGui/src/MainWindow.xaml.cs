/*
 * Runs the user window of a power-management client with three tabs: a wake-up schedule, an idle
 * hibernate, standby or shutdown profile with weekly exclusion slots, and ad-hoc actions. Settings
 * are key=value text files under the program folder and on a server share whose UNC path is built
 * from the server name in MaschinenStopp.ini. Each save writes a local file with a checksum line
 * and then copies it to the share on a thread pool thread. A 3-second DispatcherTimer starts share
 * and service listings on the thread pool on one tick and reads their temp files on the next,
 * which sets the online and service labels; a 1-second timer loads the wake-up file once and
 * watches a license flag. Ad-hoc actions and refresh requests are made only by writing or deleting
 * flag files in the Commands folder.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using System.Threading;
using System.Globalization;  // NumberStyles

namespace MaschinenStoppUserGui
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Counts ticks of the 3-second timer. The online and offline labels are only updated once
        /// it is above 0, so the first tick, before any share listing has been read, leaves them
        /// blank.
        /// </summary>
        public int timercounter;
        /// <summary>
        /// Set when an ad-hoc hibernate, standby or shutdown flag is written. The 3-second tick
        /// clears it once none of the three flag files exists any more, and then shows the save
        /// button again.
        /// </summary>
        public bool adhoc_hibernation_running;
        /// <summary>
        /// Static, so every MainWindow instance shares one parsed profile. EffectiveProfileEinlesen
        /// resets and refills it, and EffectiveProfileAnzeigen only reads it.
        /// </summary>
        public static MaschinenStoppProfile EffektivesProfil = new MaschinenStoppProfile();
        /// <summary>
        /// Server name from MaschinenStopp.ini. An empty value or "&lt;not set&gt;" makes the
        /// 1-second tick show the standalone hint and disable the wake-up refresh image.
        /// </summary>
        public string server = "";
        /// <summary>
        /// Folder of the running assembly, derived in the constructor. Every local path (data,
        /// temp, Commands, Exclusion, Log) is built from it, so it has to be set before any file
        /// access.
        /// </summary>
        public string owndir = "";
        public string username = "";
        public string hostname = "";
        /// <summary>
        /// Replaced in MaschinenStoppIniEinlesen by the UNC path \\server\MaschinenStopp$; this
        /// relative default only applies until then.
        /// </summary>
        public string MaschinenStoppShare = "MaschinenStopp$";
        /// <summary>
        /// Set once in the constructor from GetMacAddress and written as the first line of every
        /// saved wake-up file.
        /// </summary>
        public string MacAddress = "";
        /// <summary>
        /// Concatenation of the hibernate text box values; HashCheck compares an older copy of it
        /// with a fresh one to detect edits.
        /// </summary>
        public string gl_hibernate_hash = "";
        /// <summary>
        /// The inverse of gl_online, refreshed on every 3-second tick after the first one.
        /// </summary>
        public bool NoServerFound;
        /// <summary>
        /// When true, HashCheck returns at once without comparing or prompting.
        /// </summary>
        public bool gl_no_hashcheck;
        /// <summary>
        /// Result of the last share listing check. Saving the wake-up schedule is refused while it
        /// is false, and it stays false until the first check, made on the second 3-second tick
        /// about 6 s after start.
        /// </summary>
        public bool gl_online;
        private string sysadmintext = "Dieser Wert wurde vom Systemadministrator eingestellt und kann nicht geändert werden.";
        /// <summary>
        /// Phase counter for the share check: value 1 starts a listing, value 2 reads it and resets
        /// to -4, so after the first cycle a listing starts every 6 ticks (18 s) and is read 3 s
        /// later.
        /// </summary>
        public int CheckDirShareOutput_counter;
        /// <summary>
        /// Only the value 2 is acted on, and the counter keeps growing afterwards, so the 1-second
        /// timer loads the wake-up file exactly once.
        /// </summary>
        public int CheckDirWakeupOutput_counter;
        /// <summary>
        /// Runs the same -4 to 2 cycle as CheckDirShareOutput_counter, for the started-services
        /// listing.
        /// </summary>
        public int ServiceOutput_counter;

        /// <summary>
        /// Keeps the license dialog to at most one showing per run, even though the flag file is
        /// checked every second.
        /// </summary>
        public bool license_warning_showed;

        /// <summary>
        /// The order of steps matters here: owndir is derived before the tab choice reads
        /// temp\startup.txt, the INI and share path are read before anything uses the share, and
        /// the profile is parsed before it is shown. The timers start only after all of that, so
        /// their first ticks see a fully filled window.
        /// </summary>
        public MainWindow()
        {

          InitializeComponent();
          // Topmost only for the first seconds; the first 3-second tick sets it back to false.
          this.Topmost = true;
          // Only the first argument is looked at. It picks the starting tab and takes precedence
          // over the tab remembered in temp\startup.txt.
          String[] mywmArgs = App.mArgs;
          // Stays empty when the argument matches none of the three switches, which makes
          // RegisterkarteEinstellen fall back to startup.txt.
          String mywSelectTab = "";		// register-tab with input focus, on application start


          // Commandline Args
          if (mywmArgs[0] != null)
          {
              // The comparison ignores case and surrounding spaces, so "-WakeUp " also selects the
              // wake-up tab.
              if (mywmArgs[0].ToLower().Trim() == "-wakeup")    // aus Taskleiste - Rechtsklick - Profil: Aufwecken
              {
                  mywSelectTab = "wakeup";
              }
              if (mywmArgs[0].ToLower().Trim() == "-hibernate")    // aus Taskleiste - Rechtsklick - Profil: Herunterfahren
              {
                  mywSelectTab = "hibernate";
              }
              if (mywmArgs[0].ToLower().Trim() == "-advanced")    // aus Taskleiste - Doppelklick, SMB-Dienst laeuft nicht
              {
                  mywSelectTab = "advanced";
              }

          }



          // Labels mit Texten füllen
          this.LabelOnOfflineAdvanced.Content = "";
          this.LabelOnOfflineWakeup.Content = "";
          this.LabelOnOfflineHibernate.Content = "";
          // Gray is set only here; SetLabelOnline and SetLabelOffline later change just the text,
          // never the color.
          this.LabelOnOfflineAdvanced.Foreground = Brushes.Gray;
          this.LabelOnOfflineWakeup.Foreground = Brushes.Gray;
          this.LabelOnOfflineHibernate.Foreground = Brushes.Gray;
          this.TextBoxMacAddress.Foreground = Brushes.Gray;

          // Labels zeitweise unsichtbar machen
          LabelNoServiceWakeup.Visibility = System.Windows.Visibility.Hidden;
          LabelNoServiceHibernate.Visibility = System.Windows.Visibility.Hidden;
          LabelNoServiceAdvanced.Visibility = System.Windows.Visibility.Hidden;
          // Shown later by the 1-second tick whenever no server is configured.
          TextBoxHinweisStandalone.Visibility = System.Windows.Visibility.Hidden;

          // The license banners on all three tabs stay hidden until the 1-second tick finds
          // temp\EvalExpired.flag.
          RectangleLicenseExpiredWakeup.Visibility = System.Windows.Visibility.Hidden;
          LabelLicenseExpiredWakeup.Visibility = System.Windows.Visibility.Hidden;

          RectangleLicenseExpiredHibernate.Visibility = System.Windows.Visibility.Hidden;
          LabelLicenseExpiredHibernate.Visibility = System.Windows.Visibility.Hidden;

          RectangleLicenseExpiredAdvanced.Visibility = System.Windows.Visibility.Hidden;
          LabelLicenseExpiredAdvanced.Visibility = System.Windows.Visibility.Hidden;



          String location = System.Reflection.Assembly.GetExecutingAssembly().Location;  // Programmpfad ermitteln, ersetzt "Application.StartupPath"
          // The folder is everything before the last backslash, e.g. C:\App\Gui.exe gives C:\App.
          // Without a backslash owndir stays empty and every later path becomes relative to the
          // working directory.
          int i = location.LastIndexOf("\\");
          if (i > -1)
          {
              owndir = location.Substring(0,i);
          }



          // Has to run after owndir is set, because with no argument it reads
          // owndir\temp\startup.txt.
          RegisterkarteEinstellen(mywSelectTab);

          // username names the per-user profile file and hostname the wake-up file; both are used
          // to build file names on the local disk and on the share.
          this.username = Environment.UserName;
          this.hostname = Environment.GetEnvironmentVariable("COMPUTERNAME");

          // Ahoc Elemente
          LabelHinweisAdhoc.Visibility = System.Windows.Visibility.Hidden;
          // The hint and the cancel button become visible only through the ad-hoc image handlers
          // and the 3-second tick.
          RectangleHinweisAdhoc.Visibility = System.Windows.Visibility.Hidden;
          ButtonCancelShutdown.Visibility = System.Windows.Visibility.Hidden;


     
          // ComboBoxHibernate: Combobox befüllen
          this.ComboBoxHibernate.Items.Add("in den Ruhezustand fahren");
          // The save handler maps these texts back by substring ("ruhezustand", "herunter",
          // "standby"), so changing an entry's wording changes which action gets written.
          this.ComboBoxHibernate.Items.Add("in den Standby-Modus versetzen");
          this.ComboBoxHibernate.Items.Add("herunterfahren");
          // Default selection only; EffectiveProfileAnzeigen overwrites it from the profile's
          // action a few lines below.
          this.ComboBoxHibernate.Text = "in den Ruhezustand fahren";


          this.GridHibernate.Visibility = System.Windows.Visibility.Visible;


          // INI-Datei einlesen (aktuell nur server)
          MaschinenStoppIniEinlesen();

          // effective.profile einlesen:

          EffectiveProfileEinlesen();
          // Runs even when reading failed; it then shows the slots cleared at the start of
          // EffectiveProfileEinlesen.
          EffectiveProfileAnzeigen();

          // The chosen address is that of the fastest adapter with a full-length address; an empty
          // result leaves "Mac-Adresse:" blank here and "MacAddress=" empty in saved wake-up
          // files.
          MacAddress = GetMacAddress();

          // Example: host PC01, user user1 and address 001A2B3C4D5E give "PC01 | user1 |
          // Mac-Adresse: 001A2B3C4D5E".
          TextBoxMacAddress.Text = hostname + " | " + username + " | Mac-Adresse: " + MacAddress;

          // AdhocExclusion
          AdhocExclusionAnzeigen();

          // Timer 1 (fuer online, offline und adhoc) auf 3 Sekunden Aufruf initialisieren:
          DispatcherTimer dispatcherTimer = new DispatcherTimer();
          // DispatcherTimer ticks run on the UI thread, so the handler may touch controls directly
          // but must not block; that is why the listings it needs are made on the thread pool.
          dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
          dispatcherTimer.Interval = new TimeSpan(0, 0, 3);
          dispatcherTimer.Start();


          // Timer 2 ("Aufwecken"-Werte einlesen) auf 1 Sekunde Aufruf initialisieren:
          DispatcherTimer dispatcherTimerWakeupEinlesen = new DispatcherTimer();
          // Ticks every second for the whole run; it loads the wake-up file once and re-checks the
          // standalone and license state on every tick.
          dispatcherTimerWakeupEinlesen.Tick += new EventHandler(dispatcherTimerWakeupEinlesen_Tick);
          dispatcherTimerWakeupEinlesen.Interval = new TimeSpan(0, 0, 1);
          dispatcherTimerWakeupEinlesen.Start();


          // UserName in temp Verzeichnis von MStopp schreiben
          if (this.username.ToLower() != "system")
          {
              // Skipped for the SYSTEM account, compared case-insensitively. The file holds just
              // the user name plus a line break and is overwritten at each start.
              TextdateiErzeugen(owndir + "\\temp\\LastUser.txt", this.username);
          }

          // DirWakeupOutput erzeugen:
          this.CreateDirWakeupOutput();

        }

        /// <summary>
        /// Fills the shared EffektivesProfil from owndir\data\Effective.profile in three passes: a
        /// completeness check over the whole text, a line-by-line read in which the first matching
        /// line wins for each key, and then the cutting of the &lt;NoOverride&gt; and
        /// &lt;Maintenance&gt; markers into the scope fields. A missing, incomplete or unreadable
        /// file shows a message box and returns early.
        /// </summary>
        private void EffectiveProfileEinlesen()
        {
          string s = "";
          string idletime = "";
          string delay = "";
          string action = "";
          string directhibernation = "";

          // Clearing first means a key that is absent ends up as an empty string rather than
          // keeping an older value; GetValue also relies on "" to tell that a key is still unset.
          EffektivesProfil.Server = "";
          EffektivesProfil.Action = "";
          EffektivesProfil.IdleTimeScope = "";
          EffektivesProfil.DelayScope = "";
          EffektivesProfil.ActionScope = "";
          EffektivesProfil.DirectHibernationScope = "";
          // 7 rows for the days (0 Monday to 6 Sunday, matching the mon..sun keys below) by 3
          // slots per day.
          for (int i = 0; i < 7; i++)
          {
              for (int j = 0; j < 3; j++)
              {
                  EffektivesProfil.RegularExclusions[i, j] = "";
                  EffektivesProfil.RegularExclusionsScope[i, j] = "";
              }
          }

          // The paths use "Data" here and "data" below; both name the same folder because Windows
          // file names are case-insensitive.
          if (!File.Exists(this.owndir + "\\Data" + "\\Effective.profile") && !File.Exists(this.owndir + "\\Data" + "\\Effective.profile"))
          {
              // Reading stops here, so the profile keeps the cleared strings and the screen shows
              // empty slots.
              msg("Datei " + this.owndir + "\\Data" + "\\Effective.profile fehlt. Läuft der MaschinenStopp-Dienst?");
              return;
          }

          // Eingelesene effective.profile darauf pruefen, ob alle Werte vorkommen


          bool profile_completeness_check_failed;
          string inhalt;

          try
          {
              profile_completeness_check_failed = false;
              inhalt = "";
              // ReadToEnd returns the whole remaining file, so the loop body runs once for a
              // non-empty file; for an empty file Peek is -1 at once, inhalt stays "" and every
              // check below fails.
              StreamReader sr = new StreamReader(this.owndir + "\\data" + "\\Effective.profile", Encoding.Default);
              while (sr.Peek() != -1)
              {
                  inhalt = sr.ReadToEnd();
              }
              sr.Close();

              // Each key is looked for only as a case-insensitive substring anywhere in the text,
              // so it need not start a line; "server" is not required at all.
              if (!inhalt.ToLower().Contains("idletime") || !inhalt.ToLower().Contains("delay"))
                  profile_completeness_check_failed = true;

              if (!inhalt.ToLower().Contains("action") || !inhalt.ToLower().Contains("directhibernation"))
                  profile_completeness_check_failed = true;

              // All 21 slot keys mon0 to sun2 have to appear, even when their values are empty or
              // <undefined>.
              if (!inhalt.ToLower().Contains("mon0") || !inhalt.ToLower().Contains("mon1") || !inhalt.ToLower().Contains("mon2"))
                  profile_completeness_check_failed = true;

              if (!inhalt.ToLower().Contains("tue0") || !inhalt.ToLower().Contains("tue1") || !inhalt.ToLower().Contains("tue2"))
                  profile_completeness_check_failed = true;

              if (!inhalt.ToLower().Contains("wed0") || !inhalt.ToLower().Contains("wed1") || !inhalt.ToLower().Contains("wed2"))
                  profile_completeness_check_failed = true;

              if (!inhalt.ToLower().Contains("thu0") || !inhalt.ToLower().Contains("thu1") || !inhalt.ToLower().Contains("thu2"))
                  profile_completeness_check_failed = true;

              if (!inhalt.ToLower().Contains("fri0") || !inhalt.ToLower().Contains("fri1") || !inhalt.ToLower().Contains("fri2"))
                  profile_completeness_check_failed = true;

              if (!inhalt.ToLower().Contains("sat0") || !inhalt.ToLower().Contains("sat1") || !inhalt.ToLower().Contains("sat2"))
                  profile_completeness_check_failed = true;

              if (!inhalt.ToLower().Contains("sun0") || !inhalt.ToLower().Contains("sun1") || !inhalt.ToLower().Contains("sun2"))
                  profile_completeness_check_failed = true;

              // An incomplete file is rejected as a whole; no partial values are applied.
              if (profile_completeness_check_failed == true)
              {
                  msg("Datei " + this.owndir + "\\Data" + "\\Effective.profile ist unvollständig und kann nicht verarbeitet werden.");
                  return;
              }
          }
          catch (Exception)
          {
          }



          // If the completeness check itself threw, for example on a read error, that exception
          // was swallowed above and this second read is still tried; its own catch then reports
          // the problem.
          try
          {
              // A second, separate read of the same file. Each line is offered to every key, and
              // GetValue fills only a key that is still empty.
              StreamReader sr = new StreamReader(this.owndir + "\\data" + "\\Effective.profile", Encoding.Default);
              while (sr.Peek() != -1)
              {
                 // Current row:

                  s = sr.ReadLine();

                 // Example: a line "server=srv01" sets Server to "srv01"; any later non-empty
                 // server line is ignored because the value is already set.
                 EffektivesProfil.Server = GetValue(s, "server", EffektivesProfil.Server);

                 // The four scalars are kept as raw strings first, because the markers have to be
                 // cut off before the numbers can be parsed.
                 idletime = GetValue(s, "idletime", idletime);
                 delay = GetValue(s, "delay", delay);
                 action = GetValue(s, "action", action);
                 directhibernation = GetValue(s, "directhibernation", directhibernation);


                 // The row index is the weekday (mon 0 to sun 6), the column is the slot number
                 // from the key's last digit.
                 EffektivesProfil.RegularExclusions[0, 0] = GetValue(s, "mon0", EffektivesProfil.RegularExclusions[0, 0]);
                 EffektivesProfil.RegularExclusions[0, 1] = GetValue(s, "mon1", EffektivesProfil.RegularExclusions[0, 1]);
                 EffektivesProfil.RegularExclusions[0, 2] = GetValue(s, "mon2", EffektivesProfil.RegularExclusions[0, 2]);
                 EffektivesProfil.RegularExclusions[1, 0] = GetValue(s, "tue0", EffektivesProfil.RegularExclusions[1, 0]);
                 EffektivesProfil.RegularExclusions[1, 1] = GetValue(s, "tue1", EffektivesProfil.RegularExclusions[1, 1]);
                 EffektivesProfil.RegularExclusions[1, 2] = GetValue(s, "tue2", EffektivesProfil.RegularExclusions[1, 2]);
                 EffektivesProfil.RegularExclusions[2, 0] = GetValue(s, "wed0", EffektivesProfil.RegularExclusions[2, 0]);
                 EffektivesProfil.RegularExclusions[2, 1] = GetValue(s, "wed1", EffektivesProfil.RegularExclusions[2, 1]);
                 EffektivesProfil.RegularExclusions[2, 2] = GetValue(s, "wed2", EffektivesProfil.RegularExclusions[2, 2]);
                 EffektivesProfil.RegularExclusions[3, 0] = GetValue(s, "thu0", EffektivesProfil.RegularExclusions[3, 0]);
                 EffektivesProfil.RegularExclusions[3, 1] = GetValue(s, "thu1", EffektivesProfil.RegularExclusions[3, 1]);
                 EffektivesProfil.RegularExclusions[3, 2] = GetValue(s, "thu2", EffektivesProfil.RegularExclusions[3, 2]);
                 EffektivesProfil.RegularExclusions[4, 0] = GetValue(s, "fri0", EffektivesProfil.RegularExclusions[4, 0]);
                 EffektivesProfil.RegularExclusions[4, 1] = GetValue(s, "fri1", EffektivesProfil.RegularExclusions[4, 1]);
                 EffektivesProfil.RegularExclusions[4, 2] = GetValue(s, "fri2", EffektivesProfil.RegularExclusions[4, 2]);
                 EffektivesProfil.RegularExclusions[5, 0] = GetValue(s, "sat0", EffektivesProfil.RegularExclusions[5, 0]);
                 EffektivesProfil.RegularExclusions[5, 1] = GetValue(s, "sat1", EffektivesProfil.RegularExclusions[5, 1]);
                 EffektivesProfil.RegularExclusions[5, 2] = GetValue(s, "sat2", EffektivesProfil.RegularExclusions[5, 2]);
                 EffektivesProfil.RegularExclusions[6, 0] = GetValue(s, "sun0", EffektivesProfil.RegularExclusions[6, 0]);
                 EffektivesProfil.RegularExclusions[6, 1] = GetValue(s, "sun1", EffektivesProfil.RegularExclusions[6, 1]);
                 EffektivesProfil.RegularExclusions[6, 2] = GetValue(s, "sun2", EffektivesProfil.RegularExclusions[6, 2]);

              }

              sr.Close();

          }
          catch (Exception e)
          {
              // Returning here skips the marker cutting and number parsing, so IdleTime, Delay and
              // DirectHibernation keep the values of an earlier read.
              msg("Datei " + this.owndir + "\\Data" + "\\Effective.profile kann nicht gelesen werden: " + e.Message);
              return;
          }


          // **** exklusion, we want to know: overwriting?

          int z;

          // Idletime
          z = get_position_nooverride(idletime);
          // Example: "30<NoOverride>" lowercased has "nooverride" at index 3, so Substring(0, 2)
          // keeps "30" and drops the "<" in front of it; the same cut is used for every marker
          // below.
          if (z > -1)   // "<NoOverride>"
          {
              idletime = idletime.Substring(0, z - 1);
              // This scope string is what EffectiveProfileAnzeigen tests to disable the matching
              // control.
              EffektivesProfil.IdleTimeScope = "<NoOverride>";
          }

          // Delay
          z = get_position_nooverride(delay);
          if (z > -1)   // "<NoOverride>"
          {
              delay = delay.Substring(0, z - 1);
              EffektivesProfil.DelayScope = "<NoOverride>";
          }

          // Action
          z = get_position_nooverride(action);
          if (z > -1)   // "<NoOverride>"
          {
              action = action.Substring(0, z - 1);
              EffektivesProfil.ActionScope = "<NoOverride>";
          }

          // DirectHibernation
          z = get_position_nooverride(directhibernation);
          if (z > -1)   // "<NoOverride>"
          {
              directhibernation = directhibernation.Substring(0, z - 1);
              EffektivesProfil.DirectHibernationScope = "<NoOverride>";
          }


          // int values from string for later use; an empty or invalid value gives 0, for
          // DirectHibernation -1 (off)
          EffektivesProfil.IdleTime           = int.TryParse(idletime, out z) ? z : 0;
          // int.TryParse with its default style accepts surrounding spaces and a leading sign, so
          // " 45 " gives 45, while "45min" fails and gives 0.
          EffektivesProfil.Delay              = int.TryParse(delay, out z) ? z : 0;
          // The action stays text; both the display and the save match it by substring.
          EffektivesProfil.Action             = action;
          // -1 also means "direct hibernation off": the display unchecks the box for it, and the
          // save writes -1 whenever the box is unchecked.
          EffektivesProfil.DirectHibernation  = int.TryParse(directhibernation, out z) ? z : -1;

          for (int i = 0; i < 7; i++)
          {
              for (int j = 0; j < 3; j++)
              {
          // An empty or <undefined> slot contains neither marker word and passes through both
          // tests unchanged.
          z = get_position_nooverride(EffektivesProfil.RegularExclusions[i, j]);
          if (z > -1)   // "<NoOverride>"
          {
              EffektivesProfil.RegularExclusions[i, j] = EffektivesProfil.RegularExclusions[i, j].Substring(0, z - 1);
              EffektivesProfil.RegularExclusionsScope[i, j] = "<NoOverride>";
          }

          // Example: "08:00-12:00<Maintenance>" has "maintenance" at index 12, so Substring(0, 11)
          // leaves "08:00-12:00" and the slot gets the scope <Maintenance>.
          z = get_position_maintenance(EffektivesProfil.RegularExclusions[i, j]);
          if (z > -1)   // "<Maintenance>"
          {
              EffektivesProfil.RegularExclusions[i, j] = EffektivesProfil.RegularExclusions[i, j].Substring(0, z - 1);
              EffektivesProfil.RegularExclusionsScope[i, j] = "<Maintenance>";
          }
              }
          }
        }
        /// <summary>
        /// Returns the index of the lowercase word, or -1; callers cut one character earlier to
        /// drop the "&lt;". The input must not be null, since ToLower is called on it.
        /// </summary>
        private static int get_position_maintenance(string zeile)
        {
            int i = zeile.ToLower().IndexOf("maintenance");
            return i;
        }



        /// <summary>
        /// Matching is case-insensitive because the input is lowercased and the searched word is
        /// already lowercase, so "&lt;NOOVERRIDE&gt;" is found too.
        /// </summary>
        private static int get_position_nooverride(string zeile)
        {
            int i = zeile.ToLower().IndexOf("nooverride");
            return i;
        }

        /// <summary>
        /// Returns the text after "=" when the line starts, after leading spaces and ignoring case,
        /// with the attribute name. A blank line or an already set oldvalue returns oldvalue
        /// unchanged, so in a file the first matching line wins. Matching is by prefix only, so
        /// "mon" would also match a "mon0" line. Example: "idletime=30" with attribute "idletime"
        /// and oldvalue "" gives "30"; a line for another key gives "", which is harmless because
        /// oldvalue was "" as well.
        /// </summary>
        private static string GetValue(string zeile, string attribute, string oldvalue)
        {
            String s = "";
            if (zeile.Trim().Length  == 0)
            {
                return oldvalue;
            }

            // Value allready set? Then read no more
            if (oldvalue != "")
                return oldvalue;


            int l;
            int i;
            l = attribute.Length;
            // Only the start of the line is compared in lowercase; the returned value keeps its
            // original case.
            if (l <= zeile.Length && zeile.TrimStart().ToLower().Substring(0, l) == attribute.ToLower())
            {
                i = zeile.IndexOf("=");
                if (i > -1)
                {
                    // Everything after the first "=" is the value, including any further "="
                    // signs; e.g. "mon=07:30/1" gives "07:30/1".
                    s = zeile.Trim().Substring(i + 1);
                }

            }
            return s;
        }

        /// <summary>
        /// Copies the shared profile into the hibernate tab, then enables or disables each control
        /// by its scope: slots scoped &lt;NoOverride&gt; or &lt;Maintenance&gt;, and scalars scoped
        /// &lt;NoOverride&gt;, are disabled. The save handler reads IsEnabled back to decide which
        /// values get the &lt;NoOverride&gt; marker, so the enabled state carries data, not just
        /// appearance.
        /// </summary>
        private void EffectiveProfileAnzeigen()
        {
            // Umformatierung der .profile-Variablen für die Anzeige im SClient

            string[,] profile_exclusions = new string[7, 3];
            // Initialisierung

            profile_exclusions[ 0, 0] = "";
            profile_exclusions[ 0, 1] = "";
            profile_exclusions[ 0, 2] = "";

            profile_exclusions[ 1, 0] = "";
            profile_exclusions[ 1, 1] = "";
            profile_exclusions[ 1, 2] = "";

            profile_exclusions[ 2, 0] = "";
            profile_exclusions[ 2, 1] = "";
            profile_exclusions[ 2, 2] = "";

            profile_exclusions[ 3, 0] = "";
            profile_exclusions[ 3, 1] = "";
            profile_exclusions[ 3, 2] = "";


            profile_exclusions[ 4, 0] = "";
            profile_exclusions[ 4, 1] = "";
            profile_exclusions[ 4, 2] = "";

            profile_exclusions[ 5, 0] = "";
            profile_exclusions[ 5, 1] = "";
            profile_exclusions[ 5, 2] = "";

            profile_exclusions[ 6, 0] = "";
            profile_exclusions[ 6, 1] = "";
            profile_exclusions[ 6, 2] = "";

            int i; int j;
            for (i = 0; i < 7; i++)
            {
                for (j = 0; j < 3; j++)
                {
                    // <undefined> is shown as an empty box, so saving afterwards writes an empty
                    // slot instead of <undefined>.
                    if (EffektivesProfil.RegularExclusions[i, j] == "<undefined>")
                        profile_exclusions[i, j] = "";
                    else
                    {
                        profile_exclusions[i, j] = EffektivesProfil.RegularExclusions[i, j];
                    }
                }
            }

            // Anzeige
            this.TextBoxHibernateIdle.Text = EffektivesProfil.IdleTime.ToString();
            this.TextBoxHibernateDelay.Text = EffektivesProfil.Delay.ToString();

            // Hibernate is the fallback for an empty or unknown action. "shutdown" is tested last,
            // so it wins if both words occur.
            String myAction = "in den Ruhezustand fahren";
            if (EffektivesProfil.Action.ToLower().Contains("standby") == true)
            {
                myAction = "in den Standby-Modus versetzen";
            }
            if (EffektivesProfil.Action.ToLower().Contains("shutdown") == true)
            {
                myAction = "herunterfahren";
            }
            this.ComboBoxHibernate.Text = myAction;

            int  DirectHibernation;
            DirectHibernation = EffektivesProfil.DirectHibernation;
            // Compares the text form with "-1", i.e. the value -1 shows as an empty box with the
            // checkbox cleared.
            if (DirectHibernation.ToString() != "-1")
            {
                this.TextBoxDirectHibernation.Text = EffektivesProfil.DirectHibernation.ToString();
                CheckBoxDirectHibernation.IsChecked = true;
            }
            else
            {
                this.TextBoxDirectHibernation.Text = "";
                CheckBoxDirectHibernation.IsChecked = false;
            }

            this.TextBoxShutdownMo0.Text = profile_exclusions[0,0];
            this.TextBoxShutdownMo1.Text = profile_exclusions[0,1];
            this.TextBoxShutdownMo2.Text = profile_exclusions[0,2];
            this.TextBoxShutdownDi0.Text = profile_exclusions[1,0];
            this.TextBoxShutdownDi1.Text = profile_exclusions[1,1];
            this.TextBoxShutdownDi2.Text = profile_exclusions[1,2];
            this.TextBoxShutdownMi0.Text = profile_exclusions[2,0];
            this.TextBoxShutdownMi1.Text = profile_exclusions[2,1];
            this.TextBoxShutdownMi2.Text = profile_exclusions[2,2];
            this.TextBoxShutdownDo0.Text = profile_exclusions[3,0];
            this.TextBoxShutdownDo1.Text = profile_exclusions[3,1];
            this.TextBoxShutdownDo2.Text = profile_exclusions[3,2];
            this.TextBoxShutdownFr0.Text = profile_exclusions[4,0];
            this.TextBoxShutdownFr1.Text = profile_exclusions[4,1];
            this.TextBoxShutdownFr2.Text = profile_exclusions[4,2];
            this.TextBoxShutdownSa0.Text = profile_exclusions[5,0];
            this.TextBoxShutdownSa1.Text = profile_exclusions[5,1];
            this.TextBoxShutdownSa2.Text = profile_exclusions[5,2];
            this.TextBoxShutdownSo0.Text = profile_exclusions[6,0];
            this.TextBoxShutdownSo1.Text = profile_exclusions[6,1];
            this.TextBoxShutdownSo2.Text = profile_exclusions[6,2];


          // On save every disabled slot, whatever its scope here, is written with the <NoOverride>
          // marker.
          if (EffektivesProfil.RegularExclusionsScope[0, 0] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[0, 0] == "<Maintenance>")
              TextBoxShutdownMo0.IsEnabled = false;
          else
              TextBoxShutdownMo0.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[0, 1] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[0, 1] == "<Maintenance>")
              TextBoxShutdownMo1.IsEnabled = false;
          else
              TextBoxShutdownMo1.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[0, 2] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[0, 2] == "<Maintenance>")
              TextBoxShutdownMo2.IsEnabled = false;
          else
              TextBoxShutdownMo2.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[1, 0] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[1, 0] == "<Maintenance>")
              TextBoxShutdownDi0.IsEnabled = false;
          else
              TextBoxShutdownDi0.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[1, 1] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[1, 1] == "<Maintenance>")
              TextBoxShutdownDi1.IsEnabled = false;
          else
              TextBoxShutdownDi1.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[1, 2] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[1, 2] == "<Maintenance>")
              TextBoxShutdownDi2.IsEnabled = false;
          else
              TextBoxShutdownDi2.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[2, 0] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[2, 0] == "<Maintenance>")
              TextBoxShutdownMi0.IsEnabled = false;
          else
              TextBoxShutdownMi0.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[2, 1] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[2, 1] == "<Maintenance>")
              TextBoxShutdownMi1.IsEnabled = false;
          else
              TextBoxShutdownMi1.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[2, 2] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[2, 2] == "<Maintenance>")
              TextBoxShutdownMi2.IsEnabled = false;
          else
              TextBoxShutdownMi2.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[3, 0] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[3, 0] == "<Maintenance>")
              TextBoxShutdownDo0.IsEnabled = false;
          else
              TextBoxShutdownDo0.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[3, 1] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[3, 1] == "<Maintenance>")
              TextBoxShutdownDo1.IsEnabled = false;
          else
              TextBoxShutdownDo1.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[3, 2] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[3, 2] == "<Maintenance>")
              TextBoxShutdownDo2.IsEnabled = false;
          else
              TextBoxShutdownDo2.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[4, 0] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[4, 0] == "<Maintenance>")
              TextBoxShutdownFr0.IsEnabled = false;
          else
              TextBoxShutdownFr0.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[4, 1] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[4, 1] == "<Maintenance>")
              TextBoxShutdownFr1.IsEnabled = false;
          else
              TextBoxShutdownFr1.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[4, 2] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[4, 2] == "<Maintenance>")
              TextBoxShutdownFr2.IsEnabled = false;
          else
              TextBoxShutdownFr2.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[5, 0] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[5, 0] == "<Maintenance>")
              TextBoxShutdownSa0.IsEnabled = false;
          else
              TextBoxShutdownSa0.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[5, 1] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[5, 1] == "<Maintenance>")
              TextBoxShutdownSa1.IsEnabled = false;
          else
              TextBoxShutdownSa1.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[5, 2] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[5, 2] == "<Maintenance>")
              TextBoxShutdownSa2.IsEnabled = false;
          else
              TextBoxShutdownSa2.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[6, 0] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[6, 0] == "<Maintenance>")
              TextBoxShutdownSo0.IsEnabled = false;
          else
              TextBoxShutdownSo0.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[6, 1] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[6, 1] == "<Maintenance>")
              TextBoxShutdownSo1.IsEnabled = false;
          else
              TextBoxShutdownSo1.IsEnabled = true;

          if (EffektivesProfil.RegularExclusionsScope[6, 2] == "<NoOverride>" || EffektivesProfil.RegularExclusionsScope[6, 2] == "<Maintenance>")
              TextBoxShutdownSo2.IsEnabled = false;
          else
              TextBoxShutdownSo2.IsEnabled = true;


          if (EffektivesProfil.IdleTimeScope == "<NoOverride>")
              this.TextBoxHibernateIdle.IsEnabled = false;
          else
              this.TextBoxHibernateIdle.IsEnabled = true;

          if (EffektivesProfil.DelayScope == "<NoOverride>")
              this.TextBoxHibernateDelay.IsEnabled = false;
          else
              this.TextBoxHibernateDelay.IsEnabled = true;

          if (EffektivesProfil.ActionScope == "<NoOverride>")
              this.ComboBoxHibernate.IsEnabled = false;
          else
              this.ComboBoxHibernate.IsEnabled = true;


          // The checkbox and its text box are locked together by this single scope.
          if (EffektivesProfil.DirectHibernationScope == "<NoOverride>")
          {
              TextBoxDirectHibernation.IsEnabled = false;
              CheckBoxDirectHibernation.IsEnabled = false;
          }
          else
          {
              TextBoxDirectHibernation.IsEnabled = true;
              CheckBoxDirectHibernation.IsEnabled = true;
          }


        }
        /// <summary>
        /// Picks the physical address of the network adapter with the highest reported speed. The
        /// address is returned as PhysicalAddress.ToString gives it, hex digits without separators.
        /// </summary>
        private string GetMacAddress()
        {

            string macAddresses = string.Empty;

            long maxSpeed = -1;

            foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                string tempMac = nic.GetPhysicalAddress().ToString();
                // A tie in speed keeps the earlier adapter because the test is strictly greater;
                // adapters with an empty or shorter address string never win.
                if (nic.Speed > maxSpeed &&
                    !string.IsNullOrEmpty(tempMac) &&
                    tempMac.Length >= 12)
                {
                    maxSpeed = nic.Speed;
                    macAddresses = tempMac;
                }
            }

            // Empty when no adapter qualifies; otherwise for example "001A2B3C4D5E".
            return macAddresses;
        }
    /// <summary>
    /// Saves the wake-up schedule as key=value lines to owndir\data\&lt;hostname&gt;.cfg with a
    /// trailing checksum line, then copies it in the background to the share's Wakeup folder, which
    /// WakeUpEinlesenUndAnzeigen reads. It refuses while offline and stops at the first failed
    /// plausibility check.
    /// </summary>
    private void ButtonWakeupSpeichern_Click(object sender, RoutedEventArgs e)
        {

            string aktiv = "0";
            // The file is named after the computer, not the user, so all users of one machine
            // write the same wake-up file.
            string FileName = this.owndir + "\\data" + "\\" + this.hostname + ".cfg";


          // gl_online comes from the last share listing, which can be up to about 18 s old.
          if (gl_online == false)
          {
              MessageDlgBox mydlgMessageWnd = new MessageDlgBox("Ihre Daten konnten nicht gespeichert werden, da der Server nicht zur Verfügung steht.", "Server nicht gefunden");
              mydlgMessageWnd.ShowDialog();
              return;
          }


        // Stehen die Daten auch richtig in den Feldern?
        if (PlausibilityCheck_Wakeup() == false)
        {
          return;
        }


            string contents = "";
            // Lines are built in this order and the checksum is computed over exactly this text,
            // so reordering or renaming lines changes the checksum.
            contents = "MacAddress=" + MacAddress;
            contents = contents + "\r\n" + "User=" + username;

            if (this.CheckBoxAufweckenMo.IsChecked == true)
                  aktiv = "1";
            else
                  aktiv = "0";

            // Each day is time/active, e.g. "mon=07:30/1" for a checked Monday at 07:30 or
            // "mon=/0" for an empty, unchecked day; the reader splits at "/".
            contents  = contents + "\r\n" + "mon=" + TextBoxAufweckenMo.Text + "/" + aktiv;


            if (this.CheckBoxAufweckenDi.IsChecked == true)
              aktiv = "1";
            else
              aktiv = "0";

            contents  = contents + "\r\n" + "tue=" + TextBoxAufweckenDi.Text + "/" + aktiv;


            if (this.CheckBoxAufweckenMi.IsChecked == true)
              aktiv = "1";
            else
              aktiv = "0";

            contents  = contents + "\r\n" + "wed=" + TextBoxAufweckenMi.Text + "/" + aktiv;


            if (this.CheckBoxAufweckenDo.IsChecked == true)
              aktiv = "1";
            else
              aktiv = "0";

            contents  = contents + "\r\n" + "thu=" + TextBoxAufweckenDo.Text + "/" + aktiv;



            if (this.CheckBoxAufweckenFr.IsChecked == true)
              aktiv = "1";
            else
              aktiv = "0";

            contents  = contents + "\r\n" + "fri=" + TextBoxAufweckenFr.Text + "/" + aktiv;


            if (this.CheckBoxAufweckenSa.IsChecked == true)
              aktiv = "1";
            else
              aktiv = "0";

            contents  = contents + "\r\n" + "sat=" + TextBoxAufweckenSa.Text + "/" + aktiv;


            if (this.CheckBoxAufweckenSo.IsChecked == true)
              aktiv = "1";
            else
              aktiv = "0";

            contents  = contents + "\r\n" + "sun=" + TextBoxAufweckenSo.Text + "/" + aktiv;


            if (this.CheckBoxAufweckenFeiertage.IsChecked == true)
              aktiv = "1";
            else
              aktiv = "0";

            // Only 1 or 0, without a time part; the reader checks the box only for "1".
            contents  = contents + "\r\n" + "WakeOnPublicHoliday=" + aktiv;




            // With the exception unchecked the literal <undefined> is written, which the reader
            // skips.
            if (this.CheckBoxWakeupException.IsChecked == true)
            {
                if (this.RadioButtonAufweckenAm.IsChecked == true )
                {
                  // Single-day form "day.month.year/1", written as typed after the plausibility
                  // check.
                  contents  = contents + "\r\n" + "WakeupException=" + TextBoxNoWakeupTagAm.Text  + "." + TextBoxNoWakeupMonatAm.Text  + "." +
                                TextBoxNoWakeupJahrAm.Text  + "/1";
                }

                if (this.RadioButtonAufweckenAb.IsChecked == true)
                {
                  // From-date form "day.month.year/N" with N days from the count box. A count of 1
                  // produces the same text as the single-day form and reads back as that option.
                  contents  = contents + "\r\n" + "WakeupException=" + TextBoxNoWakeupTagAb.Text  + "." + TextBoxNoWakeupMonatAb.Text  + "." +
                                TextBoxNoWakeupJahrAb.Text  + "/" + TextBoxNoWakeupTagAbAnzahl.Text.ToString();
                }
            }
            else
            {
             contents = contents + "\r\n" + "WakeupException=<undefined>";
            }


         // build checksum with lowercased $hostname
         String checksum = CalculateChecksum(this.hostname.ToLower() + contents);


           StreamWriter sw;
           try
             {
                 // Overwrites any earlier file (append is false) with Encoding.Default, the same
                 // encoding all readers in this class use.
                 sw = new StreamWriter(FileName, false, Encoding.Default);
                 // WriteLine adds a line break after the contents; that break is not part of the
                 // checksum input.
                 sw.WriteLine(contents);
                 sw.WriteLine("checksum=" + checksum);   // Checksum for MaschinenStopp
                 sw.Close();
             }
             catch (Exception ex)
             {
                 // On a write failure both the share copy and the confirmation dialog are skipped.
                 msg("Ihre Daten konnten nicht gespeichert werden: " + ex.Message);
                 return;
             }

           try
           {
               // The copy runs on a thread pool thread and its errors are swallowed there, so this
               // try only covers queuing, and the dialog below appears whether or not the copy
               // works.
               DateiImHintergrundKopieren(this.owndir + "\\data\\" + this.hostname + ".cfg",
                                          this.MaschinenStoppShare + "\\Wakeup\\" + this.hostname + ".cfg");
           }
             catch (Exception ex)
             {
             }

            // "fast" closes the dialog by itself after about 1.5 s.
            SaveDlgBox mydlgSaveWnd = new SaveDlgBox("fast");
            mydlgSaveWnd.ShowDialog();
            if (mydlgSaveWnd.DialogResult == true)
            {
                bool a;
                a = (bool)mydlgSaveWnd.DialogResult;
            }

        }


        /// <summary>
        /// Every validation and file error in this window is shown through this plain message box.
        /// </summary>
        private void msg(String text)
        {
          System.Windows.MessageBox.Show(text);
        }

        /// <summary>
        /// Writes the hibernate profile to owndir\data\&lt;username&gt;.profile in the same
        /// key=value format EffectiveProfileEinlesen parses, appending &lt;NoOverride&gt; to each
        /// value whose control is disabled so that the lock survives a round trip. A checksum over
        /// the lowercased user name plus the contents follows, and the file is copied in the
        /// background to the share's Hibernate\Users folder.
        /// </summary>
        private void ButtonHibernateSpeichern_Click(object sender, RoutedEventArgs e)
        {

          String shutdown_mode = "";

          string mo0  = "";       //    "<NoOverride>"  wird vom Admin-Profil vorgegeben.
          string mo1  = "";
          string mo2  = "";

          string di0  = "";
          string di1  = "";
          string di2  = "";

          string mi0  = "";
          string mi1  = "";
          string mi2  = "";

          string do0  = "";
          string do1  = "";
          string do2  = "";

          string fr0  = "";
          string fr1  = "";
          string fr2  = "";

          string sa0  = "";
          string sa1  = "";
          string sa2  = "";

          string so0  = "";
          string so1  = "";
          string so2  = "";

          string sysadminIdlevalue         = "";
          string sysadminDelayvalue        = "";
          string sysadminactionvalue       = "";
          string sysadminDirectHibvalue    = "";

          string FileName = this.owndir + "\\data" + "\\" + this.username + ".profile";


          // Stehen die Daten auch richtig in den Feldern?
          if (PlausibilityCheck_Hibernate() == false)
          {
                return;
          }

          // The three tests run in this order, so the last matching word wins; a text matching
          // none leaves the action empty ("action=").
          if (ComboBoxHibernate.Text.ToLower().Contains("ruhezustand") == true)
              shutdown_mode = "hibernate";
          if (ComboBoxHibernate.Text.ToLower().Contains("herunter") == true)
              shutdown_mode = "shutdown";
          if (ComboBoxHibernate.Text.ToLower().Contains("standby") == true)
              shutdown_mode = "standby";

          // Example: a disabled Monday slot 1 holding "08:00-12:00" is written as
          // "mon0=08:00-12:00<NoOverride>", which EffectiveProfileEinlesen splits back into value
          // and scope.
          if (TextBoxShutdownMo0.IsEnabled == false)
              mo0 = "<NoOverride>";
          if (TextBoxShutdownMo1.IsEnabled == false)
              mo1 = "<NoOverride>";

         if (TextBoxShutdownMo2.IsEnabled == false)
              mo2 = "<NoOverride>";

         if (TextBoxShutdownDi0.IsEnabled == false)
              di0 = "<NoOverride>";

         if (TextBoxShutdownDi1.IsEnabled == false)
              di1 = "<NoOverride>";

         if (TextBoxShutdownDi2.IsEnabled == false)
              di2 = "<NoOverride>";

         if (TextBoxShutdownMi0.IsEnabled == false)
              mi0 = "<NoOverride>";

         if (TextBoxShutdownMi1.IsEnabled == false)
              mi1 = "<NoOverride>";

         if (TextBoxShutdownMi2.IsEnabled == false)
              mi2 = "<NoOverride>";

         if (TextBoxShutdownDo0.IsEnabled == false)
              do0 = "<NoOverride>";

         if (TextBoxShutdownDo1.IsEnabled == false)
              do1 = "<NoOverride>";

         if (TextBoxShutdownDo2.IsEnabled == false)
              do2 = "<NoOverride>";

         if (TextBoxShutdownFr0.IsEnabled == false)
              fr0 = "<NoOverride>";

         if (TextBoxShutdownFr1.IsEnabled == false)
              fr1 = "<NoOverride>";

         if (TextBoxShutdownFr2.IsEnabled == false)
              fr2 = "<NoOverride>";

         if (TextBoxShutdownSa0.IsEnabled == false)
              sa0 = "<NoOverride>";

         if (TextBoxShutdownSa1.IsEnabled == false)
              sa1 = "<NoOverride>";

         if (TextBoxShutdownSa2.IsEnabled == false)
              sa2 = "<NoOverride>";

         if (TextBoxShutdownSo0.IsEnabled == false)
              so0 = "<NoOverride>";

         if (TextBoxShutdownSo1.IsEnabled == false)
              so1 = "<NoOverride>";

         if (TextBoxShutdownSo2.IsEnabled == false)
              so2 = "<NoOverride>";


          // The same rule for the scalar fields; the action lock follows the combo box and the
          // direct-hibernation lock follows the checkbox.
          if (this.TextBoxHibernateIdle.IsEnabled == false)
            sysadminIdlevalue = "<NoOverride>";

          if (this.TextBoxHibernateDelay.IsEnabled == false)
            sysadminDelayvalue = "<NoOverride>";

          if (this.ComboBoxHibernate.IsEnabled == false)
            sysadminactionvalue = "<NoOverride>";

          if (this.CheckBoxDirectHibernation.IsEnabled == false)
            sysadminDirectHibvalue = "<NoOverride>";



          // The text box value is written only while the checkbox is checked; unchecked writes -1
          // whatever the box holds.
          String mytextvalue = TextBoxDirectHibernation.Text;

          if (CheckBoxDirectHibernation.IsChecked == false)
          {
              mytextvalue = "-1";
          }


          String contents = "";


          // The keys written here are exactly the ones EffectiveProfileEinlesen requires, so a
          // file saved here passes its completeness check.
          contents  = "action="       + shutdown_mode          + sysadminactionvalue;
          contents  = contents + "\r\n" + "idletime="   + TextBoxHibernateIdle.Text   + sysadminIdlevalue;
          contents  = contents + "\r\n" + "delay="      + TextBoxHibernateDelay.Text  + sysadminDelayvalue;
          // Example: checked with 30 and unlocked gives "directhibernation=30"; unchecked and
          // locked gives "directhibernation=-1<NoOverride>".
          contents  = contents + "\r\n" + "directhibernation=" + mytextvalue          + sysadminDirectHibvalue;

          contents  = contents + "\r\n" + "mon0="       + TextBoxShutdownMo0.Text     + mo0;
          contents  = contents + "\r\n" + "mon1="       + TextBoxShutdownMo1.Text     + mo1;
          contents  = contents + "\r\n" + "mon2="       + TextBoxShutdownMo2.Text     + mo2;

          contents  = contents + "\r\n" + "tue0="       + TextBoxShutdownDi0.Text     + di0;
          contents  = contents + "\r\n" + "tue1="       + TextBoxShutdownDi1.Text     + di1;
          contents  = contents + "\r\n" + "tue2="       + TextBoxShutdownDi2.Text     + di2;

          contents  = contents + "\r\n" + "wed0="       + TextBoxShutdownMi0.Text     + mi0;
          contents  = contents + "\r\n" + "wed1="       + TextBoxShutdownMi1.Text     + mi1;
          contents  = contents + "\r\n" + "wed2="       + TextBoxShutdownMi2.Text     + mi2;

          contents  = contents + "\r\n" + "thu0="       + TextBoxShutdownDo0.Text     + do0;
          contents  = contents + "\r\n" + "thu1="       + TextBoxShutdownDo1.Text     + do1;
          contents  = contents + "\r\n" + "thu2="       + TextBoxShutdownDo2.Text     + do2;

          contents  = contents + "\r\n" + "fri0="       + TextBoxShutdownFr0.Text     + fr0;
          contents  = contents + "\r\n" + "fri1="       + TextBoxShutdownFr1.Text     + fr1;
          contents  = contents + "\r\n" + "fri2="       + TextBoxShutdownFr2.Text     + fr2;

          contents  = contents + "\r\n" + "sat0="       + TextBoxShutdownSa0.Text     + sa0;
          contents  = contents + "\r\n" + "sat1="       + TextBoxShutdownSa1.Text     + sa1;
          contents  = contents + "\r\n" + "sat2="       + TextBoxShutdownSa2.Text     + sa2;

          contents  = contents + "\r\n" + "sun0="       + TextBoxShutdownSo0.Text     + so0;
          contents  = contents + "\r\n" + "sun1="       + TextBoxShutdownSo1.Text     + so1;
          contents  = contents + "\r\n" + "sun2="       + TextBoxShutdownSo2.Text     + so2;


          StreamWriter sw;
          try
            {
                sw = new StreamWriter(FileName, false, Encoding.Default);
                sw.WriteLine(contents);
                // Here the checksum input starts with the lowercased user name, e.g.
                // "user1action=hibernate...", where the wake-up file uses the host name.
                sw.WriteLine("checksum=" + CalculateChecksum(this.username.ToLower() + contents));   // Checksum for MaschinenStopp
                sw.Close();
            }
            catch (Exception ex)
            {
                msg("Ihre Daten konnten nicht gespeichert werden: " + ex.Message);
                return;
            }



           try
           {
               // A background copy like the wake-up save; failures are not reported to the user.
               DateiImHintergrundKopieren(this.owndir + "\\data\\" + this.username + ".profile",
                                          this.MaschinenStoppShare + "\\Hibernate\\Users\\" + this.username + ".profile");
           }
             catch (Exception ex)
             {
             }



           // "slow" closes the dialog by itself after about 2.75 s.
           SaveDlgBox mydlgSaveWnd = new SaveDlgBox("slow");
           mydlgSaveWnd.ShowDialog();
           if (mydlgSaveWnd.DialogResult == true)
           {
               bool a;
               a = (bool)mydlgSaveWnd.DialogResult;
           }

        }

        /// <summary>
        /// Weights each character code by a repeating sequence 2, 5, 8, ..., 29 (ten weights, then
        /// back to 2), adds them up as an int and moves the last decimal digit of the sum to the
        /// front. Example: "AB" gives 65*2 + 66*5 = 460, returned as "046". An empty string gives
        /// "0".
        /// </summary>
        static string CalculateChecksum(String daten)
        {
            int sum = 0;
            // This start value is always replaced further down.
            string checksum = "100";
            int i = 2;


            foreach (char c in daten)
            {
                sum = sum + c * i;
                // i grows by 3 after each character; when it would reach 32 it restarts at 2.
                if ((i += 3) >= 30)
                {
                    i = 2;
                }
            }

            checksum = sum.ToString();



            int max = checksum.Length - 1;


            // Substring(max) is the last digit and Substring(0, max) the rest, e.g. "12345"
            // becomes "51234".
            checksum = checksum.Substring(max) + checksum.Substring(0, max);

            return checksum;
        }



        /// <summary>
        /// Overwrites the file with the text plus a line break. Any error, such as a missing
        /// folder, is swallowed, so callers cannot tell whether the file was written; the flag
        /// files, startup.txt and LastUser.txt all go through here.
        /// </summary>
        static void TextdateiErzeugen(String name, String inhalt)
        {
            try
            {
                StreamWriter sw = new StreamWriter(name, false, Encoding.Default);
                sw.WriteLine(inhalt);
                sw.Close();
            }
            catch (Exception e)
            {
            }

        }

        // copy a file without blocking the user interface
        static void DateiImHintergrundKopieren(String quelle, String ziel)
        {
            // QueueUserWorkItem returns at once; the outcome of the copy is never reported back,
            // and the source has to still exist when the pool thread runs.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    // The third argument lets the copy overwrite an existing target.
                    File.Copy(quelle, ziel, true);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Reads this computer's wake-up file straight from the server share rather than the local
        /// data copy, splits each day into time and active flag and fills the wake-up tab. A
        /// missing or unreadable file leaves every value empty, which clears the text boxes and
        /// unchecks all boxes.
        /// </summary>
        private void WakeUpEinlesenUndAnzeigen()
        {
          String mo = "";
          String di = "";
          String mi = "";
          String fr = "";
          String sa = "";
          String so = "";
          String doo = "";
          String feiertage = "";
          String WakeupException = "";

          // The path is \\server\MaschinenStopp$\Wakeup\<hostname>.cfg, read synchronously on the
          // UI thread.
          string FileName = this.MaschinenStoppShare + "\\Wakeup" + "\\" + this.hostname + ".cfg";

          try
          {
              StreamReader sr = new StreamReader(FileName, Encoding.Default);
              while (sr.Peek() != -1)
              {
                  string s = sr.ReadLine();

                  // GetValue matches by prefix; none of the other keys the wake-up save writes
                  // begins with these three letters, so each day key only picks up its own line.
                  mo = GetValue(s, "mon", mo);
                  di = GetValue(s, "tue", di);
                  mi = GetValue(s, "wed", mi);
                  doo = GetValue(s, "thu", doo);   // Donnerstag

                  fr = GetValue(s, "fri", fr);
                  sa = GetValue(s, "sat", sa);
                  so = GetValue(s, "sun", so);

                  // GetValue lowercases both sides, so this mixed-case key matches the line as the
                  // save writes it.
                  feiertage = GetValue(s, "WakeOnPublicHoliday", feiertage);

                  WakeupException = GetValue(s, "WakeupException", WakeupException);


              }

              sr.Close();
          }
          catch (Exception e)
          {
          }


          // Die Haekchen zuerst loeschen, damit nur gesetzt bleibt, was die Datei jetzt enthaelt
          this.CheckBoxAufweckenMo.IsChecked = false;
          this.CheckBoxAufweckenDi.IsChecked = false;
          this.CheckBoxAufweckenMi.IsChecked = false;
          this.CheckBoxAufweckenDo.IsChecked = false;
          this.CheckBoxAufweckenFr.IsChecked = false;
          this.CheckBoxAufweckenSa.IsChecked = false;
          this.CheckBoxAufweckenSo.IsChecked = false;
          this.CheckBoxAufweckenFeiertage.IsChecked = false;
          this.CheckBoxWakeupException.IsChecked = false;

          int pos;
          String letzternMo = "0";
          // Example: "07:30/1" splits at index 5 into the time "07:30" and the flag "1", which
          // checks the box; a value without "/" keeps the whole text as the time and leaves the
          // box unchecked.
          pos = mo.IndexOf("/");
          if (pos > -1)
          {
              letzternMo = mo.Substring(pos + 1);
              mo = mo.Substring(0, pos);
          }
          this.TextBoxAufweckenMo.Text = mo;
          if (letzternMo == "1")
          {
            this.CheckBoxAufweckenMo.IsChecked = true;
          }


          String letzternDi = "0";
          pos = di.IndexOf("/");
          if (pos > -1)
          {
              letzternDi = di.Substring(pos + 1);
              di = di.Substring(0, pos);
          }
          this.TextBoxAufweckenDi.Text = di;
          if (letzternDi == "1")
          {
            this.CheckBoxAufweckenDi.IsChecked = true;
          }



          String letzternMi = "0";
          pos = mi.IndexOf("/");
          if (pos > -1)
          {
              letzternMi = mi.Substring(pos + 1);
              mi = mi.Substring(0, pos);
          }
          this.TextBoxAufweckenMi.Text = mi;
          if (letzternMi == "1")
          {
            this.CheckBoxAufweckenMi.IsChecked = true;
          }


          String letzternDo = "0";
          pos = doo.IndexOf("/");
          if (pos > -1)
          {
              letzternDo = doo.Substring(pos + 1);
              doo = doo.Substring(0, pos);
          }
          this.TextBoxAufweckenDo.Text = doo;
          if (letzternDo == "1")
          {
            this.CheckBoxAufweckenDo.IsChecked = true;
          }

          String letzternFr = "0";
          pos = fr.IndexOf("/");
          if (pos > -1)
          {
              letzternFr = fr.Substring(pos + 1);
              fr = fr.Substring(0, pos);
          }
          this.TextBoxAufweckenFr.Text = fr;
          if (letzternFr == "1")
          {
            this.CheckBoxAufweckenFr.IsChecked = true;
          }

          String letzternSa = "0";
          pos = sa.IndexOf("/");
          if (pos > -1)
          {
              letzternSa = sa.Substring(pos + 1);
              sa = sa.Substring(0, pos);
          }
          this.TextBoxAufweckenSa.Text = sa;
          if (letzternSa == "1")
          {
            this.CheckBoxAufweckenSa.IsChecked = true;
          }


          String letzternSo = "0";
          pos = so.IndexOf("/");
          if (pos > -1)
          {
              letzternSo = so.Substring(pos + 1);
              so = so.Substring(0, pos);
          }
          this.TextBoxAufweckenSo.Text = so;
          if (letzternSo == "1")
          {
            this.CheckBoxAufweckenSo.IsChecked = true;
          }




          if (feiertage == "1")
          {
                this.CheckBoxAufweckenFeiertage.IsChecked = true;
          }


// WakeupException
          if (WakeupException != "<undefined>")
          {

              // An empty value, from a missing file or key, has no "/", so the exception stays
              // unchecked.
              pos = WakeupException.IndexOf("/");

              if (pos > -1)
              {
                  this.CheckBoxWakeupException.IsChecked = true;

                  // "1" selects the single-day option; any other suffix is taken as a day count
                  // for the from-date option.
                  String letzternweckausnahme = WakeupException.Substring(pos + 1);   // Wert1 oder Option
                  String szDatum;


                  if (letzternweckausnahme == "1")
                  {
                      this.RadioButtonAufweckenAm.IsChecked = true;

                       szDatum = WakeupException.Substring(0, pos);
                       // Convert.ToDateTime parses with the current culture, so the stored
                       // day.month.year text is read the way that culture orders date parts.
                       DateTime chrDatum = Convert.ToDateTime(szDatum);
                       TextBoxNoWakeupTagAm.Text = chrDatum.Day.ToString();
                       // Pads to two digits, e.g. day 5 shows as "05", which the plausibility
                       // check's two-character limit accepts.
                       if (TextBoxNoWakeupTagAm.Text.Length == 1)
                      {
                        TextBoxNoWakeupTagAm.Text = "0" + TextBoxNoWakeupTagAm.Text;
                      }


                       TextBoxNoWakeupMonatAm.Text = chrDatum.Month.ToString();
                       if (TextBoxNoWakeupMonatAm.Text.Length == 1)
                      {
                        TextBoxNoWakeupMonatAm.Text = "0" + TextBoxNoWakeupMonatAm.Text;
                      }

                       TextBoxNoWakeupJahrAm.Text = chrDatum.Year.ToString();
                   }
                  else
                  {
                      this.RadioButtonAufweckenAb.IsChecked = true;

                      szDatum = WakeupException.Substring(0, pos);
                      DateTime chrDatum = Convert.ToDateTime(szDatum);

                      TextBoxNoWakeupTagAb.Text = chrDatum.Day.ToString();
                      if (TextBoxNoWakeupTagAb.Text.Length == 1)
                      {
                        TextBoxNoWakeupTagAb.Text = "0" + TextBoxNoWakeupTagAb.Text;
                      }


                      TextBoxNoWakeupMonatAb.Text = chrDatum.Month.ToString();
                      if (TextBoxNoWakeupMonatAb.Text.Length == 1)
                      {
                        TextBoxNoWakeupMonatAb.Text = "0" + TextBoxNoWakeupMonatAb.Text;
                      }

                      TextBoxNoWakeupJahrAb.Text = chrDatum.Year.ToString();
                      // The suffix goes into the count box, e.g. "/14" shows 14.
                      TextBoxNoWakeupTagAbAnzahl.Text = letzternweckausnahme;
                  }


              }

          }
      }


        /// <summary>
        /// Copies Monday's time and active flag to Tuesday through Friday; the weekend is left
        /// unchanged.
        /// </summary>
        private void ButtonAufweckenDi_Fr_Click(object sender, RoutedEventArgs e)
        {

            TextBoxAufweckenDi.Text = TextBoxAufweckenMo.Text;
            TextBoxAufweckenMi.Text = TextBoxAufweckenMo.Text;
            TextBoxAufweckenDo.Text = TextBoxAufweckenMo.Text;
            TextBoxAufweckenFr.Text = TextBoxAufweckenMo.Text;

            CheckBoxAufweckenDi.IsChecked = CheckBoxAufweckenMo.IsChecked;
            CheckBoxAufweckenMi.IsChecked = CheckBoxAufweckenMo.IsChecked;
            CheckBoxAufweckenDo.IsChecked = CheckBoxAufweckenMo.IsChecked;
            CheckBoxAufweckenFr.IsChecked = CheckBoxAufweckenMo.IsChecked;
        }

        /// <summary>
        /// Fills both date option sets with tomorrow and selects the single-day option, so the next
        /// save writes tomorrow as a single-day wake-up exception.
        /// </summary>
        private void ButtonAufweckenMorgen_Click(object sender, RoutedEventArgs e)
        {

          DateTime myDatum;
          // AddDays rolls over month and year ends, so the last day of a month gives the first day
          // of the next one.
          myDatum = System.DateTime.Now.AddDays(+1);    // +folgetag-aufwecken

          TextBoxNoWakeupTagAm.Text = myDatum.Day.ToString();
          if (TextBoxNoWakeupTagAm.Text.Length == 1)
          {
            TextBoxNoWakeupTagAm.Text = "0" + TextBoxNoWakeupTagAm.Text;
          }

          TextBoxNoWakeupMonatAm.Text = myDatum.Month.ToString();
          if (TextBoxNoWakeupMonatAm.Text.Length == 1)
          {
            TextBoxNoWakeupMonatAm.Text = "0" + TextBoxNoWakeupMonatAm.Text;
          }

          TextBoxNoWakeupJahrAm.Text = myDatum.Year.ToString();

          TextBoxNoWakeupTagAb.Text = myDatum.Day.ToString();
          if (TextBoxNoWakeupTagAb.Text.Length == 1)
          {
            TextBoxNoWakeupTagAb.Text = "0" + TextBoxNoWakeupTagAb.Text;
          }


          TextBoxNoWakeupMonatAb.Text = myDatum.Month.ToString();
          if (TextBoxNoWakeupMonatAb.Text.Length == 1)
          {
            TextBoxNoWakeupMonatAb.Text = "0" + TextBoxNoWakeupMonatAb.Text;
          }

          TextBoxNoWakeupJahrAb.Text = myDatum.Year.ToString();

          RadioButtonAufweckenAm.IsChecked = true;
          CheckBoxWakeupException.IsChecked = true;


        }


        /// <summary>
        /// Shows the hibernate grid and records "hibernate" in temp\startup.txt for the next start.
        /// </summary>
        private void LabelWakeupHibernate_MouseUp(object sender, MouseButtonEventArgs e)
        {
          GridHibernate.Visibility = System.Windows.Visibility.Visible;
          GridWakeup.Visibility = System.Windows.Visibility.Hidden;
          GridAdvanced.Visibility = System.Windows.Visibility.Hidden;

          StartupTxtSchreiben("hibernate"); // we want to return at this tab next time the user startup up the UserGui
        }

        /// <summary>
        /// Shows the wake-up grid and records "wakeup", the same as LabelHibernateWakeup_MouseUp
        /// below.
        /// </summary>
        private void LabelHibernateHibernate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridWakeup.Visibility = System.Windows.Visibility.Visible;
            GridHibernate.Visibility = System.Windows.Visibility.Hidden;
            GridAdvanced.Visibility = System.Windows.Visibility.Hidden;

            StartupTxtSchreiben("wakeup"); // we want to return at this tab next time the user startup up the UserGui
        }

            private void LabelHibernateWakeup_MouseUp(object sender, MouseButtonEventArgs e)
        {
          GridWakeup.Visibility = System.Windows.Visibility.Visible;
          GridHibernate.Visibility = System.Windows.Visibility.Hidden;
          GridAdvanced.Visibility = System.Windows.Visibility.Hidden;

          StartupTxtSchreiben("wakeup"); // we want to return at this tab next time the user startup up the UserGui
        }

          /// <summary>
          /// Hover highlight only; the matching MouseLeave handler clears it again.
          /// </summary>
          private void LabelHibernateWakeup_MouseEnter(object sender, MouseEventArgs e)
          {
            LabelHibernateWakeup.Background = Brushes.LightBlue;

          }

          private void LabelHibernateWakeup_MouseLeave(object sender, MouseEventArgs e)
          {
            LabelHibernateWakeup.Background = Brushes.Transparent;


          }


          private void LabelWakeupHibernate_MouseEnter(object sender, MouseEventArgs e)
          {
            LabelWakeupHibernate.Background = Brushes.LightBlue;
          }

          /// <summary>
          /// Leaving this label resets the background of both tab labels.
          /// </summary>
          private void LabelWakeupHibernate_MouseLeave(object sender, MouseEventArgs e)
          {
            LabelHibernateWakeup.Background = Brushes.Transparent;
            LabelWakeupHibernate.Background = Brushes.Transparent;

          }

        /// <summary>
        /// Validates in screen order and stops at the first error with a message naming the field.
        /// The seven time boxes are trimmed in place, so the save writes the trimmed text; empty
        /// times pass. The date fields are checked for whichever option is selected, whether or not
        /// the exception checkbox is ticked.
        /// </summary>
        private bool PlausibilityCheck_Wakeup()
        {
          TextBoxAufweckenMo.Text = TextBoxAufweckenMo.Text.Trim();
          TextBoxAufweckenDi.Text = TextBoxAufweckenDi.Text.Trim();
          TextBoxAufweckenMi.Text = TextBoxAufweckenMi.Text.Trim();
          TextBoxAufweckenDo.Text = TextBoxAufweckenDo.Text.Trim();
          TextBoxAufweckenFr.Text = TextBoxAufweckenFr.Text.Trim();
          TextBoxAufweckenSa.Text = TextBoxAufweckenSa.Text.Trim();
          TextBoxAufweckenSo.Text = TextBoxAufweckenSo.Text.Trim();




          // CheckTime accepts h:mm or hh:mm from 0:00 to 23:59, or an empty box.
          if (CheckTime(TextBoxAufweckenMo.Text) == false)
          {
              msg("Montag: " + TextBoxAufweckenMo.Text + " ist kein gültiger Wert. Beispiel: 07:30");
              return false;
          }

          if (CheckTime(TextBoxAufweckenDi.Text) == false)
          {
              msg("Dienstag: " + TextBoxAufweckenDi.Text + " ist kein gültiger Wert. Beispiel: 07:30");
              return false;
          }

          if (CheckTime(TextBoxAufweckenMi.Text) == false)
          {
              msg("Mittwoch: " + TextBoxAufweckenMi.Text + " ist kein gültiger Wert. Beispiel: 07:30");
              return false;
          }

          if (CheckTime(TextBoxAufweckenDo.Text) == false)
          {
              msg("Donnerstag: " + TextBoxAufweckenDo.Text + " ist kein gültiger Wert. Beispiel: 07:30");
              return false;
          }

          if (CheckTime(TextBoxAufweckenFr.Text) == false)
          {
              msg("Freitag: " + TextBoxAufweckenFr.Text + " ist kein gültiger Wert. Beispiel: 07:30");
              return false;
          }


          if (CheckTime(TextBoxAufweckenSa.Text) == false)
          {
              msg("Samstag: " + TextBoxAufweckenSa.Text + " ist kein gültiger Wert. Beispiel: 07:30");
              return false;
          }

          if (CheckTime(TextBoxAufweckenSo.Text) == false)
          {
              msg("Sonntag: " + TextBoxAufweckenSo.Text + " ist kein gültiger Wert. Beispiel: 07:30");
              return false;
          }


          if (this.RadioButtonAufweckenAm.IsChecked == true)
          {

              // The length limits mean "5" and "05" pass for a day but "005" does not.
              if (CheckNumber(TextBoxNoWakeupTagAm.Text, 1, 31, 2) == false)
              {
                   msg("Ungültiger Wert bei 'Nicht aufwecken'.");
                   return false;
              }

              if (CheckNumber(TextBoxNoWakeupMonatAm.Text, 1, 12, 2) == false)
              {
                    msg("Ungültiger Wert bei 'Nicht aufwecken'.");
                   return false;
              }
              // Years outside 2015 to 2050 are rejected.
              if (CheckNumber(TextBoxNoWakeupJahrAm.Text, 2015, 2050, 4) == false)
              {
                  msg("Ungültiger Wert bei 'Nicht aufwecken'.");
                   return false;
              }
              // Tag gegen die Laenge des Monats pruefen, z.B. kein 31.04.
              if (Int32.Parse(TextBoxNoWakeupTagAm.Text) > DateTime.DaysInMonth(Int32.Parse(TextBoxNoWakeupJahrAm.Text), Int32.Parse(TextBoxNoWakeupMonatAm.Text)))
              {
                  // Example: day 31 in a 30-day month fails, and day 29 in February passes only in
                  // leap years. The Int32.Parse calls cannot throw here because the three
                  // CheckNumber tests above passed.
                  msg("Ungültiger Wert bei 'Nicht aufwecken'.");
                  return false;
              }
          }


          if (this.RadioButtonAufweckenAb.IsChecked == true)
          {

              if (CheckNumber(TextBoxNoWakeupTagAb.Text, 1, 31, 2) == false)
              {
                   msg("Ungültiger Wert bei 'Nicht aufwecken'.");
                   return false;
              }

              if (CheckNumber(TextBoxNoWakeupMonatAb.Text, 1, 12, 2) == false)
              {
                    msg("Ungültiger Wert bei 'Nicht aufwecken'.");
                   return false;
              }
              if (CheckNumber(TextBoxNoWakeupJahrAb.Text, 2015, 2050, 4) == false)
              {
                  msg("Ungültiger Wert bei 'Nicht aufwecken'.");
                  return false;
              }
              if (Int32.Parse(TextBoxNoWakeupTagAb.Text) > DateTime.DaysInMonth(Int32.Parse(TextBoxNoWakeupJahrAb.Text), Int32.Parse(TextBoxNoWakeupMonatAb.Text)))
              {
                  msg("Ungültiger Wert bei 'Nicht aufwecken'.");
                  return false;
              }

              // The count of days has to be 1 to 365 with at most three digits.
              if (CheckNumber(TextBoxNoWakeupTagAbAnzahl.Text, 1, 365, 3) == false)
              {
                  msg("Ungültiger Wert bei 'Nicht aufwecken' --> Anzahl Tage 1-365.");
                  return false;
              }

          }

          return true;

        }


        /// <summary>
        /// Trims the 21 slot boxes in place, then checks idle and delay (5 to 999), the direct
        /// value only while its box is ticked, and each slot as empty or a from-to range, stopping
        /// at the first failure. A slot that fails only on order shows two messages:
        /// CheckTimeOrder's and this method's.
        /// </summary>
        private bool PlausibilityCheck_Hibernate()
        {
            TextBoxShutdownMo0.Text = TextBoxShutdownMo0.Text.Trim();
            TextBoxShutdownMo1.Text = TextBoxShutdownMo1.Text.Trim();
            TextBoxShutdownMo2.Text = TextBoxShutdownMo2.Text.Trim();

            TextBoxShutdownDi0.Text = TextBoxShutdownDi0.Text.Trim();
            TextBoxShutdownDi1.Text = TextBoxShutdownDi1.Text.Trim();
            TextBoxShutdownDi2.Text = TextBoxShutdownDi2.Text.Trim();

            TextBoxShutdownMi0.Text = TextBoxShutdownMi0.Text.Trim();
            TextBoxShutdownMi1.Text = TextBoxShutdownMi1.Text.Trim();
            TextBoxShutdownMi2.Text = TextBoxShutdownMi2.Text.Trim();

            TextBoxShutdownDo0.Text = TextBoxShutdownDo0.Text.Trim();
            TextBoxShutdownDo1.Text = TextBoxShutdownDo1.Text.Trim();
            TextBoxShutdownDo2.Text = TextBoxShutdownDo2.Text.Trim();

            TextBoxShutdownFr0.Text = TextBoxShutdownFr0.Text.Trim();
            TextBoxShutdownFr1.Text = TextBoxShutdownFr1.Text.Trim();
            TextBoxShutdownFr2.Text = TextBoxShutdownFr2.Text.Trim();

            TextBoxShutdownSa0.Text = TextBoxShutdownSa0.Text.Trim();
            TextBoxShutdownSa1.Text = TextBoxShutdownSa1.Text.Trim();
            TextBoxShutdownSa2.Text = TextBoxShutdownSa2.Text.Trim();

            TextBoxShutdownSo0.Text = TextBoxShutdownSo0.Text.Trim();
            TextBoxShutdownSo1.Text = TextBoxShutdownSo1.Text.Trim();
            TextBoxShutdownSo2.Text = TextBoxShutdownSo2.Text.Trim();

          if (CheckNumber(TextBoxHibernateIdle.Text, 5, 999, 3) == false)
          {
              msg("Ungültiger Leerlauf-Wert. Bitte geben Sie einen Wert im Bereich 5-999 ein.");
            return false;
          }

          if (CheckNumber(TextBoxHibernateDelay.Text, 5, 999, 3) == false)
          {
              msg("Ungültiger Verzögerungs-Wert. Bitte geben Sie einen Wert im Bereich 5-999 ein.");
            return false;
          }

          // An invalid direct value is ignored while the box is unchecked, since the save then
          // writes -1 instead.
          if (CheckNumber(TextBoxDirectHibernation.Text, 5, 999, 3) == false)
          {
              if (CheckBoxDirectHibernation.IsChecked == true)
              {
                  msg("Ungültiger Wert für direkten Ruhezustand. Bitte geben Sie einen Wert im Bereich 5-999 ein.");
                  return false;
              }
          }



          // Disabled (locked) slots are validated too, with whatever text the profile put into
          // them.
          if (CheckTimeRange(TextBoxShutdownMo0.Text) == false)
          {
              msg("Montag(1): " + TextBoxShutdownMo0.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownMo1.Text) == false)
          {
              msg("Montag(2): " + TextBoxShutdownMo1.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownMo2.Text) == false)
          {
              msg("Montag(3): " + TextBoxShutdownMo2.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownDi0.Text) == false)
          {
              msg("Dienstag(1): " + TextBoxShutdownDi0.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownDi1.Text) == false)
          {
              msg("Dienstag(2): " + TextBoxShutdownDi1.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownDi2.Text) == false)
          {
              msg("Dienstag(3): " + TextBoxShutdownDi2.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownMi0.Text) == false)
          {
              msg("Mittwoch(1): " + TextBoxShutdownMi0.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownMi1.Text) == false)
          {
              msg("Mittwoch(2): " + TextBoxShutdownMi1.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownMi2.Text) == false)
          {
              msg("Mittwoch(3): " + TextBoxShutdownMi2.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownDo0.Text) == false)
          {
              msg("Donnerstag(1): " + TextBoxShutdownDo0.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownDo1.Text) == false)
          {
              msg("Donnerstag(2): " + TextBoxShutdownDo1.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownDo2.Text) == false)
          {
              msg("Donnerstag(3): " + TextBoxShutdownDo2.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownFr0.Text) == false)
          {
              msg("Freitag(1): " + TextBoxShutdownFr0.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownFr1.Text) == false)
          {
              msg("Freitag(2): " + TextBoxShutdownFr1.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownFr2.Text) == false)
          {
              msg("Freitag(3): " + this.TextBoxShutdownFr2.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownSa0.Text) == false)
          {
              msg("Samstag(1): " + TextBoxShutdownSa0.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownSa1.Text) == false)
          {
              msg("Samstag(2): " + TextBoxShutdownSa1.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownSa2.Text) == false)
          {
              msg("Samstag(3): " + TextBoxShutdownSa2.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownSo0.Text) == false)
          {
              msg("Sonntag(1): " + TextBoxShutdownSo0.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownSo1.Text) == false)
          {
              msg("Sonntag(2): " + TextBoxShutdownSo1.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }

          if (CheckTimeRange(TextBoxShutdownSo2.Text) == false)
          {
              msg("Sonntag(3): " + TextBoxShutdownSo2.Text + " ist kein gültiger Wert. Beispiel: 07:00-16:00");
              return false;
          }


          return true;

        }


        /// <summary>
        /// Accepts an empty string, or "from-to" where both parts pass CheckTime and from is
        /// earlier than to. Example: "07:00-16:00" passes, "16:00-07:00" fails the order test, and
        /// "07:00" without "-" fails.
        /// </summary>
        private Boolean CheckTimeRange(String timerange)
        {
            string uhrzeit_1 = "";
            string uhrzeit_2 = "";
            int i = 0;

            timerange = timerange.Trim();

	        if (timerange.Length == 0)   // empty string allowed
	        {
		        return true;
	        }

            if (timerange.Contains("-") == true)
            {
                // Splits at the first "-", so "07:00-12:00-13:00" leaves "12:00-13:00" as the
                // second part, which CheckTime rejects.
                i = timerange.IndexOf("-");
                if (i > -1)
                {
                    uhrzeit_1 = timerange.Substring(0,i);
                    uhrzeit_2 = timerange.Substring(i + 1);


                    if (CheckTime(uhrzeit_1) == true
                        && CheckTime(uhrzeit_2) == true
                        && CheckTimeOrder(uhrzeit_1, uhrzeit_2) == true )
                    {
                        return true;
                    }

                }
            }

            return false;   // BEREICH FAILED
        }


        /// <summary>
        /// Both times get today's date, so only the time of day is compared and equal times fail.
        /// It is reached only after both parts passed CheckTime, so the conversions have valid
        /// input.
        /// </summary>
        private bool CheckTimeOrder(String time1, String time2)
        {
            DateTime dt1 = Convert.ToDateTime(time1);
            DateTime dt2 = Convert.ToDateTime(time2);
	        if (dt1 < dt2)
	          {
                return true;
            }

            // The message is shown here, and the caller then shows its own message as well.
            msg("Zweite Uhrzeit muss größer als die erste Uhrzeit sein. Maximalwert für eine Uhrzeit: 23:59.");
            return false;   // ReihenfolgeFailed
        }



        /// <summary>
        /// True when the text is an integer from lowest to highest with at most maxlen characters.
        /// The length test runs before Int32.Parse, and with maxlen at most 4 the parse cannot
        /// overflow. Example: ("72", 1, 72, 2) passes, ("073", 1, 72, 2) fails on length, and ""
        /// fails on isNumeric.
        /// </summary>
        private bool CheckNumber(String number, int lowest, int highest, int maxlen)
        {
	        //  maxlen = 4 (Year) 3 (SECONDS, DAYS)  2 (fuer den Rest)

            if (isNumeric(number, NumberStyles.Integer) == true && number.Length <= maxlen && Int32.Parse(number) <= highest && Int32.Parse(number) >= lowest)
	        {
                return true;
	        }
	        else
	        {
                return false;
            }
        }



        /// <summary>
        /// Accepts an empty string, or hours:minutes with a 1- or 2-digit hour from 0 to 23 and
        /// exactly two minute digits from 00 to 59. Examples: "7:30" and "07:30" pass; "7:5",
        /// "24:00" and "0730" fail.
        /// </summary>
        private Boolean CheckTime(String uhrzeit)
        {
            int i = 0;
            string stunde = "";
            string minute = "";

        uhrzeit = uhrzeit.Trim();          // Entfert führende und abschließende Leerzeichen.

        if (uhrzeit.Length == 0)   // empty string allowed
        {
         return true;
        }
	
        if (uhrzeit.Contains(":") == true)
        {
            i = uhrzeit.IndexOf(":");
            if (i > -1)
            {
                // Only the first ":" splits, so "07:30:00" leaves "30:00" as minutes, which is not
                // numeric and fails.
                stunde = uhrzeit.Substring(0,i);
                minute = uhrzeit.Substring(i + 1);

	            if(    isNumeric(stunde, NumberStyles.Integer) == true && isNumeric(minute, NumberStyles.Integer) == true
                    &&   minute.Length == 2 && stunde.Length < 3
                    && (Int32.Parse(stunde) > - 1) && (Int32.Parse(stunde)  < 24)
                    && (Int32.Parse(minute) > - 1) && (Int32.Parse(minute)  < 60) )
	            {
                   return true;     // Bereich in Ordnung
	            }
            }
        }


        return false;   // BEREICH FAILED
        }

        /// <summary>
        /// Shows whether an ad-hoc exclusion is still running: the file holds a duration in
        /// minutes, and the file's last write time counts as its start. Example: written at 10:00
        /// with 180 gives an end of 13:00 and a visible delete icon; after 13:00 it shows "keine".
        /// Non-numeric content counts as 0 minutes, so it shows as ended almost at once.
        /// </summary>
        private void AdhocExclusionAnzeigen()
        {
          string adhocex = "";
          int adhoctime1 = 0;
          DateTime pruefdate1;
          DateTime pruefdate2;
          DateTime aktuellesdate;

          if (System.IO.File.Exists(this.owndir + "\\Exclusion" + "\\AdhocExclusion.txt") == true)
          {
              // Only the last line of the file is read.
              adhocex = TextAusDateiLesen(this.owndir + "\\Exclusion" + "\\AdhocExclusion.txt");
              if (isNumeric(adhocex, NumberStyles.Integer) == true)
              {
                  adhoctime1 = Int32.Parse(adhocex);
              }

              pruefdate1 = System.IO.File.GetLastWriteTime(this.owndir + "\\Exclusion" + "\\AdhocExclusion.txt");
              pruefdate2 = System.DateTime.Now;

              aktuellesdate = pruefdate1.AddMinutes(adhoctime1);

              // Both sides are local times: GetLastWriteTime and DateTime.Now.
              if (pruefdate2 <= aktuellesdate)
              {
                  LabelAdHocCurrent.Content ="(aktuelle Ausnahme: bis " + aktuellesdate.ToString() + ")";
                  ImageLoeschen.Visibility = System.Windows.Visibility.Visible;

              }
              else
              {
                  LabelAdHocCurrent.Content = "(aktuelle Ausnahme: keine)";
                  ImageLoeschen.Visibility = System.Windows.Visibility.Hidden;

              }
          }

          else     // sonst keine Ausnahme
          {
              LabelAdHocCurrent.Content = "(aktuelle Ausnahme: keine)";
              ImageLoeschen.Visibility = System.Windows.Visibility.Hidden;

          }


        }


        /// <summary>
        /// Reads every line and keeps only the last one; an empty, missing or unreadable file gives
        /// "", and errors are swallowed.
        /// </summary>
        private static String TextAusDateiLesen(String datei)
        {
            String zeile = "";
            try
            {
                StreamReader sr = new StreamReader(datei, Encoding.Default);
                while (sr.Peek() != -1)
                {
                    zeile = sr.ReadLine();
                }
                sr.Close();
            }
            catch (Exception e)
            {
            }
            return zeile;
        }


        /// <summary>
        /// Double.TryParse with the given style and the current culture; with NumberStyles.Integer
        /// that allows surrounding spaces and a leading sign but no decimal point or thousands
        /// separator.
        /// </summary>
        public bool isNumeric(string val, System.Globalization.NumberStyles NumberStyle)
        {
            Double result;
            return Double.TryParse(val, NumberStyle,
                System.Globalization.CultureInfo.CurrentCulture, out result);
        }




        /// <summary>
        /// Copies Monday's first slot to Tuesday through Friday, skipping any locked (disabled)
        /// target.
        /// </summary>
        private void ButtonShutdownDi_Fr1_Click(object sender, RoutedEventArgs e)
        {

              if (TextBoxShutdownDi0.IsEnabled == true)
                  TextBoxShutdownDi0.Text = this.TextBoxShutdownMo0.Text;

              if (TextBoxShutdownMi0.IsEnabled == true)
                  TextBoxShutdownMi0.Text = TextBoxShutdownMo0.Text;

              if (TextBoxShutdownDo0.IsEnabled == true)
                  TextBoxShutdownDo0.Text = TextBoxShutdownMo0.Text;

              if (TextBoxShutdownFr0.IsEnabled == true)
                  TextBoxShutdownFr0.Text = TextBoxShutdownMo0.Text;

        }

        /// <summary>
        /// The same for the second slot.
        /// </summary>
        private void ButtonShutdownDi_Fr2_Click(object sender, RoutedEventArgs e)
        {
              if (TextBoxShutdownDi1.IsEnabled == true)
                  TextBoxShutdownDi1.Text = this.TextBoxShutdownMo1.Text;

              if (TextBoxShutdownMi1.IsEnabled == true)
                  TextBoxShutdownMi1.Text = TextBoxShutdownMo1.Text;

              if (TextBoxShutdownDo1.IsEnabled == true)
                  TextBoxShutdownDo1.Text = TextBoxShutdownMo1.Text;

              if (TextBoxShutdownFr1.IsEnabled == true)
                  TextBoxShutdownFr1.Text = TextBoxShutdownMo1.Text;
        }

        /// <summary>
        /// The same for the third slot.
        /// </summary>
        private void ButtonShutdownDi_Fr3_Click(object sender, RoutedEventArgs e)
        {
              if (TextBoxShutdownDi2.IsEnabled == true)
                  TextBoxShutdownDi2.Text = this.TextBoxShutdownMo2.Text;

              if (TextBoxShutdownMi2.IsEnabled == true)
                  TextBoxShutdownMi2.Text = TextBoxShutdownMo2.Text;

              if (TextBoxShutdownDo2.IsEnabled == true)
                  TextBoxShutdownDo2.Text = TextBoxShutdownMo2.Text;

              if (TextBoxShutdownFr2.IsEnabled == true)
                  TextBoxShutdownFr2.Text = TextBoxShutdownMo2.Text;
        }


        /// <summary>
        /// Reads the server name and builds the share path, e.g. server=srv01 gives
        /// \\srv01\MaschinenStopp$. This has to run before anything uses MaschinenStoppShare.
        /// </summary>
        private void MaschinenStoppIniEinlesen()
        {
          this.server = WertAusDateiLesen(this.owndir + "\\MaschinenStopp.ini", "server");
          this.MaschinenStoppShare = "\\\\" + this.server + "\\MaschinenStopp$";
        }

        /// <summary>
        /// Re-reads and redisplays only the local profile and ad-hoc state; unlike
        /// ImageRefreshHibernate_MouseUp it writes no refresh flag.
        /// </summary>
        private void ButtonAktualisieren_Click(object sender, RoutedEventArgs e)
        {
           this.EffectiveProfileEinlesen();
           this.EffectiveProfileAnzeigen();
           this.AdhocExclusionAnzeigen();
        }

        private void LabelHibernateAdvanced_MouseEnter(object sender, MouseEventArgs e)
        {
            this.LabelHibernateAdvanced.Background = Brushes.LightBlue;
        }

        private void LabelHibernateAdvanced_MouseLeave(object sender, MouseEventArgs e)
        {
            this.LabelHibernateAdvanced.Background = Brushes.Transparent;


        }

        /// <summary>
        /// Shows the advanced grid and records "advanced" for the next start.
        /// </summary>
        private void LabelHibernateAdvanced_MouseUp(object sender, MouseButtonEventArgs e)
        {

          GridWakeup.Visibility = System.Windows.Visibility.Hidden;
          GridHibernate.Visibility = System.Windows.Visibility.Hidden;
          GridAdvanced.Visibility = System.Windows.Visibility.Visible;

          StartupTxtSchreiben("advanced"); // we want to return at this tab next time the user startup up the UserGui
        }

        private void LabelWakeupAdvanced_MouseEnter(object sender, MouseEventArgs e)
        {
            this.LabelWakeupAdvanced.Background = Brushes.LightBlue;
        }

        private void LabelWakeupAdvanced_MouseLeave(object sender, MouseEventArgs e)
        {
            this.LabelWakeupAdvanced.Background = Brushes.Transparent;
        }

        private void LabelWakeupAdvanced_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridWakeup.Visibility = System.Windows.Visibility.Hidden;
            GridHibernate.Visibility = System.Windows.Visibility.Hidden;
            GridAdvanced.Visibility = System.Windows.Visibility.Visible;

            StartupTxtSchreiben("advanced"); // we want to return at this tab next time the user startup up the UserGui
        }

        private void LabelAdvancedHibernate_MouseEnter(object sender, MouseEventArgs e)
        {
            this.LabelAdvancedHibernate.Background = Brushes.LightBlue;
        }

        private void LabelAdvancedHibernate_MouseLeave(object sender, MouseEventArgs e)
        {
            this.LabelAdvancedHibernate.Background = Brushes.Transparent;
        }

        private void LabelAdvancedHibernate_MouseUp(object sender, MouseButtonEventArgs e)
        {
          GridWakeup.Visibility = System.Windows.Visibility.Hidden;
          GridHibernate.Visibility = System.Windows.Visibility.Visible;
          GridAdvanced.Visibility = System.Windows.Visibility.Hidden;

          StartupTxtSchreiben("hibernate"); // we want to return at this tab next time the user startup up the UserGui
        }

        private void LabelAdvancedWakeup_MouseEnter(object sender, MouseEventArgs e)
        {
            this.LabelAdvancedWakeup.Background = Brushes.LightBlue;
        }

        private void LabelAdvancedWakeup_MouseLeave(object sender, MouseEventArgs e)
        {
            this.LabelAdvancedWakeup.Background = Brushes.Transparent;
        }

        private void LabelAdvancedWakeup_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GridWakeup.Visibility = System.Windows.Visibility.Visible;
            GridHibernate.Visibility = System.Windows.Visibility.Hidden;
            GridAdvanced.Visibility = System.Windows.Visibility.Hidden;

            StartupTxtSchreiben("wakeup"); // we want to return at this tab next time the user startup up the UserGui
        }
        private void ButtonHibernate_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Minimizes the window once, 3 s after the ad-hoc hibernate request, then stops its own
        /// timer so it does not fire again.
        /// </summary>
        private void dispatcherTimerHibernate_Tick(object sender, EventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;


            // Stop the timer
            (sender as DispatcherTimer).Stop();

        }

        private void ButtonStandby_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The standby counterpart: minimizes once and stops its timer.
        /// </summary>
        private void dispatcherTimerStandby_Tick(object sender, EventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;


            // Stop the timer
            (sender as DispatcherTimer).Stop();
        }


        /// <summary>
        /// Runs every 3 s on the UI thread. Slow work (share listing, "net start") is started on
        /// the thread pool on one tick and its temp file is read on the next, so the window never
        /// waits on the network. Then the online labels, the ad-hoc hint and the cancel button are
        /// updated from gl_online and the flag files in Commands.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {

          // The first tick ends the topmost state set in the constructor.
          this.Topmost = false;
          // Rebuilt on each tick so the text follows the current combo box choice.
          LabelAdHocActivity.Content = "Ab sofort für          Stunde(n) nicht " + ComboBoxHibernate.Text;


          CheckDirShareOutput_counter++;
            if (CheckDirShareOutput_counter == 1)
            {
                // Writes an empty temp\DirShareOutput.txt at once and the listing when it is done,
                // so a read that finds the file empty counts as offline.
                CreateDirShareOutput();  // forces directory-output
            }
          if (CheckDirShareOutput_counter == 2)
            {
                // Read 3 s after the listing started; a listing that is still running or failed
                // leaves the file empty and so gives offline.
                this.gl_online = CheckDirShareOutput();
                // From -4 the next six ticks count -3, -2, -1, 0, 1 (new listing) and 2 (read),
                // i.e. one check every 18 s.
                CheckDirShareOutput_counter = -4;
            }


            ServiceOutput_counter++;
            if (ServiceOutput_counter == 1)
            {
                CreateServiceOutput();  // forces  service status output
            }
            if (ServiceOutput_counter == 2)
            {
                // True means a line with "maschinenstopp" appeared in the started-services list;
                // then the "no service" labels are hidden.
                if (CheckServiceOutput() == true)
                {
                   SetServiceLabelOff();
                }
                else
                {
                   SetServiceLabelOn();
                }
                ServiceOutput_counter = -4;
            }



            // Skipped on the very first tick, before gl_online has been read.
            if (this.timercounter > 0)
            {
                if (gl_online == false)
                {
                    NoServerFound = true;
                    this.SetLabelOffline();
                }

                else
                {
                    NoServerFound = false;
                    this.SetLabelOnline();
                }
            }



            // Once none of the three flag files exists, the hint goes away and the save button
            // comes back.
            if (this.adhoc_hibernation_running == true)
            {
              if (System.IO.File.Exists(this.owndir + "\\Commands" + "\\AdhocHibernate.flag") == true ||
                  System.IO.File.Exists(this.owndir + "\\Commands" + "\\AdhocStandby.flag") == true ||
                  System.IO.File.Exists(this.owndir + "\\Commands" + "\\AdhocShutdown.flag") == true)
              {
                  LabelHinweisAdhoc.Visibility = System.Windows.Visibility.Visible;
                  RectangleHinweisAdhoc.Visibility = System.Windows.Visibility.Visible;
              }
              else
              {
                LabelHinweisAdhoc.Visibility = System.Windows.Visibility.Hidden;
                RectangleHinweisAdhoc.Visibility = System.Windows.Visibility.Hidden;

                this.adhoc_hibernation_running = false;

                ButtonAdhocSpeichern.Visibility = System.Windows.Visibility.Visible;
              }
            }

            // Independent of adhoc_hibernation_running, so the cancel button shows whenever the
            // shutdown flag exists, whoever wrote it.
            if (System.IO.File.Exists(this.owndir + "\\Commands" + "\\AdhocShutdown.flag") == true)
            {
                ButtonCancelShutdown.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ButtonCancelShutdown.Visibility = System.Windows.Visibility.Hidden;
            }


          timercounter = timercounter + 1;
       }


        /// <summary>
        /// Runs every second: loads the wake-up file once when the share listing shows a Wakeup
        /// folder, switches the standalone hint by the configured server name, and shows the
        /// license banners while temp\EvalExpired.flag exists.
        /// </summary>
        private void dispatcherTimerWakeupEinlesen_Tick(object sender, EventArgs e)
        {



                  CheckDirWakeupOutput_counter++;
                  // Acts on the second tick only, about 2 s after start, giving the listing queued
                  // by the constructor a second to finish; if the Wakeup folder is not in it by
                  // then, the tab stays empty until a manual refresh.
                  if (CheckDirWakeupOutput_counter == 2) {
                       if (CheckDirWakeupOutput() == true)     // Wakeup register-tab live entry
                       {
                           WakeUpEinlesenUndAnzeigen();
                       }
                  }
                  // The standalone hint appears when no server is configured, and the refresh
                  // image is disabled then.
                  if (this.server.Trim() == "" || this.server.Trim().ToLower() == "<not set>") {
                        this.TextBoxHinweisStandalone.Visibility = System.Windows.Visibility.Visible;
                        this.ImageRefreshWakeup.IsEnabled = false;
                  } else {
                        this.TextBoxHinweisStandalone.Visibility = System.Windows.Visibility.Hidden;
                        this.ImageRefreshWakeup.IsEnabled = true;
                  }


            if (System.IO.File.Exists(this.owndir + "\\temp" + "\\EvalExpired.flag") == true)
            {
                // The banner text is the flag file's last line.
                String licensetext = TextAusDateiLesen(this.owndir + "\\temp" + "\\EvalExpired.flag");
                RectangleLicenseExpiredWakeup.Visibility = System.Windows.Visibility.Visible;
                LabelLicenseExpiredWakeup.Content = licensetext;
                LabelLicenseExpiredWakeup.Visibility = System.Windows.Visibility.Visible;

                RectangleLicenseExpiredHibernate.Visibility = System.Windows.Visibility.Visible;
                LabelLicenseExpiredHibernate.Content = licensetext;
                LabelLicenseExpiredHibernate.Visibility = System.Windows.Visibility.Visible;

                RectangleLicenseExpiredAdvanced.Visibility = System.Windows.Visibility.Visible;
                LabelLicenseExpiredAdvanced.Content = licensetext;
                LabelLicenseExpiredAdvanced.Visibility = System.Windows.Visibility.Visible;

                // MessageBox execute once, if EvalExpired.flag exists
                if (license_warning_showed == false && Environment.UserDomainName.ToLower() != "zenriro")
                {
                    // Set before ShowDialog because the timer keeps ticking while the modal dialog
                    // runs its message loop and would otherwise open another dialog every second.
                    license_warning_showed = true;
                    LicenseDlgBox mydlgSaveWnd = new LicenseDlgBox();
                    mydlgSaveWnd.ShowDialog();
                    if (mydlgSaveWnd.DialogResult == true)
                    {
                        bool a;
                        a = (bool)mydlgSaveWnd.DialogResult;
                    }
                }
            }

        }


        /// <summary>
        /// Runs a program without a console window, optionally waiting for it to exit; Close
        /// releases the Process object but does not stop the program.
        /// </summary>
        public void StartProcess(String befehl, String argumente, bool wait)
        {

            Process dosCall = new Process();
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            dosCall.StartInfo = processStartInfo;
            dosCall.StartInfo.CreateNoWindow = true;
            dosCall.StartInfo.UseShellExecute = false;

            dosCall.StartInfo.FileName = befehl;
            dosCall.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
            dosCall.StartInfo.Arguments = argumente;

            dosCall.Start();
          if (wait == true)
          {
            dosCall.WaitForExit();
          }
            dosCall.Close();
        }



        private void ButtonShutdown_Click(object sender, RoutedEventArgs e)
        {
        }


        // user or admin makes a ad-hoc-exclusion
        private void ButtonAdhocSpeichern_Click(object sender, RoutedEventArgs e)
        {
          // 0 or an empty box means "remove the exception": the confirmation dialog shows first,
          // then the file is deleted and the display refreshed.
          if (TextBoxAdHoc.Text.Trim() == "0" || TextBoxAdHoc.Text.Trim() == "")
          {
              SaveDlgBox mydlgSaveWnd = new SaveDlgBox("fast");
              mydlgSaveWnd.ShowDialog();
              if (mydlgSaveWnd.DialogResult == true)
              {
                  bool a;
                  a = (bool)mydlgSaveWnd.DialogResult;
              }

              AdhocExclusionLoeschen();
              return;
          }

          // 1 to 72 hours, at most two digits.
          if (CheckNumber(TextBoxAdHoc.Text, 1, 72, 2) == false)
          {
              msg("Ungültiger Wert für Ad-hoc Ausnahme --> 1-72.");
              TextBoxAdHoc.Text = "";
              TextBoxAdHoc.Focus();
              return;
          }

          int AdhocTimeInMinutes = 0;
          // Stored in minutes, e.g. 3 hours gives "180"; the file's write time is the start that
          // AdhocExclusionAnzeigen adds this to.
          AdhocTimeInMinutes = Int32.Parse(TextBoxAdHoc.Text) * 60;
          TextdateiErzeugen(owndir + "\\Exclusion" + "\\AdhocExclusion.txt", AdhocTimeInMinutes.ToString());



          try
          {
              // Also pushes the user's saved profile to the share and copies it over the local
              // Effective.profile; if the user has no saved profile, the synchronous copy throws
              // and the catch ignores it.
              DateiImHintergrundKopieren(this.owndir + "\\data\\" + this.username + ".profile",
                                         "\\\\" + this.server + "\\MaschinenStopp$\\Hibernate\\Users\\" + this.username + ".profile");
              // In Effective.profile merken. Sofort nutzbar, wenn der Nutzer neu startet.
              System.IO.File.Copy(this.owndir + "\\data" + "\\" + this.username + ".profile",this.owndir + "\\data" + "\\" + "Effective.profile", true);
          }
          catch (Exception ex)
          {
          }
          SaveDlgBox mydlgSaveWnd3 = new SaveDlgBox("fast");
          mydlgSaveWnd3.ShowDialog();
          if (mydlgSaveWnd3.DialogResult == true)
          {
              bool a;
              a = (bool)mydlgSaveWnd3.DialogResult;
          }

          AdhocExclusionAnzeigen();


           return;
        }

        // user ad-admin removes a ad-hoc-exclusion
        private void ButtonAdhocLoeschen_Click(object sender, RoutedEventArgs e)
        {
            DateiLoeschen(this.owndir + "\\Exclusion" + "\\AdhocExclusion.txt");
            AdhocExclusionAnzeigen();
        }
        /// <summary>
        /// Deletes the file; File.Delete does not throw for a file that does not exist, and any
        /// other error is swallowed.
        /// </summary>
        private void DateiLoeschen(String name)
          {

              try
              {
                  System.IO.File.Delete(name);
              }
              catch (Exception e)
              {
              }

          }

        /// <summary>
        /// Returns the trimmed text after the first "=" of the last line whose lowercased text
        /// contains the key and an "=". The key has to be passed in lowercase, since only the line
        /// is lowercased, and it may appear anywhere in the line. Example: "Server = srv01" with
        /// key "server" gives "srv01"; a missing file gives "".
        /// </summary>
        private static String WertAusDateiLesen(String datei, String wert)
        {
            String s = "";
            String wert1 = "";

            try
            {
                StreamReader sr = new StreamReader(datei, Encoding.Default);
                while (sr.Peek() != -1)
                {
                    s = sr.ReadLine();
                    if ((s.ToLower().Contains(wert)) && (s.ToLower().Contains("=")))
                    {
                        int i;
                        i = s.IndexOf("=");
                        if (i > -1)
                        {
                            wert1 = s.Substring(i + 1).Trim();
                        }
                    }
                }
                sr.Close();
            }
            catch (Exception e)
            {
            }

            return wert1;
        }




        /// <summary>
        /// With no tab name given, it takes the last line longer than 3 characters from
        /// temp\startup.txt. The three Contains tests run in order and each sets all three grids,
        /// so a later match overrides an earlier one; with no match the grids keep the visibility
        /// set in XAML.
        /// </summary>
        private void RegisterkarteEinstellen(string starttype)
        {
          // if there is no suggestion how to setup the tabs visbility
            if (starttype == "")
            {
                string inhalt = "";
                try
                {
                    StreamReader sr = new StreamReader(this.owndir + "\\temp" + "\\startup.txt", Encoding.Default);
                    while (sr.Peek() != -1)
                    {
                        inhalt = sr.ReadLine();
                        if (inhalt.Length > 3)
                        {
                           starttype = inhalt;
                        }
                    }
                    sr.Close();
                }
                catch (Exception e)
                {
                }
            }

            if (starttype.Contains("wakeup") == true)
            {
                this.GridWakeup.Visibility = System.Windows.Visibility.Visible;
                this.GridHibernate.Visibility = System.Windows.Visibility.Hidden;
                this.GridAdvanced.Visibility = System.Windows.Visibility.Hidden;
            }

            if (starttype.Contains("hibernate") == true)
            {
                this.GridWakeup.Visibility = System.Windows.Visibility.Hidden;
                this.GridHibernate.Visibility = System.Windows.Visibility.Visible;
                this.GridAdvanced.Visibility = System.Windows.Visibility.Hidden;
            }

            if (starttype.Contains("advanced") == true)
            {
                this.GridWakeup.Visibility = System.Windows.Visibility.Hidden;
                this.GridHibernate.Visibility = System.Windows.Visibility.Hidden;
                this.GridAdvanced.Visibility = System.Windows.Visibility.Visible;
            }

        }


        /// <summary>
        /// Overwrites startup.txt with just the tab name, which RegisterkarteEinstellen reads at
        /// the next start.
        /// </summary>
        private void StartupTxtSchreiben(String wert)
        {
            TextdateiErzeugen(owndir + "\\temp" + "\\startup.txt", wert);
        }

      /// <summary>
      /// Joins the trimmed slot texts and the untrimmed idle, delay and direct values without
      /// separators and logs the result, so moving text between neighbouring boxes gives the same
      /// string.
      /// </summary>
      private void HibernateHashErmitteln()
      {
            gl_hibernate_hash = (
                                TextBoxShutdownMo0.Text.Trim() + TextBoxShutdownMo1.Text.Trim() + TextBoxShutdownMo2.Text.Trim() +
                                TextBoxShutdownDi0.Text.Trim() + TextBoxShutdownDi1.Text.Trim() + TextBoxShutdownDi2.Text.Trim() +
                                TextBoxShutdownMi0.Text.Trim() + TextBoxShutdownMi1.Text.Trim() + TextBoxShutdownMi2.Text.Trim() +
                                TextBoxShutdownDo0.Text.Trim() + TextBoxShutdownDo1.Text.Trim() + TextBoxShutdownDo2.Text.Trim() +
                                TextBoxShutdownFr0.Text.Trim() + TextBoxShutdownFr1.Text.Trim() + TextBoxShutdownFr2.Text.Trim() +
                                TextBoxShutdownSa0.Text.Trim() + TextBoxShutdownSa1.Text.Trim() + TextBoxShutdownSa2.Text.Trim() +
                                TextBoxShutdownSo0.Text.Trim() + TextBoxShutdownSo1.Text.Trim() + TextBoxShutdownSo2.Text.Trim()
                              );

          gl_hibernate_hash = gl_hibernate_hash + TextBoxHibernateIdle.Text + TextBoxHibernateDelay.Text + TextBoxDirectHibernation.Text;

          logg(gl_hibernate_hash);
      }

        /// <summary>
        /// Compares the stored string with a freshly built one and asks whether to save when they
        /// differ. The fresh string replaces the stored one, so the next call compares against the
        /// current state.
        /// </summary>
        private void HashCheck()
        {
            if (gl_no_hashcheck == true)
            {
                return;
            }

            // see if user has changed something
            String content_for_hash_compare = this.gl_hibernate_hash;
            logg("Aus HashCheck:");
            HibernateHashErmitteln();
            if (content_for_hash_compare != this.gl_hibernate_hash)
            {
                      MessageBoxResult mbres = MessageBox.Show("Möchten Sie die  Änderungen speichern?", "Änderungen speichern", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            }


        }



        /// <summary>
        /// Empty body without base.OnClosing, so handlers attached to the Closing event are not
        /// raised and the window closes without any check or save.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
        }

        /// <summary>
        /// Deletes the shutdown flag, writes CancelAdhocShutdown.flag and hides the hint; the next
        /// 3-second tick, finding no flag files, clears adhoc_hibernation_running.
        /// </summary>
        private void ButtonCancelShutdown_Click(object sender, RoutedEventArgs e)
        {

            ButtonAdhocSpeichern.Visibility = System.Windows.Visibility.Visible;
            // Flag-Datei löschen, wenn vorhanden:
            DateiLoeschen(this.owndir + "\\Commands" + "\\AdhocShutdown.flag");
            // Tell the shutdown-service, that the user has cancelled the adhoc-shutdown
            TextdateiErzeugen(owndir + "\\Commands" + "\\CancelAdhocShutdown.flag",".");

            ButtonCancelShutdown.Visibility = System.Windows.Visibility.Hidden;
            RectangleHinweisAdhoc.Visibility = System.Windows.Visibility.Hidden;
            LabelHinweisAdhoc.Visibility =  System.Windows.Visibility.Hidden;

            LabelOnOfflineAdvanced.Visibility = System.Windows.Visibility.Visible;
        }

        private void ButtonAktualisieren_Click(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Deletes the exception and puts 0 in the hours box, which the save button also treats as
        /// "delete".
        /// </summary>
        private void ImageLoeschen_MouseUp(object sender, MouseButtonEventArgs e)
        {
             AdhocExclusionLoeschen();
             TextBoxAdHoc.Text = "0";
        }

        private void AdhocExclusionLoeschen()
        {
            DateiLoeschen(owndir + "\\Exclusion" + "\\AdhocExclusion.txt");
            AdhocExclusionAnzeigen();
        }





        /// <summary>
        /// Appends one line per call to owndir\Log\MaschinenStopp.log: short date, long time, the
        /// marker "U" and the text. A missing Log folder or a locked file loses the line silently.
        /// </summary>
        private void logg(String logtext)
        {
          DateTime mydatetime = System.DateTime.Now;

          try
          {
              StreamWriter sw = new StreamWriter(owndir + "\\Log" + "\\MaschinenStopp.log", true, Encoding.Default);
              sw.WriteLine(mydatetime.ToShortDateString() + " " + mydatetime.ToLongTimeString() + " " + "U     " + logtext);
              sw.Close();
          }
          catch (Exception ex)
          {
          }
        }

        /// <summary>
        /// Selecting all on focus lets typing replace the old value; every GotFocus handler below
        /// does the same for its own box.
        /// </summary>
        private void TextBoxAufweckenMo_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxAufweckenMo.SelectAll();
        }

        private void TextBoxAufweckenDi_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxAufweckenDi.SelectAll();
        }

        private void TextBoxAufweckenMi_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxAufweckenMi.SelectAll();
        }

        private void TextBoxAufweckenDo_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxAufweckenDo.SelectAll();
        }

        private void TextBoxAufweckenFr_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxAufweckenFr.SelectAll();
        }

        private void TextBoxAufweckenSa_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxAufweckenSa.SelectAll();
        }

        private void TextBoxAufweckenSo_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxAufweckenSo.SelectAll();
        }

        private void TextBoxNoWakeupTagAm_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxNoWakeupTagAm.SelectAll();
        }

        private void TextBoxNoWakeupMonatAm_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxNoWakeupMonatAm.SelectAll();
        }

        private void TextBoxNoWakeupJahrAm_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxNoWakeupJahrAm.SelectAll();
        }

        private void TextBoxNoWakeupTagAb_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxNoWakeupTagAb.SelectAll();
        }

        private void TextBoxNoWakeupMonatAb_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxNoWakeupMonatAb.SelectAll();
        }

        private void TextBoxNoWakeupJahrAb_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxNoWakeupJahrAb.SelectAll();
        }

        private void TextBoxNoWakeupTagAbAnzahl_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxNoWakeupTagAbAnzahl.SelectAll();
        }

        /// <summary>
        /// Tests the share for its Hibernate folder synchronously; Directory.Exists returns false
        /// for any error, including an unreachable server.
        /// </summary>
        private bool CheckForServer()
        {
            bool erreichbar = false;

            if(System.IO.Directory.Exists(this.MaschinenStoppShare + "\\Hibernate") == true)
            {
              erreichbar = true;
            }

            return erreichbar;
        }

        // Check if MaschinenStopp$-share is available
        private bool CheckDirShareOutput()
        {
            // An empty or missing listing file counts as unreachable; either subfolder name in the
            // listing counts as reachable.
            bool erreichbar = false;
            String sudbir = "";

            try
            {
                StreamReader sr = new StreamReader(this.owndir + "\\temp" + "\\DirShareOutput.txt", Encoding.Default);
                sudbir = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception e)
            {
            }

            if(sudbir.ToLower().Contains("wakeup") == true || sudbir.ToLower().Contains("hibernate") == true)
            {
              erreichbar = true;
            }

            return erreichbar;
        }
        /// <summary>
        /// Lists the share into temp\DirShareOutput.txt on the thread pool; CheckDirShareOutput
        /// reads it on the next tick.
        /// </summary>
        private void CreateDirShareOutput()
        {
            VerzeichnisInhaltSchreiben(this.MaschinenStoppShare, this.owndir + "\\temp" + "\\" + "DirShareOutput.txt");
        }

        // Check if DirWakeupOutput shows /wakeup subdir: is the server running!
        private bool CheckDirWakeupOutput()
        {
            // Only the Wakeup subfolder counts here, unlike the share check, which also accepts
            // Hibernate.
            bool erreichbar = false;
            String sudbir = "";

            try
            {
                StreamReader sr = new StreamReader(this.owndir + "\\temp" + "\\DirWakeupOutput.txt", Encoding.Default);
                sudbir = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception e)
            {
            }

            if(sudbir.ToLower().Contains("wakeup")== true)
            {
              erreichbar = true;
            }

            return erreichbar;
        }
        /// <summary>
        /// The same listing as CreateDirShareOutput but into its own file, read once by the
        /// 1-second timer.
        /// </summary>
        private void CreateDirWakeupOutput()
        {
            VerzeichnisInhaltSchreiben(this.MaschinenStoppShare, this.owndir + "\\temp" + "\\" + "DirWakeupOutput.txt");
        }

        // list the entries of a directory into a text file without blocking the user interface
        private static void VerzeichnisInhaltSchreiben(String verzeichnis, String ausgabedatei)
        {
            // Truncates the output file first, so a reader never sees an older listing while this
            // one runs, and an unreachable folder leaves the file empty. The listing holds one
            // full path per line, e.g. \\srv01\MaschinenStopp$\Wakeup.
            ThreadPool.QueueUserWorkItem(delegate
            {
                TextdateiErzeugen(ausgabedatei, "");
                String inhalt = "";
                try
                {
                    inhalt = String.Join("\r\n", Directory.GetFileSystemEntries(verzeichnis));
                }
                catch (Exception)
                {
                }
                TextdateiErzeugen(ausgabedatei, inhalt);
            });
        }

        // Check if MaschinenStopp service is resgistered and started
        private bool CheckServiceOutput()
        {
          // A case-insensitive search for the service name in the filtered list; an empty file
          // (not yet written, failed or nothing found) means no service.
          bool erreichbar = false;
          String sudbir = "";


          try
          {
              StreamReader sr = new StreamReader(this.owndir + "\\temp" + "\\ServiceOutput.txt", Encoding.Default);
              sudbir = sr.ReadToEnd();
              sr.Close();
          }
          catch (Exception e)
          {
          }

          if (sudbir.ToLower().Contains("maschinenstopp") == true)
          {
              erreichbar = true;
          }

          return erreichbar;
        }
        /// <summary>
        /// Runs "net start" on the thread pool, keeps only the output lines mentioning
        /// maschinenstopp and writes them to temp\ServiceOutput.txt for CheckServiceOutput to read
        /// on the next tick.
        /// </summary>
        private void CreateServiceOutput()
        {
            String ausgabedatei = this.owndir + "\\temp\\ServiceOutput.txt";

            // list the started services and keep the MaschinenStopp lines
            ThreadPool.QueueUserWorkItem(delegate
            {
                String gefunden = "";
                try
                {
                    Process netCall = new Process();
                    netCall.StartInfo.FileName = "net.exe";
                    netCall.StartInfo.Arguments = "start";
                    netCall.StartInfo.CreateNoWindow = true;
                    netCall.StartInfo.UseShellExecute = false;
                    netCall.StartInfo.RedirectStandardOutput = true;
                    netCall.Start();
                    // Standard output is read to the end before WaitForExit, which keeps the child
                    // process from blocking on a full output pipe.
                    String ausgabe = netCall.StandardOutput.ReadToEnd();
                    netCall.WaitForExit();
                    netCall.Close();

                    // Splitting on both '\r' and '\n' with empty entries removed yields one entry
                    // per output line.
                    foreach (String zeile in ausgabe.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (zeile.ToLower().Contains("maschinenstopp"))
                        {
                            gefunden = gefunden + zeile + "\r\n";
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Written even when nothing was found or "net start" failed; the file then holds
                // only a line break and the check reports no service.
                TextdateiErzeugen(ausgabedatei, gefunden);
            });
        }


        // mark controlls as active
        private void SetLabelOnline()
        {
            // Only the text changes; the color stays the gray set in the constructor.
            this.LabelOnOfflineAdvanced.Content = "Online";
            this.LabelOnOfflineWakeup.Content = "Online";
            this.LabelOnOfflineHibernate.Content = "Online";
        }


        // mark controlls as offline
        private void SetLabelOffline()
        {
            this.LabelOnOfflineAdvanced.Content = "Offline";
            this.LabelOnOfflineWakeup.Content = "Offline";
            this.LabelOnOfflineHibernate.Content = "Offline";
        }

        /// <summary>
        /// Shows the three "no service" labels; called when the service was not found in the
        /// listing.
        /// </summary>
        private void SetServiceLabelOn()
        {
            this.LabelNoServiceWakeup.Visibility = System.Windows.Visibility.Visible;
            this.LabelNoServiceHibernate.Visibility = System.Windows.Visibility.Visible;
            this.LabelNoServiceAdvanced.Visibility = System.Windows.Visibility.Visible;
        }

        private void SetServiceLabelOff()
        {
            this.LabelNoServiceWakeup.Visibility = System.Windows.Visibility.Hidden;
            this.LabelNoServiceHibernate.Visibility = System.Windows.Visibility.Hidden;
            this.LabelNoServiceAdvanced.Visibility = System.Windows.Visibility.Hidden;
        }


        /// <summary>
        /// Reads the share file again at once, without the wait dialog used by
        /// ImageRefreshWakeup_MouseUp.
        /// </summary>
        private void ButtonAktualisierenWakeup_Click(object sender, RoutedEventArgs e)
        {
            WakeUpEinlesenUndAnzeigen();
        }

        /// <summary>
        /// Shows a 1.5 s dialog with its own text and title first; the file is read only after the
        /// dialog closes.
        /// </summary>
        private void ImageRefreshWakeup_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SaveDlgBox mydlgSaveWnd = new SaveDlgBox("fast");
            mydlgSaveWnd.LabelText.Content = "Werte werden neu gelesen und aktualisiert";
            mydlgSaveWnd.Title = "Aktualisieren";
            mydlgSaveWnd.ShowDialog();
            if (mydlgSaveWnd.DialogResult == true)
            {
                bool a;
                a = (bool)mydlgSaveWnd.DialogResult;
            }

            WakeUpEinlesenUndAnzeigen();
        }

        /// <summary>
        /// Requests a new profile by writing RefreshHibernate.flag, waits behind a modal dialog,
        /// then re-reads the local Effective.profile and the ad-hoc state.
        /// </summary>
        private void ImageRefreshHibernate_MouseUp(object sender, MouseButtonEventArgs e)
        {
          TextdateiErzeugen(owndir + "\\Commands" + "\\RefreshHibernate.flag", "");   // Request for full new profile for actual Client

          // "veryslow" is not one of SaveDlgBox's named speeds, so it keeps the defaults and
          // closes after about 2.75 s like "slow"; the profile is re-read only after that wait.
          SaveDlgBox mydlgSaveWnd = new SaveDlgBox("veryslow");
          mydlgSaveWnd.LabelText.Content = "Werte werden gelesen";
          mydlgSaveWnd.Title = "Aktualisieren";
          mydlgSaveWnd.ShowDialog();
          if (mydlgSaveWnd.DialogResult == true)
          {
              bool a;
              a = (bool)mydlgSaveWnd.DialogResult;
          }

          this.EffectiveProfileEinlesen();
          this.EffectiveProfileAnzeigen();
          this.AdhocExclusionAnzeigen();
        }

        private void ImageHelpWakeup_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void ImageHelpAdvanced_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }


        private void LabelHibernateHelp_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // hh.exe opens one topic of the help file in the program folder through the
            // mk:@MSITStore: form; Process.Start returns without waiting.
            System.Diagnostics.Process.Start("hh.exe", "mk:@MSITStore:" + this.owndir + "\\MaschinenStoppUser.chm::/Herunterfahren.htm");
        }

        private void LabelHibernateHelp_MouseEnter(object sender, MouseEventArgs e)
        {
            this.LabelHibernateHelp.Background = Brushes.LightBlue;
        }

        private void LabelHibernateHelp_MouseLeave(object sender, MouseEventArgs e)
        {
            this.LabelHibernateHelp.Background = Brushes.Transparent;
        }

        private void LabelAdvancedHelp_MouseUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("hh.exe", "mk:@MSITStore:" + this.owndir + "\\MaschinenStoppUser.chm::/Erweitert.htm");
        }

        private void LabelAdvancedHelp_MouseEnter(object sender, MouseEventArgs e)
        {
            this.LabelAdvancedHelp.Background = Brushes.LightBlue;
        }

        private void LabelAdvancedHelp_MouseLeave(object sender, MouseEventArgs e)
        {
            this.LabelAdvancedHelp.Background = Brushes.Transparent;
        }

        private void LabelWakeupHelp_MouseUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("hh.exe", "mk:@MSITStore:" + this.owndir + "\\MaschinenStoppUser.chm::/Aufwecken.htm");
        }

        private void LabelWakeupHelp_MouseEnter(object sender, MouseEventArgs e)
        {
            this.LabelWakeupHelp.Background = Brushes.LightBlue;
        }

        private void LabelWakeupHelp_MouseLeave(object sender, MouseEventArgs e)
        {
            this.LabelWakeupHelp.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Requests an immediate hibernate by creating AdhocHibernate.flag, hides the save button
        /// while the request is pending and minimizes the window 3 s later through a one-shot
        /// timer.
        /// </summary>
        private void ImageHibernate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ButtonAdhocSpeichern.Visibility = System.Windows.Visibility.Hidden;
            TextdateiErzeugen(owndir + "\\Commands" + "\\AdhocHibernate.flag",".");
            LabelHinweisAdhoc.Visibility = System.Windows.Visibility.Visible;
            RectangleHinweisAdhoc.Visibility = System.Windows.Visibility.Visible;
            LabelHinweisAdhoc.Content = "Dieser Computer wird jetzt in den Ruhezustand gefahren.";

            adhoc_hibernation_running = true;

          // hide SClient after 3 seconds
          DispatcherTimer dispatcherTimerHibernate = new DispatcherTimer();
          dispatcherTimerHibernate.Tick += new EventHandler(dispatcherTimerHibernate_Tick);
          dispatcherTimerHibernate.Interval = new TimeSpan(0, 0, 3);
          dispatcherTimerHibernate.Start();

        }

        /// <summary>
        /// Shutdown has no minimize timer but shows the cancel button, which deletes this flag
        /// again.
        /// </summary>
        private void ImageShutdown_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ButtonAdhocSpeichern.Visibility = System.Windows.Visibility.Hidden;
            TextdateiErzeugen(owndir + "\\Commands" + "\\AdhocShutdown.flag", ".");
            LabelHinweisAdhoc.Visibility = System.Windows.Visibility.Visible;
            RectangleHinweisAdhoc.Visibility = System.Windows.Visibility.Visible;
            ButtonCancelShutdown.Visibility = System.Windows.Visibility.Visible;
            LabelHinweisAdhoc.Content = "Dieser Computer wird jetzt heruntergefahren.    ";
            adhoc_hibernation_running = true;
        }

        /// <summary>
        /// The standby counterpart of ImageHibernate_MouseUp, using AdhocStandby.flag.
        /// </summary>
        private void ImageStandby_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ButtonAdhocSpeichern.Visibility = System.Windows.Visibility.Hidden;
            TextdateiErzeugen(owndir + "\\Commands" + "\\AdhocStandby.flag", ".");
            LabelHinweisAdhoc.Visibility = System.Windows.Visibility.Visible;
            RectangleHinweisAdhoc.Visibility = System.Windows.Visibility.Visible;
            LabelHinweisAdhoc.Content = "Dieser Computer wird jetzt in den Standby-Modus versetzt.";
            adhoc_hibernation_running = true;

            // hide SClient after 3 seconds
            DispatcherTimer dispatcherTimerStandby = new DispatcherTimer();
            dispatcherTimerStandby.Tick += new EventHandler(dispatcherTimerStandby_Tick);
            dispatcherTimerStandby.Interval = new TimeSpan(0, 0, 3);
            dispatcherTimerStandby.Start();

        }

        /// <summary>
        /// Double-clicking any of the three online/offline labels shows the configured server name,
        /// which is empty when the INI has none.
        /// </summary>
        private void LabelOnOfflineHibernate_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            msg("Server: " + server);
        }

        private void LabelOnOfflineAdvanced_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            msg("Server: " + server);
        }

        private void LabelOnOfflineWakeup_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            msg("Server: " + server);
        }


    }
}
