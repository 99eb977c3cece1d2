/*
 * Edits shutdown ("hibernate") profiles and wakeup profiles that are stored as key=value text
 * files under a network share, whose server name comes from MaschinenStopp.ini next to the
 * executable. AlleProfileEinlesen parses every profile into the static Profile array and the list
 * box, and ProfilAnzeigen copies one entry into the text boxes and checkboxes. The save methods
 * validate the fields, rebuild the file text and append a checksum line computed over the
 * lower-cased profile name plus that text. String snapshots of the fields detect unsaved edits
 * when the selection changes or the window closes, and four boolean flags switch validation and
 * the save prompt off while the code itself changes controls. A two-second DispatcherTimer offers
 * another server while the share is missing, and at regular intervals lists the share through cmd
 * to show online or offline and to enable or disable the save controls.
 */
using System.Linq;
using System.Text;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Security.Principal;
using System.Reflection;
using System.Security.Cryptography;
using System.ComponentModel;
using Microsoft.Win32;
using MSWindows = System.Windows;

namespace MaschinenStoppUserGui
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window  {


        /// <summary>
        /// This class never assigns this object's fields. It is read only for its Server value,
        /// which WakeUpEinlesenUndAnzeigen uses when it builds a wakeup file path.
        /// </summary>
        public static MaschinenStoppProfile                 EffektivesProfil = new MaschinenStoppProfile();
        /// <summary>
        /// Fixed table of 1000 slots, filled from index 0 by AlleProfileEinlesen. Only the first
        /// anzahl_profile entries count. Slots above that can still hold objects from an earlier,
        /// longer read, and every loop ignores them. The table is static, so all instances of the
        /// window share it.
        /// </summary>
        public static MaschinenStoppProfile[]               Profile = new MaschinenStoppProfile [1000];        

        /// <summary>
        /// Number of valid Profile entries. It matches the number of list entries, because a slot
        /// is counted only once its name has been added to ListBoxProfiles. ProfilAnzeigen searches
        /// only below this count, and SpeichernAktivieren shows the profile label only when it is
        /// above zero.
        /// </summary>
        public int                                          anzahl_profile;

        /// <summary>
        /// Folder of the running executable, without a trailing backslash. The ini file, the
        /// Exclusion folder, Debug.log, wol.exe and the help file are all addressed from here. The
        /// constructor sets it, so it stays empty if the assembly location contains no backslash.
        /// </summary>
        public string                                       owndir = "";
        public string                                       username="";
        public string                                       hostname="";
        public string                                       MacAddress="";
        /// <summary>
        /// Server name read from the ini file. The timer replaces it with the alternate server the
        /// user types in.
        /// </summary>
        public string                                       server="";
        public string                                       tempShare = "MaschinenStopp$";
        /// <summary>
        /// UNC root "\\server\MaschinenStopp$". Every profile folder is built from it: Hibernate
        /// for computer profiles, Hibernate\Users for user profiles and Wakeup for wakeup profiles.
        /// </summary>
        public string                                       MaschinenStoppShare = "";
        /// <summary>
        /// Either "Computer" or "User". It picks the profile folder used for reading, saving,
        /// creating and deleting, and AlleHaekchenLoeschen uses it to enable or disable the
        /// NoOverride and Maintenance boxes.
        /// </summary>
        public string                                       gl_profiltyp="Computer";

        /// <summary>
        /// Snapshots of the field contents, taken right after a profile is shown or saved.
        /// HashCheckHibernate and HashCheckWakeup compare them with the current fields to find
        /// unsaved edits.
        /// </summary>
        public string                                       gl_hibernate_hash = "";
        public string                                       gl_wakeup_hash = "";

        /// <summary>
        /// Set by each method that checks a share folder. It is true when the folder it checked
        /// does not exist. The method that runs last decides the value, and the timer reads it to
        /// offer an alternate server.
        /// </summary>
        public bool                                         NoServerFound;
        /// <summary>
        /// Set once the user cancels the no-server dialog. After that the timer stops asking, even
        /// while NoServerFound stays true.
        /// </summary>
        public bool                                         no_server_and_cancelled;
       
        /// <summary>
        /// While one of these four flags is true, the matching validation returns true without
        /// checking, or the matching hash check returns without prompting. Code that changes
        /// controls itself sets a flag first and clears it afterwards.
        /// </summary>
        public bool                                         gl_no_hashcheck_hibernate;
        public bool                                         gl_no_hibernate_pausibilitycheck;
        public bool                                         gl_no_hashcheck_wakeup;
        public bool                                         gl_no_wakeup_pausibilitycheck;
        
        /// <summary>
        /// Tick counter for the share probe. It cycles through -4 to 2, and the timer's own comment
        /// explains the timing.
        /// </summary>
        public int                                          CheckDirShareOutput_counter;

        /// <summary>
        /// Result of the last share probe. Besides the online label, it decides whether the save
        /// prompt names the profile.
        /// </summary>
        public bool                                         gl_online;

        /// <summary>
        /// Filled from the wakeup cfg that is shown. The user value is not linked to any control,
        /// so WakeupSpeichern writes back whatever was read.
        /// </summary>
        public string                                       WakeupUsername        = "";
        public string                                       WakeupMacAddress      = "";
        /// <summary>
        /// Subnet mask from the ini file. It is passed to the wakeup dialog, and the broadcast
        /// address for the wake packet is calculated from it.
        /// </summary>
        public string                                       SubnetMask            = "";

        public MainWindow()  {

            InitializeComponent();

            LabelType.Visibility                = Visibility.Hidden;
            LabelSelected.Visibility            = Visibility.Hidden;
            LabelSelectedWakeup.Visibility      = Visibility.Hidden;
            LabelOnOfflineHibernate.Content     = "";
            LabelOnOfflineWakeup.Content        = "";

            // Checks stay off while the constructor fills the controls, so loading the first
            // profile neither validates input nor asks to save. They are switched back on at the
            // end.
            gl_no_hibernate_pausibilitycheck    = true;
            gl_no_hashcheck_hibernate           = true;
            gl_no_wakeup_pausibilitycheck       = true;
            gl_no_hashcheck_wakeup              = true;

            // The folder is everything before the last backslash of the assembly path. The ini
            // file and other local files depend on it, so this step comes before any of them is
            // read.
            string location = Assembly.GetExecutingAssembly().Location;
            int location_index = location.LastIndexOf("\\");
            if (location_index > -1) { owndir = location.Substring(0, location_index); }

            username = System.Environment.UserName;
            // The computer name from the environment. It is used only to build a wakeup cfg name
            // in WakeUpEinlesenUndAnzeigen.
            hostname = System.Environment.GetEnvironmentVariable("COMPUTERNAME");

            // These texts must keep the keywords "ruhezustand", "standby" and "herunter".
            // ProfilSpeichern maps the combo text to an action word by those keywords, and
            // ProfilAnzeigen sets the text back from the stored action.
            ComboBoxHibernate.Items.Add("in den Ruhezustand fahren");
            ComboBoxHibernate.Items.Add("in den Standby-Modus versetzen");
            ComboBoxHibernate.Items.Add("herunterfahren");
            ComboBoxHibernate.Text = "in den Ruhezustand fahren";

            GridHibernate.Visibility        = Visibility.Visible;
            GridWakeup.Visibility           = Visibility.Hidden;
            LabelProfile.Visibility         = Visibility.Hidden;
            LabelWakeupProfile.Visibility   = Visibility.Hidden;

            // Save, new and delete stay disabled until AlleProfileEinlesen finds the profile
            // folder. The timer's share probe then enables or disables them again.
            ButtonHibernateSpeichern.IsEnabled          = false;
            ButtonWakeupSpeichern.IsEnabled             = false;
            ImageNeuHibernate.IsEnabled                 = false;
            ImageLoeschenHibernate.IsEnabled            = false;
            ImageNeuWakeup.IsEnabled                    = false;
            ImageLoeschenWakeup.IsEnabled               = false;

            // The ini file must be read first, because it sets MaschinenStoppShare, which every
            // following call builds its paths from.
            MaschinenStoppIniEinlesen();
            CheckForAllComputersProfile();
            MacAddress = GetMacAddress();
            AdhocExclusionAnzeigen();
            AlleProfileEinlesen(gl_profiltyp);
            // This listing also writes NoServerFound, based on the Wakeup folder. It overwrites
            // the result of the hibernate read just before it, so the test below reflects the
            // Wakeup folder.
            AlleWakeupProfileAuflisten();
            
            SetComputerButtonActive();
            // With no server, no profile is shown and hibernate validation stays switched off. The
            // timer switches it back on after a successful change of server.
            if (!NoServerFound) {
                ProfilAnzeigen("AllComputers");
                // The reader selects the list entry, which raises SelectionChanged. That handler
                // clears the fields and reads the same profile again. The suppression flags, still
                // set here, keep that nested pass from validating or prompting.
                if (ListBoxWakeupProfiles.Items.Count > 0) WakeupProfilEinlesenUndAnzeigen(ListBoxWakeupProfiles.Items [0].ToString());

                ListBoxProfiles.Focus();
                gl_no_hibernate_pausibilitycheck = false;
            }

            // A DispatcherTimer ticks on the UI thread, so the tick handler may change controls
            // and open dialogs directly.
            DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0,0,2);
            dispatcherTimer.Start ();

            gl_no_hashcheck_hibernate = false;
            gl_no_wakeup_pausibilitycheck = false;
            gl_no_hashcheck_wakeup = false;
            // Takes the baseline for the wakeup change check only after the first wakeup profile
            // is shown.
            WakeupHashErmitteln ();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e){

            string buf = "";

            // The dialog comes back on every tick until a server is found or the user cancels
            // once.
            if (NoServerFound && !no_server_and_cancelled) {

                // The dialog shows the share path that was not reachable, built from the current
                // server.
                NoServerDlgBox nosrvdlg = new NoServerDlgBox();
                nosrvdlg.LabelNoServer.Content = "\\\\" + server + "\\MaschinenStopp$";
                nosrvdlg.ShowDialog();

                // Only an accepted dialog, with DialogResult true, switches servers. Any other
                // result marks the user as having cancelled, and the dialog does not come back.
                if(nosrvdlg.DialogResult.HasValue && nosrvdlg.DialogResult.Value){
                
                    // The typed name is used as it is. The two reads that follow set NoServerFound
                    // for the new server.
                    server = nosrvdlg.TextBoxAlternateServer.Text; 
                    MaschinenStoppShare = "\\\\" + server + "\\maschinenstopp$";
                    AlleProfileEinlesen (gl_profiltyp);
                    AlleWakeupProfileAuflisten ();
                    
                    // ---------------------------------------
                    // Wenn Checkbox 'Als Standard' gewählt war
                    // ---------------------------------------
                    if(nosrvdlg.CheckBoxStandard.IsChecked == true && nosrvdlg.CheckBoxStandard.IsChecked.HasValue) {

                        // The ini file is changed only when the user ticked the checkbox that
                        // saves this server as the default. Without it, the new server lasts only
                        // for this session.
                        try {
                            
                            // Jetzige MaschinenStopp.ini einlesen
                            // -----------------------------------
                            using StreamReader reader = new StreamReader (owndir + "\\MaschinenStopp.ini",Encoding.Default);
                            // Written to a temp file first, and the ini is swapped only after the
                            // whole file has been written.
                            using StreamWriter writer = new StreamWriter (owndir + "\\MaschinenStopp.ini.temp");
                            // Every line is copied unchanged except the server line, so any other
                            // keys and comments in the ini file are kept.
                            while (reader.Peek()!=-1){
                                buf = reader.ReadLine ();
                                // Any line containing "server" and "=" is replaced, whatever key
                                // it really holds.
                                if (buf.ToLower().Contains("server") && buf.Contains ("=")) buf = "server=" + nosrvdlg.TextBoxAlternateServer.Text;
                                writer.WriteLine (buf);
                            }
                            // These explicit Close calls are needed because a using declaration
                            // would dispose only at the end of the try block. The ini file must be
                            // closed before it is deleted, and the temp file before it is renamed.
                            reader.Close();
                            writer.Close ();
                            File.Delete(owndir + "\\MaschinenStopp.ini");
                            File.Move(owndir + "\\MaschinenStopp.ini.temp",owndir + "\\MaschinenStopp.ini");
                        } 
                        catch(Exception ex) {
                            msg("Der Server konnte nicht als Standard in " + owndir + "\\MaschinenStopp.ini gespeichert werden: " + ex.Message);
                        }
                    }

                    // -------------------------------------
                    // Bei erfolgreichem Server-Wechsel ...
                    // -------------------------------------
                    if (!NoServerFound) {
                        // After a successful change of server, the window shows AllComputers and
                        // switches validation back on, as the constructor does when the share is
                        // found at start.
                        ProfilAnzeigen ("AllComputers");
                        gl_no_hibernate_pausibilitycheck = false;
                        ListBoxProfiles.Focus();
                        SpeichernAktivieren();
                    }
                }
                else no_server_and_cancelled = true;
            }

            // Tick cycle: tick 1 starts the dir listing and tick 2 reads its output. The counter
            // is then reset to -4, so with the 2-second interval the share is rechecked every 6
            // ticks (12 s). The output is read 2 s after the listing was started.
            CheckDirShareOutput_counter++;

            // Im ersten Durchgang DirShareOutput.txt erstellen
            // ------------------------------------------------
            if (CheckDirShareOutput_counter == 1) CreateDirShareOutput ();

            // Im zweiten Durchgang DirShareOutput.txt prüfen
            // ----------------------------------------------
            if (CheckDirShareOutput_counter == 2) {

                gl_online = CheckDirShareOutput();

                // und wieder den Zähler auf den Ursprung stellen, damit
                // es wieder eine Runde dauert bis der nächste Check ansteht.
                // ----------------------------------------------------------
                CheckDirShareOutput_counter = -4;

                // A successful probe re-enables the save controls on each cycle, and a failed one
                // disables them. This overrides the enabling done by AlleProfileEinlesen.
                if (gl_online) {
                    LabelOnOfflineHibernate.Content = "Online mit " + server;
                    LabelOnOfflineWakeup.Content = "Online mit " + server;
                    SpeichernAktivieren ();
                } else {
                    LabelOnOfflineHibernate.Content = "Offline (" + server + ")";
                    LabelOnOfflineWakeup.Content = "Offline (" + server + ")";
                    SpeichernDeaktivieren ();
                }
            }

        }

        /// <summary>
        /// Hides the profile label and disables save, new and delete on both tabs. The timer calls
        /// it when the share probe fails.
        /// </summary>
        private void SpeichernDeaktivieren(){

            LabelProfile.Visibility = Visibility.Hidden;
            ButtonHibernateSpeichern.IsEnabled          = false;
            ButtonWakeupSpeichern.IsEnabled             = false;
            ImageNeuHibernate.IsEnabled                 = false;
            ImageLoeschenHibernate.IsEnabled            = false;
            ImageNeuWakeup.IsEnabled                    = false;
            ImageLoeschenWakeup.IsEnabled               = false;
        }

        private void SpeichernAktivieren(){
            // The profile label appears only when profiles have been loaded.
            if (anzahl_profile > 0) LabelProfile.Visibility = Visibility.Visible;
            ButtonHibernateSpeichern.IsEnabled          = true;
            ButtonWakeupSpeichern.IsEnabled             = true;
            ImageNeuHibernate.IsEnabled                 = true;
            ImageLoeschenHibernate.IsEnabled            = true;
            ImageNeuWakeup.IsEnabled                    = true;
            ImageLoeschenWakeup.IsEnabled               = true;
        }

        /// <summary>
        /// Rebuilds the hibernate profile list and the Profile table from the *.profile files in
        /// the folder for the given type. It sets NoServerFound, enables the edit controls when the
        /// folder exists, strips the NoOverride and Maintenance tags from the values into scope
        /// fields, and skips files that have no action line.
        /// </summary>
        private void AlleProfileEinlesen(string profilart) {

            string buf = "";
            string directhibernation = "";
            string idletime = "";
            string delay = "";
            string action = "";
            string profile = "";
            int pos;
            string profiledir = "";

            // Any other type leaves profiledir empty. Directory.Exists("") is false, so the method
            // reports no server.
            if (profilart == "Computer")    profiledir = MaschinenStoppShare + "\\Hibernate";
            if (profilart == "User")        profiledir = MaschinenStoppShare + "\\Hibernate\\Users";

            // The list is cleared before the folder check, so a missing share leaves an empty
            // list.
            ListBoxProfiles.Items.Clear();

            // Whether the share directory exists decides NoServerFound, which the timer uses to
            // offer another server.
            if (!Directory.Exists(profiledir)) {
                NoServerFound = true;
                return;
            }

            NoServerFound = false;
            LabelProfile.Visibility                 = Visibility.Visible;
            ButtonHibernateSpeichern.IsEnabled      = true;
            ButtonWakeupSpeichern.IsEnabled         = true;
            ImageNeuHibernate.IsEnabled             = true;
            ImageLoeschenHibernate.IsEnabled        = true;
            ImageNeuWakeup.IsEnabled                = true;
            ImageLoeschenWakeup.IsEnabled           = true;

            if(!Directory.Exists(profiledir)){
                msg("Directory " + profiledir + " nicht lesbar");
                return;
            }

            // The counter restarts at zero, so the table is filled again from slot 0 on each read.
            anzahl_profile = 0;

            try {
                int handle, p, q, pp, checkpos;
                string crc = "";
                string checksum1 = "";

                // Files come in the order the file system returns them, and the list keeps that
                // order.
                foreach(string file in Directory.GetFiles (profiledir,"*.profile")) {

                    if (file.Contains ("\\")) {
                        handle = file.LastIndexOf("\\");
                        pos = file.LastIndexOf(".");
                        if (pos > -1) {
                            // The name is the text between the last backslash and the last dot.
                            // For example, "\\s\share\Hibernate\Room.2.profile" gives "Room.2".
                            profile = file.Substring(handle + 1);
                            pos = profile.LastIndexOf(".");
                            profile = profile.Substring(0, pos);

                            // Each file gets a fresh object in the current slot, so values from an
                            // earlier read cannot mix into this one.
                            Profile[anzahl_profile] = new MaschinenStoppProfile();
                            Profile[anzahl_profile].Name = profile;
                            Profile[anzahl_profile].Server = "";
                            Profile[anzahl_profile].Action = "";
                            Profile[anzahl_profile].ActionScope = "";
                            Profile[anzahl_profile].IdleTimeScope = "";
                            Profile[anzahl_profile].DelayScope = "";
                            Profile[anzahl_profile].DirectHibernationScope = "";

                            // The working values are reset per file, because GetValue keeps the
                            // first non-empty value it sees.
                            idletime    = "";
                            delay       = "";
                            action      = "";
                            directhibernation = "";
                            crc         = ""; 
                            checksum1   = "";

                            // Read errors are swallowed. The action then stays empty, and the file
                            // is left out of the list below.
                            try {
                                using StreamReader reader = new StreamReader (profiledir + "\\" + profile + ".profile",Encoding.Default);

                                while (reader.Peek()!=-1){
                                    
                                    buf = reader.ReadLine ();

                                    // crc wird für den Check 'checksum' vorbereitet
                                    // ---------------------------------------------
                                    if (!buf.Contains ("checksum=")) {
                                        // Rebuilds the exact text that ProfilSpeichern hashed:
                                        // every line except the checksum line, joined with CRLF.
                                        // No CRLF follows the sun2 line, because sun2 is the last
                                        // line written before the checksum line.
                                        crc+=buf;
                                        if(!buf.Contains("sun2=")) crc = crc + '\r' + '\n';                                        
                                    }

                                    // Every line is offered to every key. GetValue returns a value
                                    // only when the line starts with that key, and it keeps a
                                    // value once one has been found.
                                    Profile[anzahl_profile].Server        = GetValue (buf,"server",Profile[anzahl_profile].Server);
                                    idletime                              = GetValue (buf,"idletime",idletime);
                                    delay                                 = GetValue (buf,"delay",delay);
                                    action                                = GetValue (buf,"action",action);
                                    directhibernation                     = GetValue (buf,"directhibernation",directhibernation);

                                    Profile[anzahl_profile].RegularExclusions[0,0] = GetValue (buf,"mon0",Profile[anzahl_profile].RegularExclusions[0,0]);
                                    Profile[anzahl_profile].RegularExclusions[0,1] = GetValue (buf,"mon1",Profile[anzahl_profile].RegularExclusions[0,1]);
                                    Profile[anzahl_profile].RegularExclusions[0,2] = GetValue (buf,"mon2",Profile[anzahl_profile].RegularExclusions[0,2]);

                                    Profile[anzahl_profile].RegularExclusions[1,0] = GetValue (buf,"tue0",Profile[anzahl_profile].RegularExclusions[1,0]);
                                    Profile[anzahl_profile].RegularExclusions[1,1] = GetValue (buf,"tue1",Profile[anzahl_profile].RegularExclusions[1,1]);
                                    Profile[anzahl_profile].RegularExclusions[1,2] = GetValue (buf,"tue2",Profile[anzahl_profile].RegularExclusions[1,2]);

                                    Profile[anzahl_profile].RegularExclusions[2,0] = GetValue (buf,"wed0",Profile[anzahl_profile].RegularExclusions[2,0]);
                                    Profile[anzahl_profile].RegularExclusions[2,1] = GetValue (buf,"wed1",Profile[anzahl_profile].RegularExclusions[2,1]);
                                    Profile[anzahl_profile].RegularExclusions[2,2] = GetValue (buf,"wed2",Profile[anzahl_profile].RegularExclusions[2,2]);

                                    Profile[anzahl_profile].RegularExclusions[3,0] = GetValue (buf,"thu0",Profile[anzahl_profile].RegularExclusions[3,0]);
                                    Profile[anzahl_profile].RegularExclusions[3,1] = GetValue (buf,"thu1",Profile[anzahl_profile].RegularExclusions[3,1]);
                                    Profile[anzahl_profile].RegularExclusions[3,2] = GetValue (buf,"thu2",Profile[anzahl_profile].RegularExclusions[3,2]);

                                    Profile[anzahl_profile].RegularExclusions[4,0] = GetValue (buf,"fri0",Profile[anzahl_profile].RegularExclusions[4,0]);
                                    Profile[anzahl_profile].RegularExclusions[4,1] = GetValue (buf,"fri1",Profile[anzahl_profile].RegularExclusions[4,1]);
                                    Profile[anzahl_profile].RegularExclusions[4,2] = GetValue (buf,"fri2",Profile[anzahl_profile].RegularExclusions[4,2]);

                                    Profile[anzahl_profile].RegularExclusions[5,0] = GetValue (buf,"sat0",Profile[anzahl_profile].RegularExclusions[5,0]);
                                    Profile[anzahl_profile].RegularExclusions[5,1] = GetValue (buf,"sat1",Profile[anzahl_profile].RegularExclusions[5,1]);
                                    Profile[anzahl_profile].RegularExclusions[5,2] = GetValue (buf,"sat2",Profile[anzahl_profile].RegularExclusions[5,2]);

                                    Profile[anzahl_profile].RegularExclusions[6,0] = GetValue (buf,"sun0",Profile[anzahl_profile].RegularExclusions[6,0]);
                                    Profile[anzahl_profile].RegularExclusions[6,1] = GetValue (buf,"sun1",Profile[anzahl_profile].RegularExclusions[6,1]);
                                    Profile[anzahl_profile].RegularExclusions[6,2] = GetValue (buf,"sun2",Profile[anzahl_profile].RegularExclusions[6,2]);

                                    checksum1 = GetValue(buf,"checksum",checksum1);

                                }
                                reader.Close();
                            }
                            catch(Exception) {}

                            // The hashed input is the lower-cased profile name followed by the
                            // content, the same order used when saving.
                            CalculateChecksum ((profile.ToLower() + crc));

                            // Files without an action line are left out of the list, which hides
                            // the "<deleted>" files written by the delete button. The continue
                            // also skips anzahl_profile++, so the next file reuses this array
                            // slot.
                            if (action == "") continue;

                            // Only files with an action reach this point. The list entry and the
                            // table slot share the same index.
                            ListBoxProfiles.Items.Add(profile);

                            checkpos = get_position_nooverride (idletime);
                            if (checkpos > -1) {                
                                // The tag is stored as "<NoOverride>" straight after the value.
                                // The keyword index minus one also cuts off the "<". Example:
                                // "60<NoOverride>" has the keyword at index 3, so the value
                                // becomes "60".
                                idletime = idletime.Substring (0, checkpos - 1); 
                                Profile [anzahl_profile].IdleTimeScope = "<NoOverride>"; 
                            }
                            checkpos = get_position_nooverride (delay);
                            if (checkpos > -1) {
                                delay = delay.Substring (0, checkpos - 1);
                                Profile [anzahl_profile].DelayScope = "<NoOverride>"; 
                            }
                            checkpos = get_position_nooverride (action);
                            if (checkpos > -1) {
                                action = action.Substring (0, checkpos - 1);
                                Profile [anzahl_profile].ActionScope = "<NoOverride>";
                            }
                            checkpos = get_position_nooverride (directhibernation);
                            if (checkpos > -1) {
                                directhibernation = directhibernation.Substring (0, checkpos - 1);
                                Profile [anzahl_profile].DirectHibernationScope = "<NoOverride>";
                            }

                            // intParseSecure turns empty or non-numeric text into 0, so a profile
                            // without an idletime line shows 0.
                            Profile[anzahl_profile].IdleTime   = intParseSecure (idletime);
                            Profile[anzahl_profile].Delay      = intParseSecure (delay);
                            Profile[anzahl_profile].Action     = action;
                            // Direct hibernation is set only when a value was read. Otherwise the
                            // field keeps its value from the new object.
                            if(directhibernation != "") Profile[anzahl_profile].DirectHibernation = intParseSecure(directhibernation);

                            // Rows 0 to 6 are Monday to Sunday, in the order the files list mon to
                            // sun. Columns 0 to 2 are the three exclusion slots per day.
                            for (p=0;p<7;p++){
                                for (q=0;q<3;q++){                           

                                    checkpos = get_position_nooverride (Profile [anzahl_profile].RegularExclusions [p,q]);
                                    if (checkpos > -1) {                    
                                        Profile [anzahl_profile].RegularExclusions [p,q] = Profile [anzahl_profile].RegularExclusions [p,q].Substring (0, checkpos - 1); 
                                        Profile [anzahl_profile].RegularExclusionsScope [p,q] = "<NoOverride>"; 
                                    }
                                    // This runs on the value already stripped of any NoOverride
                                    // tag. A Maintenance tag replaces the scope set just above.
                                    pp = get_position_maintenance (Profile [anzahl_profile].RegularExclusions [p,q]);
                                    if (pp > -1) {
                                        Profile [anzahl_profile].RegularExclusions [p,q] = Profile [anzahl_profile].RegularExclusions [p,q].Substring (0, pp - 1); 
                                        Profile [anzahl_profile].RegularExclusionsScope [p,q] = "<Maintenance>"; 
                                    }
                                }
                            }

                        }
                    }
                    // The counter rises only for files that reach the end of the loop body. The
                    // Profile array holds 1000 entries.
                    anzahl_profile++;
                }
            } 
            catch(Exception ex) {
                // Any error while listing or parsing shows the folder and the message, and the
                // read ends with the profiles found so far.
                msg(profiledir + " - " + ex.Message);
            }

            // The count label shows the number of list entries, so files without an action are not
            // counted.
            LabelAnzahlHibernateAktualisieren();
        }

        /// <summary>
        /// Lists the *.cfg names in the Wakeup folder of the share. It also sets NoServerFound from
        /// that folder's existence, which overwrites the hibernate result when both run.
        /// </summary>
        private void AlleWakeupProfileAuflisten(){

            string profile = "";
            string profiledir = "";

            profiledir = MaschinenStoppShare + "\\Wakeup";

            ListBoxWakeupProfiles.Items.Clear();

            if (!Directory.Exists(profiledir)) {
                NoServerFound = true;
                return;
            }

            NoServerFound = false;
            // Only the wakeup save button is enabled here. The other edit controls are left to
            // AlleProfileEinlesen and the share probe.
            ButtonWakeupSpeichern.IsEnabled = true;

            int handle, pos;
            foreach (string file in Directory.GetFiles (profiledir, "*.cfg")) {

                if (file.Contains ("\\")) {
                    handle = file.LastIndexOf ("\\");
                    pos = file.LastIndexOf (".");
                    if (pos > -1) {
                        profile = file.Substring (handle + 1);
                        pos = profile.LastIndexOf (".");
                        profile = profile.Substring (0, pos);
                        ListBoxWakeupProfiles.Items.Add (profile);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the index of the tag word, ignoring case, or -1 if it is absent. Callers cut at
        /// index minus one to drop the "&lt;" before it.
        /// </summary>
        private static int get_position_maintenance (string zeile){
            int pos = zeile.ToLower().IndexOf("maintenance");
            return pos;                 
        }
        private static int get_position_nooverride (string zeile){
            int pos = zeile.ToLower().IndexOf("nooverride");
            return pos;                 
        }

        /// <summary>
        /// Returns the value of the first line whose start matches the attribute, ignoring case.
        /// Once oldvalue is non-empty it is kept, so the first occurrence in a file wins. Blank
        /// lines keep the old value. Matching is by prefix, so an attribute that is the start of
        /// another key also matches that key's line.
        /// </summary>
        private static string GetValue(string zeile,string attribute,string oldvalue){

            if (zeile.Trim ().Length == 0) return oldvalue;
            if (oldvalue != "") return oldvalue;
            
            string buf = "";
            int attribute_len = attribute.Length;

            if(attribute_len <= zeile.Length && zeile.TrimStart(new Char[0]).ToLower().Substring(0,attribute_len) == attribute.ToLower()){

                // Example: the line "delay=30<NoOverride>" with attribute "delay" has its '=' at
                // index 5, so buf becomes "30<NoOverride>".
                int poz = zeile.IndexOf ("=");
                // The '=' index comes from the untrimmed line but is applied to the trimmed line.
                // The two agree only while the line has no leading whitespace.
                if(poz > -1 ) buf = zeile.Trim().Substring (poz+1);
            }
            return buf;
        }

        /// <summary>
        /// Copies the named entry of the Profile table into the hibernate controls, including the
        /// scope ticks, and takes the change snapshot at the end. It returns early when there is no
        /// server, no profile, or no entry with that name.
        /// </summary>
        private void ProfilAnzeigen (string profilname) {

            string[,] exclusions = new string[7,3];

            exclusions[0,0] = "";
            exclusions[0,1] = "";
            exclusions[0,2] = "";

            exclusions[1,0] = "";
            exclusions[1,1] = "";
            exclusions[1,2] = "";

            exclusions[2,0] = "";
            exclusions[2,1] = "";
            exclusions[2,2] = "";

            exclusions[3,0] = "";
            exclusions[3,1] = "";
            exclusions[3,2] = "";

            exclusions[4,0] = "";
            exclusions[4,1] = "";
            exclusions[4,2] = "";

            exclusions[5,0] = "";
            exclusions[5,1] = "";
            exclusions[5,2] = "";

            exclusions[6,0] = "";
            exclusions[6,1] = "";
            exclusions[6,2] = "";

            int pos = 0;
            bool found = false;

            // Without a server, the controls are left exactly as they are, ticks included.
            if (NoServerFound) return;

            // Every scope box is cleared first, because the steps below only ever tick boxes and
            // never clear them.
            AlleHaekchenLoeschen();

            // With no profiles loaded, the message asks the user to create AllComputers through
            // the new button.
            if (anzahl_profile == 0) {
                LabelProfile.Visibility = Visibility.Hidden;
                msg("Bitte legen Sie zunächst über die Schaltfläche 'Neu...' das Profil 'AllComputers' an.");
                return;
            }

            LabelProfile.Visibility = Visibility.Visible;
            
            int p;

            // The loop does not stop at the first match. If two entries have the same name, the
            // last one is shown.
            for(p=0;p<anzahl_profile;p++) {
                if(Profile[p].Name == profilname) {
                    pos   = p;
                    found = true;
                }
            }
            // An unknown name returns after the boxes were cleared, so the text fields still show
            // the previous profile.
            if (!found) return;

            int q;
            for (p=0;p<7;p++){
                for (q=0;q<3;q++){
                    // The "<undefined>" placeholder is shown as an empty field. Any other stored
                    // text is shown as it is.
                    if (Profile[pos].RegularExclusions [p,q]=="<undefined>") 
                        exclusions [p,q] = "";
                    else 
                        exclusions [p,q] = Profile[pos].RegularExclusions [p,q];
                }
            }

            // If this changes the selection, SelectionChanged runs and shows the same profile
            // again in a nested call. Assigning the same index again raises no further event.
            for (p=0;p < ListBoxProfiles.Items.Count;p++) {
                if ((string)ListBoxProfiles.Items[p] == profilname) ListBoxProfiles.SelectedIndex = p;
            }

            // The numbers are shown as whole numbers, so text that failed to parse appears as 0.
            TextBoxHibernateIdle.Text           = Profile[pos].IdleTime.ToString();
            TextBoxHibernateDelay.Text          = Profile[pos].Delay.ToString();

            string actionbuf                    = "in den Ruhezustand fahren";
            // The action defaults to hibernate. A stored text containing "standby" or "shutdown"
            // picks the other entries.
            if (Profile[pos].Action.ToLower().Contains("standby")) actionbuf = "in den Standby-Modus versetzen";
            if (Profile[pos].Action.ToLower().Contains("shutdown")) actionbuf = "herunterfahren";
            ComboBoxHibernate.Text              = actionbuf;

            // A stored 0 is treated like -1, meaning direct hibernation is off. The box is then
            // left empty and unticked.
            if (Profile[pos].DirectHibernation == 0) Profile[pos].DirectHibernation = -1;
            if (Profile[pos].DirectHibernation == -1) {
                TextBoxDirectHibernation.Text = "";
                CheckBoxDirectHibernation.IsChecked = false;
            }
            else {
                TextBoxDirectHibernation.Text = Profile[pos].DirectHibernation.ToString ();
                CheckBoxDirectHibernation.IsChecked = true;
            }
            if (Profile[pos].IdleTimeScope == "<NoOverride>") CheckBoxNoOverrideIdle.IsChecked = true;
            if (Profile[pos].DelayScope == "<NoOverride>") CheckBoxNoOverrideDelay.IsChecked = true;
            if (Profile[pos].ActionScope == "<NoOverride>") CheckBoxNoOverrideAction.IsChecked = true;
            if (Profile[pos].DirectHibernationScope == "<NoOverride>") CheckBoxNoOverrideDirectHibernation.IsChecked = true;

            // The day letters follow the German day names: Mo, Di, Mi, Do, Fr, Sa and So are rows
            // 0 to 6.
            TextBoxShutdownMo0.Text = exclusions [0, 0];
            TextBoxShutdownMo1.Text = exclusions [0, 1];
            TextBoxShutdownMo2.Text = exclusions [0, 2];
            TextBoxShutdownDi0.Text = exclusions [1, 0];
            TextBoxShutdownDi1.Text = exclusions [1, 1];
            TextBoxShutdownDi2.Text = exclusions [1, 2];
            TextBoxShutdownMi0.Text = exclusions [2, 0];
            TextBoxShutdownMi1.Text = exclusions [2, 1];
            TextBoxShutdownMi2.Text = exclusions [2, 2];
            TextBoxShutdownDo0.Text = exclusions [3, 0];
            TextBoxShutdownDo1.Text = exclusions [3, 1];
            TextBoxShutdownDo2.Text = exclusions [3, 2];
            TextBoxShutdownFr0.Text = exclusions [4, 0];
            TextBoxShutdownFr1.Text = exclusions [4, 1];
            TextBoxShutdownFr2.Text = exclusions [4, 2];
            TextBoxShutdownSa0.Text = exclusions [5, 0];
            TextBoxShutdownSa1.Text = exclusions [5, 1];
            TextBoxShutdownSa2.Text = exclusions [5, 2];
            TextBoxShutdownSo0.Text = exclusions [6, 0];
            TextBoxShutdownSo1.Text = exclusions [6, 1];
            TextBoxShutdownSo2.Text = exclusions [6, 2];

            // A Maintenance scope also ticks NoOverride, matching the save rule where Maintenance
            // replaces NoOverride.
            if (Profile[pos].RegularExclusionsScope[0,0] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[0,0] == "<Maintenance>") {
                CheckBoxNoOverrideMo0.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[0,0] == "<Maintenance>") CheckBoxMaintenanceMo0.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[0,1] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[0,1] == "<Maintenance>") {
                CheckBoxNoOverrideMo1.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[0,1] == "<Maintenance>") CheckBoxMaintenanceMo1.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[0,2] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[0,2] == "<Maintenance>") {
                CheckBoxNoOverrideMo2.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[0,2] == "<Maintenance>") CheckBoxMaintenanceMo2.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[1,0] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[1,0] == "<Maintenance>") {
                CheckBoxNoOverrideDi0.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[1,0] == "<Maintenance>") CheckBoxMaintenanceDi0.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[1,1] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[1,1] == "<Maintenance>") {
                CheckBoxNoOverrideDi1.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[1,1] == "<Maintenance>") CheckBoxMaintenanceDi1.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[1,2] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[1,2] == "<Maintenance>") {
                CheckBoxNoOverrideDi2.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[1,2] == "<Maintenance>") CheckBoxMaintenanceDi2.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[2,0] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[2,0] == "<Maintenance>") {
                CheckBoxNoOverrideMi0.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[2,0] == "<Maintenance>") CheckBoxMaintenanceMi0.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[2,1] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[2,1] == "<Maintenance>") {
                CheckBoxNoOverrideMi1.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[2,1] == "<Maintenance>") CheckBoxMaintenanceMi1.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[2,2] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[2,2] == "<Maintenance>") {
                CheckBoxNoOverrideMi2.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[2,2] == "<Maintenance>") CheckBoxMaintenanceMi2.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[3,0] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[3,0] == "<Maintenance>") {
                CheckBoxNoOverrideDo0.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[3,0] == "<Maintenance>") CheckBoxMaintenanceDo0.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[3,1] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[3,1] == "<Maintenance>") {
                CheckBoxNoOverrideDo1.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[3,1] == "<Maintenance>") CheckBoxMaintenanceDo1.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[3,2] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[3,2] == "<Maintenance>") {
                CheckBoxNoOverrideDo2.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[3,2] == "<Maintenance>") CheckBoxMaintenanceDo2.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[4,0] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[4,0] == "<Maintenance>") {
                CheckBoxNoOverrideFr0.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[4,0] == "<Maintenance>") CheckBoxMaintenanceFr0.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[4,1] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[4,1] == "<Maintenance>") {
                CheckBoxNoOverrideFr1.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[4,1] == "<Maintenance>") CheckBoxMaintenanceFr1.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[4,2] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[4,2] == "<Maintenance>") {
                CheckBoxNoOverrideFr2.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[4,2] == "<Maintenance>") CheckBoxMaintenanceFr2.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[5,0] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[5,0] == "<Maintenance>") {
                CheckBoxNoOverrideSa0.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[5,0] == "<Maintenance>") CheckBoxMaintenanceSa0.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[5,1] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[5,1] == "<Maintenance>") {
                CheckBoxNoOverrideSa1.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[5,1] == "<Maintenance>") CheckBoxMaintenanceSa1.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[5,2] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[5,2] == "<Maintenance>") {
                CheckBoxNoOverrideSa2.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[5,2] == "<Maintenance>") CheckBoxMaintenanceSa2.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[6,0] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[6,0] == "<Maintenance>") {
                CheckBoxNoOverrideSo0.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[6,0] == "<Maintenance>") CheckBoxMaintenanceSo0.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[6,1] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[6,1] == "<Maintenance>") {
                CheckBoxNoOverrideSo1.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[6,1] == "<Maintenance>") CheckBoxMaintenanceSo1.IsChecked = true;
            }
            if (Profile[pos].RegularExclusionsScope[6,2] == "<NoOverride>" || Profile[pos].RegularExclusionsScope[6,2] == "<Maintenance>") {
                CheckBoxNoOverrideSo2.IsChecked = true;
                if (Profile[pos].RegularExclusionsScope[6,2] == "<Maintenance>") CheckBoxMaintenanceSo2.IsChecked = true;
            }

            // User profiles carry no NoOverride or Maintenance flags. Their boxes are cleared and,
            // through AlleHaekchenLoeschen, disabled.
            if (gl_profiltyp == "User") AlleHaekchenLoeschen();

            // The snapshot is taken after every field has been filled. An edit made after this
            // point counts as unsaved.
            HibernateHashErmitteln();
        }

        /// <summary>
        /// Reads one wakeup cfg from the share and fills the wakeup controls: the time and tick for
        /// each weekday, the holiday tick, the MAC address and the no-wakeup exception. It also
        /// selects the list entry and takes the wakeup snapshot.
        /// </summary>
        private void WakeupProfilEinlesenUndAnzeigen(string cfgname) {

            string buf = "";
            string profiledir = "";

            // Reset so that GetValue, which keeps the first non-empty value, takes this file's
            // values and not those of the previously shown profile.
            WakeupMacAddress = "";
            WakeupUsername   = "";

            string	uhrzeitmo                           = "";
            string	uhrzeitdi                           = "";
            string	uhrzeitmi                           = "";
            string	uhrzeitdo                           = "";
            string	uhrzeitfr                           = "";
            string	uhrzeitsa                           = "";
            string	uhrzeitso                           = "";
            bool	WakeOnPublicHoliday                 = false;
            string	feiertage                           = "";
            string  WakeupException                     = "";

            profiledir = MaschinenStoppShare + "\\Wakeup";

            if (!Directory.Exists(profiledir)) {
                NoServerFound = true;
                return;
            }

            NoServerFound = false;
            ButtonWakeupSpeichern.IsEnabled = true;


            try {
                // A missing or unreadable file is swallowed, and the fields are then filled with
                // empty values.
                StreamReader reader = new StreamReader (profiledir + "\\" + cfgname + ".cfg",Encoding.Default);
                while (reader.Peek()!=-1){
                    buf = reader.ReadLine ();
                    WakeupMacAddress                    = GetValue(buf,"macaddress",WakeupMacAddress);
                    WakeupUsername                      = GetValue(buf,"user",WakeupUsername);
                    uhrzeitmo                 = GetValue(buf, "mon", uhrzeitmo);
                    uhrzeitdi                 = GetValue(buf, "tue", uhrzeitdi);
                    uhrzeitmi                 = GetValue(buf, "wed", uhrzeitmi);
                    uhrzeitdo                 = GetValue(buf, "thu", uhrzeitdo);
                    uhrzeitfr                 = GetValue(buf, "fri", uhrzeitfr);
                    uhrzeitsa                 = GetValue(buf, "sat", uhrzeitsa);
                    uhrzeitso                 = GetValue(buf, "sun", uhrzeitso);
                    feiertage                 = GetValue(buf, "WakeOnPublicHoliday", feiertage);
                    // The holiday box is only ever ticked here, never cleared. The caller clears
                    // the wakeup fields beforehand.
                    if (feiertage == "1") WakeOnPublicHoliday = true;
                    if (WakeOnPublicHoliday) CheckBoxAufweckenFeiertage.IsChecked = true;
                    WakeupException           = GetValue(buf, "WakeupException", WakeupException);
                }
                reader.Close();
            }
            catch(Exception) {}

            // Each stored value has the form "time/flag". ExtractTime returns the time and ticks
            // the day's box when the flag is 1.
            uhrzeitmo = ExtractTime(uhrzeitmo,"mon");
            uhrzeitdi = ExtractTime(uhrzeitdi,"tue");
            uhrzeitmi = ExtractTime(uhrzeitmi,"wed");
            uhrzeitdo = ExtractTime(uhrzeitdo,"thu");
            uhrzeitfr = ExtractTime(uhrzeitfr,"fri");
            uhrzeitsa = ExtractTime(uhrzeitsa,"sat");
            uhrzeitso = ExtractTime(uhrzeitso,"sun");

            // Felder Am, Ab und Anzahl in der Maske belegen
            // ---------------------------------------------
            TextBoxAufweckenMo.Text = uhrzeitmo;
            TextBoxAufweckenDi.Text = uhrzeitdi;
            TextBoxAufweckenMi.Text = uhrzeitmi;
            TextBoxAufweckenDo.Text = uhrzeitdo;
            TextBoxAufweckenFr.Text = uhrzeitfr;
            TextBoxAufweckenSa.Text = uhrzeitsa;
            TextBoxAufweckenSo.Text = uhrzeitso;
            TextBoxMacaddress.Text  = WakeupMacAddress;
            
            ShowWakeupException (WakeupException);

            // Selecting the entry raises SelectionChanged when the index changes. That handler
            // reads this profile again, after clearing the fields.
            for (int i = 0; i < ListBoxWakeupProfiles.Items.Count; i++) {
                if (cfgname == (string)ListBoxWakeupProfiles.Items[i]) ListBoxWakeupProfiles.SelectedIndex = i;
            }

            // The snapshot and the count label are refreshed once all the fields hold this
            // profile's values.
            WakeupHashErmitteln ();
            LabelAnzahlWakeupAktualisieren();
        }

        /// <summary>
        /// Returns the text before the first '/', or "" if there is none. The tick test looks at
        /// the last character of the whole value, apart from the '/'. Example: "07:30/1" returns
        /// "07:30" and ticks the day, while "07:30/0" returns "07:30" and leaves the box as it is.
        /// </summary>
        private string ExtractTime (string uhrzeit, string tag) {

            string rc = "";
            int handle = 0;

            // Tage-Flag extrahieren
            // ---------------------
            if (uhrzeit.Trim ().Contains ("/")) {
                // Without a '/' the time text stays empty.
                handle = uhrzeit.IndexOf("/");
                rc = uhrzeit.Substring (0, handle);
            }
            
            // Checkboxen "Aufwecken am Montag" etc. prüfen
            // --------------------------------------------
            if(uhrzeit.EndsWith("1")) {
                if(tag == "mon") CheckBoxAufweckenMo.IsChecked = true;
                if(tag == "tue") CheckBoxAufweckenDi.IsChecked = true;
                if(tag == "wed") CheckBoxAufweckenMi.IsChecked = true;
                if(tag == "thu") CheckBoxAufweckenDo.IsChecked = true;
                if(tag == "fri") CheckBoxAufweckenFr.IsChecked = true;
                if(tag == "sat") CheckBoxAufweckenSa.IsChecked = true;
                if(tag == "sun") CheckBoxAufweckenSo.IsChecked = true;
            }

             return rc;
        }

        /// <summary>
        /// Splits a stored exception of the form "d.m.y/n" into its parts. For "d.m.y/3", the three
        /// date parts go to the Ab fields and 3 goes to the day count. With n equal to 1 they go to
        /// the Am fields instead.
        /// </summary>
        private void ShowWakeupException (string WakeupException) {

            string datum="", anzahl="", tag="", monat="", jahr="";
            int handle = 0, handle3 = 0, handle4 = 0;

            // Format "dd.mm.yyyy/n": n = 1 means that day only, any other n means n days from that
            // date.
            if (WakeupException != "<undefined>") {
                handle = 0;
                handle3 = 0;
                if (WakeupException.Trim ().Contains ("/")) {
                    handle = WakeupException.IndexOf ("/");
                    datum = WakeupException.Substring (0, handle);
                    anzahl = WakeupException.Substring (handle + 1);
                    handle3 = datum.IndexOf (".");
                    handle4 = datum.LastIndexOf (".");
                    if (handle3 > -1) {
                        tag = datum.Substring (0, handle3);
                        monat = datum.Substring (handle3 + 1, handle4 - handle3 - 1);
                        jahr = datum.Substring (handle4 + 1);
                    }
                }
                // The box is ticked even when no '/' was found, with all date parts left empty.
                CheckBoxWakeupException.IsChecked = true;
                if (anzahl == "1") {
                    TextBoxNoWakeupTagAm.Text = tag;
                    TextBoxNoWakeupMonatAm.Text = monat;
                    TextBoxNoWakeupJahrAm.Text = jahr;
                    RadioButtonAufweckenAm.IsChecked = true;
                }
                else {
                    TextBoxNoWakeupTagAb.Text = tag;
                    TextBoxNoWakeupMonatAb.Text = monat;
                    TextBoxNoWakeupJahrAb.Text = jahr;
                    TextBoxNoWakeupTagAbAnzahl.Text = anzahl;
                    RadioButtonAufweckenAb.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Picks the interface with the highest reported speed whose physical address has at least
        /// 12 hex characters, which skips interfaces without a MAC. Returns an empty string if none
        /// qualifies.
        /// </summary>
        private string GetMacAddress(){
            string rc = string.Empty;
            long speed = -1;
            string buf;

            // A later interface replaces the current choice only when it is strictly faster, so
            // with equal speeds the first one found is kept.
            foreach(NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces()) {
                buf = network.GetPhysicalAddress().ToString();
                // The length check skips empty and short physical addresses.
                if(network.Speed > speed && !string.IsNullOrEmpty(buf) && buf.Length >= 12){
                    speed = network.Speed;
                    rc = buf;
                }
            }
            return rc;
        }

        /// <summary>
        /// Clears every NoOverride and Maintenance box, including the four for the single values,
        /// and then enables them for computer profiles or disables them for user profiles.
        /// </summary>
        private void AlleHaekchenLoeschen(){

            CheckBoxNoOverrideMo0.IsChecked  = false; 
            CheckBoxNoOverrideMo1.IsChecked  = false; 
            CheckBoxNoOverrideMo2.IsChecked  = false; 
            CheckBoxNoOverrideDi0.IsChecked  = false; 
            CheckBoxNoOverrideDi1.IsChecked  = false; 
            CheckBoxNoOverrideDi2.IsChecked  = false; 
            CheckBoxNoOverrideMi0.IsChecked  = false; 
            CheckBoxNoOverrideMi1.IsChecked  = false; 
            CheckBoxNoOverrideMi2.IsChecked  = false; 
            CheckBoxNoOverrideDo0.IsChecked  = false; 
            CheckBoxNoOverrideDo1.IsChecked  = false; 
            CheckBoxNoOverrideDo2.IsChecked  = false; 
            CheckBoxNoOverrideFr0.IsChecked  = false; 
            CheckBoxNoOverrideFr1.IsChecked  = false; 
            CheckBoxNoOverrideFr2.IsChecked  = false; 
            CheckBoxNoOverrideSa0.IsChecked  = false; 
            CheckBoxNoOverrideSa1.IsChecked  = false; 
            CheckBoxNoOverrideSa2.IsChecked  = false; 
            CheckBoxNoOverrideSo0.IsChecked  = false; 
            CheckBoxNoOverrideSo1.IsChecked  = false; 
            CheckBoxNoOverrideSo2.IsChecked  = false; 
            CheckBoxMaintenanceMo0.IsChecked = false; 
            CheckBoxMaintenanceMo1.IsChecked = false; 
            CheckBoxMaintenanceMo2.IsChecked = false;             
            CheckBoxMaintenanceDi0.IsChecked = false; 
            CheckBoxMaintenanceDi1.IsChecked = false; 
            CheckBoxMaintenanceDi2.IsChecked = false;             
            CheckBoxMaintenanceMi0.IsChecked = false; 
            CheckBoxMaintenanceMi1.IsChecked = false; 
            CheckBoxMaintenanceMi2.IsChecked = false;             
            CheckBoxMaintenanceDo0.IsChecked = false; 
            CheckBoxMaintenanceDo1.IsChecked = false; 
            CheckBoxMaintenanceDo2.IsChecked = false;             
            CheckBoxMaintenanceFr0.IsChecked = false; 
            CheckBoxMaintenanceFr1.IsChecked = false; 
            CheckBoxMaintenanceFr2.IsChecked = false;             
            CheckBoxMaintenanceSa0.IsChecked = false; 
            CheckBoxMaintenanceSa1.IsChecked = false; 
            CheckBoxMaintenanceSa2.IsChecked = false;             
            CheckBoxMaintenanceSo0.IsChecked = false; 
            CheckBoxMaintenanceSo1.IsChecked = false; 
            CheckBoxMaintenanceSo2.IsChecked = false;
            CheckBoxNoOverrideIdle.IsChecked = false;
            CheckBoxNoOverrideDelay.IsChecked = false;
            CheckBoxNoOverrideAction.IsChecked = false;
            CheckBoxNoOverrideDirectHibernation.IsChecked = false;

            // Only computer profiles can set NoOverride and Maintenance. For user profiles the
            // boxes are disabled.
            if (gl_profiltyp == "Computer") {

                CheckBoxNoOverrideMo0.IsEnabled  = true;
                CheckBoxNoOverrideMo1.IsEnabled  = true;
                CheckBoxNoOverrideMo2.IsEnabled  = true;
                CheckBoxNoOverrideDi0.IsEnabled  = true;
                CheckBoxNoOverrideDi1.IsEnabled  = true;
                CheckBoxNoOverrideDi2.IsEnabled  = true;
                CheckBoxNoOverrideMi0.IsEnabled  = true;
                CheckBoxNoOverrideMi1.IsEnabled  = true;
                CheckBoxNoOverrideMi2.IsEnabled  = true;
                CheckBoxNoOverrideDo0.IsEnabled  = true;
                CheckBoxNoOverrideDo1.IsEnabled  = true;
                CheckBoxNoOverrideDo2.IsEnabled  = true;
                CheckBoxNoOverrideFr0.IsEnabled  = true;
                CheckBoxNoOverrideFr1.IsEnabled  = true;
                CheckBoxNoOverrideFr2.IsEnabled  = true;
                CheckBoxNoOverrideSa0.IsEnabled  = true;
                CheckBoxNoOverrideSa1.IsEnabled  = true;
                CheckBoxNoOverrideSa2.IsEnabled  = true;
                CheckBoxNoOverrideSo0.IsEnabled  = true;
                CheckBoxNoOverrideSo1.IsEnabled  = true;
                CheckBoxNoOverrideSo2.IsEnabled  = true;
                CheckBoxMaintenanceMo0.IsEnabled = true;
                CheckBoxMaintenanceMo1.IsEnabled = true;
                CheckBoxMaintenanceMo2.IsEnabled = true;
                CheckBoxMaintenanceDi0.IsEnabled = true;
                CheckBoxMaintenanceDi1.IsEnabled = true;
                CheckBoxMaintenanceDi2.IsEnabled = true;
                CheckBoxMaintenanceMi0.IsEnabled = true;
                CheckBoxMaintenanceMi1.IsEnabled = true;
                CheckBoxMaintenanceMi2.IsEnabled = true;
                CheckBoxMaintenanceDo0.IsEnabled = true;
                CheckBoxMaintenanceDo1.IsEnabled = true;
                CheckBoxMaintenanceDo2.IsEnabled = true;
                CheckBoxMaintenanceFr0.IsEnabled = true;
                CheckBoxMaintenanceFr1.IsEnabled = true;
                CheckBoxMaintenanceFr2.IsEnabled = true;
                CheckBoxMaintenanceSa0.IsEnabled = true;
                CheckBoxMaintenanceSa1.IsEnabled = true;
                CheckBoxMaintenanceSa2.IsEnabled = true;
                CheckBoxMaintenanceSo0.IsEnabled = true;
                CheckBoxMaintenanceSo1.IsEnabled = true;
                CheckBoxMaintenanceSo2.IsEnabled = true;
                CheckBoxNoOverrideIdle.IsEnabled = true;
                CheckBoxNoOverrideDelay.IsEnabled = true;
                CheckBoxNoOverrideAction.IsEnabled = true;
                CheckBoxNoOverrideDirectHibernation.IsEnabled=true;
            }
            else {

                CheckBoxNoOverrideMo0.IsEnabled  = false;
                CheckBoxNoOverrideMo1.IsEnabled  = false;
                CheckBoxNoOverrideMo2.IsEnabled  = false;
                CheckBoxNoOverrideDi0.IsEnabled  = false;
                CheckBoxNoOverrideDi1.IsEnabled  = false;
                CheckBoxNoOverrideDi2.IsEnabled  = false;
                CheckBoxNoOverrideMi0.IsEnabled  = false;
                CheckBoxNoOverrideMi1.IsEnabled  = false;
                CheckBoxNoOverrideMi2.IsEnabled  = false;
                CheckBoxNoOverrideDo0.IsEnabled  = false;
                CheckBoxNoOverrideDo1.IsEnabled  = false;
                CheckBoxNoOverrideDo2.IsEnabled  = false;
                CheckBoxNoOverrideFr0.IsEnabled  = false;
                CheckBoxNoOverrideFr1.IsEnabled  = false;
                CheckBoxNoOverrideFr2.IsEnabled  = false;
                CheckBoxNoOverrideSa0.IsEnabled  = false;
                CheckBoxNoOverrideSa1.IsEnabled  = false;
                CheckBoxNoOverrideSa2.IsEnabled  = false;
                CheckBoxNoOverrideSo0.IsEnabled  = false;
                CheckBoxNoOverrideSo1.IsEnabled  = false;
                CheckBoxNoOverrideSo2.IsEnabled  = false;
                CheckBoxMaintenanceMo0.IsEnabled = false;
                CheckBoxMaintenanceMo1.IsEnabled = false;
                CheckBoxMaintenanceMo2.IsEnabled = false;
                CheckBoxMaintenanceDi0.IsEnabled = false;
                CheckBoxMaintenanceDi1.IsEnabled = false;
                CheckBoxMaintenanceDi2.IsEnabled = false;
                CheckBoxMaintenanceMi0.IsEnabled = false;
                CheckBoxMaintenanceMi1.IsEnabled = false;
                CheckBoxMaintenanceMi2.IsEnabled = false;
                CheckBoxMaintenanceDo0.IsEnabled = false;
                CheckBoxMaintenanceDo1.IsEnabled = false;
                CheckBoxMaintenanceDo2.IsEnabled = false;
                CheckBoxMaintenanceFr0.IsEnabled = false;
                CheckBoxMaintenanceFr1.IsEnabled = false;
                CheckBoxMaintenanceFr2.IsEnabled = false;
                CheckBoxMaintenanceSa0.IsEnabled = false;
                CheckBoxMaintenanceSa1.IsEnabled = false;
                CheckBoxMaintenanceSa2.IsEnabled = false;
                CheckBoxMaintenanceSo0.IsEnabled = false;
                CheckBoxMaintenanceSo1.IsEnabled = false;
                CheckBoxMaintenanceSo2.IsEnabled = false;
                CheckBoxNoOverrideIdle.IsEnabled = false;
                CheckBoxNoOverrideDelay.IsEnabled = false;
                CheckBoxNoOverrideAction.IsEnabled = false;
                CheckBoxNoOverrideDirectHibernation.IsEnabled=false;
            }
        }

        private void ButtonWakeupSpeichern_Click(object sender, RoutedEventArgs e) {
            // The cfg file name comes from the selected entry, so nothing is saved without a
            // selection.
            if (ListBoxWakeupProfiles.SelectedIndex == -1) {
                msg ("Bitte Profil markieren.");
                return;
            }
            // Suppresses the "save changes?" prompt while this save itself is running.
            gl_no_hashcheck_wakeup = true; 
            WakeupSpeichern(ListBoxWakeupProfiles.SelectedItem.ToString(),"ProgressBar");
            gl_no_hashcheck_wakeup = false;
        }

        /// <summary>
        /// Builds the wakeup cfg text from the controls and writes it with its checksum line to the
        /// Wakeup folder. Validation runs first, and show set to "ProgressBar" displays the modal
        /// save dialog before writing.
        /// </summary>
        private void WakeupSpeichern(string profilname, string show) {

            string aktiv    = "0";
            string cfgfile  = MaschinenStoppShare + "\\Wakeup\\" + profilname + ".cfg";

            // A failed check has already shown its message, and nothing is written.
            if (!PlausibilityCheck_Wakeup()) return;

            if(show == "ProgressBar"){
                SaveDlgBox saveDlgBox = new SaveDlgBox("fast");
                saveDlgBox.ShowDialog ();
            }

            string mystring = "";
            // The MAC address comes from the text box. The user value is the one read when the
            // profile was loaded.
            mystring        = "MacAddress="+TextBoxMacaddress.Text + '\r' + '\n' + "User="+WakeupUsername;
            // Each day is stored as "time/1" when ticked and "time/0" when not. ExtractTime reads
            // it back in that form.
            if ((bool)CheckBoxAufweckenMo.IsChecked) aktiv="1";
            else aktiv="0";
            mystring = mystring + '\r' + '\n' + "mon=" + TextBoxAufweckenMo.Text + "/"+aktiv;
            if ((bool)CheckBoxAufweckenDi.IsChecked) aktiv="1";
            else aktiv="0";
            mystring = mystring + '\r' + '\n' + "tue=" + TextBoxAufweckenDi.Text + "/"+aktiv ;
            if ((bool)CheckBoxAufweckenMi.IsChecked) aktiv="1";
            else aktiv="0";
            mystring = mystring + '\r' + '\n' + "wed=" + TextBoxAufweckenMi.Text + "/"+aktiv ;
            if ((bool)CheckBoxAufweckenDo.IsChecked) aktiv="1";
            else aktiv="0";
            mystring = mystring + '\r' + '\n' + "thu=" + TextBoxAufweckenDo.Text + "/"+aktiv ;
            if ((bool)CheckBoxAufweckenFr.IsChecked) aktiv="1";
            else aktiv="0";
            mystring = mystring + '\r' + '\n' + "fri=" + TextBoxAufweckenFr.Text + "/"+aktiv ;
            if ((bool)CheckBoxAufweckenSa.IsChecked) aktiv="1";
            else aktiv="0";
            mystring = mystring + '\r' + '\n' + "sat=" + TextBoxAufweckenSa.Text + "/"+aktiv ;
            if ((bool)CheckBoxAufweckenSo.IsChecked) aktiv="1";
            else aktiv="0";
            mystring = mystring + '\r' + '\n' + "sun=" + TextBoxAufweckenSo.Text + "/"+aktiv ;
            if ((bool)CheckBoxAufweckenFeiertage.IsChecked) aktiv="1";
            else aktiv="0";
            mystring = mystring + '\r' + '\n' + "WakeOnPublicHoliday=" + aktiv;

            // If the exception box is ticked but neither radio button is, no WakeupException line
            // is written.
            if((bool)CheckBoxWakeupException.IsChecked) {
            
                // Wer in der oberen Datumszeile das Feld Am markiert hat.
                // -------------------------------------------------------
                if((bool)RadioButtonAufweckenAm.IsChecked) {
                    // "/1" marks a single day, which ShowWakeupException reads back as the "am"
                    // option.
                    mystring = (mystring + '\r' + '\n' + "WakeupException=" + TextBoxNoWakeupTagAm.Text + "." + TextBoxNoWakeupMonatAm.Text + "." + TextBoxNoWakeupJahrAm.Text + "/1");
                }

                // Wer in der unteren Datumszeile das Feld Ab markiert hat.
                // --------------------------------------------------------
                if ((bool)RadioButtonAufweckenAb.IsChecked) {
                    // The day count after '/' is checked to 1–365 by PlausibilityCheck_Wakeup.
                    mystring = (mystring + '\r' + '\n' + "WakeupException=" + TextBoxNoWakeupTagAb.Text + "." + TextBoxNoWakeupMonatAb.Text + "." + TextBoxNoWakeupJahrAb.Text + "/" + TextBoxNoWakeupTagAbAnzahl.Text.ToString());
                }
            }
            else mystring = mystring + '\r' + '\n' + "WakeupException=<undefined>";

            // Same scheme as the hibernate profiles: lower-cased name plus content, with the
            // checksum line written after it.
            string checksum = CalculateChecksum (profilname.ToLower() + mystring);
            // WriteLine adds a CRLF after the content, then the checksum line follows. This is the
            // same layout as the hibernate profiles.
            try {
                StreamWriter sw = new StreamWriter(cfgfile,false,Encoding.Default);
                sw.WriteLine(mystring);
                sw.WriteLine("checksum=" + checksum);
                sw.Close();
            }
            catch(Exception ex) {
                // A write error is only shown. The snapshot below still runs, so the fields then
                // count as saved.
                MessageBox.Show(ex.Message);
            }

            WakeupHashErmitteln ();
        }

        private void msg(string text)  {
            MessageBox.Show(text);
        }

        private void ButtonHibernateSpeichern_Click(object sender, RoutedEventArgs e) {

            // The flag must be cleared on every exit path, or the unsaved-changes prompt stays off
            // for good.
            gl_no_hashcheck_hibernate = true;

            if (ListBoxProfiles.SelectedIndex == -1) {
                msg ("Bitte Profil markieren.");
                gl_no_hashcheck_hibernate = false;
                return;
            }

            string profilname = ListBoxProfiles.SelectedItem.ToString();
            HibernateSpeichern(profilname);
            gl_no_hashcheck_hibernate = false;
        }

        /// <summary>
        /// Saves the named profile, and after a successful save reloads the list and restores the
        /// selection.
        /// </summary>
        private void HibernateSpeichern(string profilname) {
            // The index is taken before saving, because the reload clears the list.
            int itemindex = ListBoxProfiles.SelectedIndex;
            if (ProfilSpeichern(profilname,"ProgressBar")) {
                AlleProfileEinlesen(gl_profiltyp);
                // Setting the index after the reload raises SelectionChanged, which shows the
                // profile again from the file just written.
                ListBoxProfiles.SelectedIndex = itemindex;
                ListBoxProfiles.Focus ();
            }
            LabelAnzahlHibernateAktualisieren();
        }

        /// <summary>
        /// Writes the hibernate controls as a .profile file for the current profile type and
        /// returns true on success. It returns false when validation fails or the write throws.
        /// </summary>
        private bool ProfilSpeichern(string profilname,string show) {

            string action       = "";
            string mo0          = "";
            string mo1          = "";
            string mo2          = "";
            string di0          = "";
            string di1          = "";
            string di2          = "";
            string mi0          = "";
            string mi1          = "";
            string mi2          = "";
            string do0          = "";
            string do1          = "";
            string do2          = "";
            string fr0          = "";
            string fr1          = "";
            string fr2          = "";
            string sa0          = "";
            string sa1          = "";
            string sa2          = "";
            string so0          = "";
            string so1          = "";
            string so2          = "";
            string noidle       = "";
            string nodelay      = "";
            string noaction     = "";
            string profiledir   = "";
            string nohibernation = "";

            if (gl_profiltyp == "Computer") profiledir = MaschinenStoppShare + "\\Hibernate";
            if (gl_profiltyp == "User")     profiledir = MaschinenStoppShare + "\\Hibernate\\Users";

            // The file is overwritten if it exists, including a "<deleted>" marker file of the
            // same name.
            string cfgfile = profiledir + "\\" + profilname + ".profile";

            string checksum;
            
            // --------------- Plausibiliätsbetrachtung für alle Eingabefelder  -----------------
            if (!PlausibilityCheck_Hibernate()) return false;
            // ---------------------------------------------------------------------------------

            if (show == "ProgressBar") {
                SaveDlgBox saveDlgBox = new SaveDlgBox("fast");
                saveDlgBox.ShowDialog ();
            }

            // The action is chosen by keywords in the combo text, so the three entries must keep
            // distinct keywords.
            if (ComboBoxHibernate.Text.ToLower().Contains ("ruhezustand")) action = "hibernate";
            // If no keyword matches, the action stays empty. AlleProfileEinlesen then leaves the
            // saved profile out of the list.
            if (ComboBoxHibernate.Text.ToLower().Contains ("herunter")   ) action = "shutdown";
            if (ComboBoxHibernate.Text.ToLower().Contains ("standby")    ) action = "standby";

            if ((bool)CheckBoxNoOverrideMo0.IsChecked)  mo0 = "<NoOverride>"; 
            // When both boxes are ticked, Maintenance wins. On reload, Maintenance ticks the
            // NoOverride box too.
            if((bool)CheckBoxMaintenanceMo0.IsChecked) mo0 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideMo1.IsChecked)  mo1 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceMo1.IsChecked) mo1 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideMo2.IsChecked)  mo2 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceMo2.IsChecked) mo2 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideDi0.IsChecked)  di0 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceDi0.IsChecked) di0 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideDi1.IsChecked)  di1 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceDi1.IsChecked) di1 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideDi2.IsChecked)  di2 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceDi2.IsChecked) di2 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideMi0.IsChecked)  mi0 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceMi0.IsChecked) mi0 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideMi1.IsChecked)  mi1 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceMi1.IsChecked) mi1 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideMi2.IsChecked)  mi2 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceMi2.IsChecked) mi2 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideDo0.IsChecked)  do0 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceDo0.IsChecked) do0 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideDo1.IsChecked)  do1 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceDo1.IsChecked) do1 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideDo2.IsChecked)  do2 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceDo2.IsChecked) do2 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideFr0.IsChecked)  fr0 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceFr0.IsChecked) fr0 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideFr1.IsChecked)  fr1 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceFr1.IsChecked) fr1 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideFr2.IsChecked)  fr2 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceFr2.IsChecked) fr2 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideSa0.IsChecked)  sa0 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceSa0.IsChecked) sa0 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideSa1.IsChecked)  sa1 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceSa1.IsChecked) sa1 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideSa2.IsChecked)  sa2 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceSa2.IsChecked) sa2 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideSo0.IsChecked)  so0 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceSo0.IsChecked) so0 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideSo1.IsChecked)  so1 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceSo1.IsChecked) so1 = "<Maintenance>"; 

            if ((bool)CheckBoxNoOverrideSo2.IsChecked)  so2 = "<NoOverride>"; 
            if ((bool)CheckBoxMaintenanceSo2.IsChecked) so2 = "<Maintenance>";

            // These tags are placed straight after their values, for example
            // "idletime=60<NoOverride>". The reader cuts them off again at the tag.
            if ((bool)CheckBoxNoOverrideIdle.IsChecked) noidle = "<NoOverride>";
            if ((bool)CheckBoxNoOverrideDelay.IsChecked) nodelay = "<NoOverride>";
            if ((bool)CheckBoxNoOverrideAction.IsChecked) noaction = "<NoOverride>";
            if ((bool)CheckBoxNoOverrideDirectHibernation.IsChecked) nohibernation = "<NoOverride>";

            // The text is stored as typed. PlausibilityCheck_Hibernate checks it only when the
            // direct hibernation box is ticked.
            string directhibernation = TextBoxDirectHibernation.Text;
            // -1 is stored when direct hibernation is off. On reload, -1 clears the checkbox.
            if (!(bool)CheckBoxDirectHibernation.IsChecked) directhibernation = "-1";

            string mystring = "";
            // Line order and key names must stay as AlleProfileEinlesen reads them. sun2 must
            // remain the last line because the checksum rebuild adds no CRLF after it.
            mystring = "action=" + action + noaction + '\r' + '\n' + "idletime=" + TextBoxHibernateIdle.Text + noidle + '\r' + '\n' + "delay=" + TextBoxHibernateDelay.Text + nodelay + '\r' + '\n' + "directhibernation=" + directhibernation + nohibernation;

            // The weekday slots follow, mon0 to sun2, each value followed by any tag chosen above.
            mystring = mystring + '\r' + '\n' + "mon0=" + TextBoxShutdownMo0.Text + mo0;
            mystring = mystring + '\r' + '\n' + "mon1=" + TextBoxShutdownMo1.Text + mo1;
            mystring = mystring + '\r' + '\n' + "mon2=" + TextBoxShutdownMo2.Text + mo2;
            mystring = mystring + '\r' + '\n' + "tue0=" + TextBoxShutdownDi0.Text + di0;
            mystring = mystring + '\r' + '\n' + "tue1=" + TextBoxShutdownDi1.Text + di1;
            mystring = mystring + '\r' + '\n' + "tue2=" + TextBoxShutdownDi2.Text + di2;
            mystring = mystring + '\r' + '\n' + "wed0=" + TextBoxShutdownMi0.Text + mi0;
            mystring = mystring + '\r' + '\n' + "wed1=" + TextBoxShutdownMi1.Text + mi1;
            mystring = mystring + '\r' + '\n' + "wed2=" + TextBoxShutdownMi2.Text + mi2;
            mystring = mystring + '\r' + '\n' + "thu0=" + TextBoxShutdownDo0.Text + do0;
            mystring = mystring + '\r' + '\n' + "thu1=" + TextBoxShutdownDo1.Text + do1;
            mystring = mystring + '\r' + '\n' + "thu2=" + TextBoxShutdownDo2.Text + do2;
            mystring = mystring + '\r' + '\n' + "fri0=" + TextBoxShutdownFr0.Text + fr0;
            mystring = mystring + '\r' + '\n' + "fri1=" + TextBoxShutdownFr1.Text + fr1;
            mystring = mystring + '\r' + '\n' + "fri2=" + TextBoxShutdownFr2.Text + fr2;
            mystring = mystring + '\r' + '\n' + "sat0=" + TextBoxShutdownSa0.Text + sa0;
            mystring = mystring + '\r' + '\n' + "sat1=" + TextBoxShutdownSa1.Text + sa1;
            mystring = mystring + '\r' + '\n' + "sat2=" + TextBoxShutdownSa2.Text + sa2;
            mystring = mystring + '\r' + '\n' + "sun0=" + TextBoxShutdownSo0.Text + so0;
            mystring = mystring + '\r' + '\n' + "sun1=" + TextBoxShutdownSo1.Text + so1;
            mystring = mystring + '\r' + '\n' + "sun2=" + TextBoxShutdownSo2.Text + so2;

            // Checksumme errechnen
            // --------------------
            checksum = CalculateChecksum (profilname.ToLower()+mystring);

            // The checksum was computed on the text without the CRLF that WriteLine adds, which
            // matches how the reader rebuilds it.
            try {
                StreamWriter sw = new StreamWriter (cfgfile,false,Encoding.Default);
                sw.WriteLine (mystring);
                sw.WriteLine ("checksum=" + checksum);
                sw.Close();
            }               
            catch(Exception ex) {
                // On a write error the message is shown and false is returned, so the caller does
                // not reload the list.
                MessageBox.Show (ex.Message);
                return false;
            }

            // Adhoc-Exclusion einlesen
            // ------------------------
            AdhocExclusionAnzeigen ();
            // True tells HibernateSpeichern to reload the list and restore the selection.
            return true;
        }

        /// <summary>
        /// Checksum shared by profile and wakeup files. Each character code is multiplied by a
        /// weight that runs 2, 5, 8 … 29 and then starts again at 2. The decimal sum is then
        /// rotated so its last digit comes first. Example: "ab" gives 97*2 + 98*5 = 684, which
        /// returns "468". An empty input returns "0". The sum is an int in the default unchecked
        /// context, so very long input wraps around instead of throwing.
        /// </summary>
        private static string CalculateChecksum (string daten) {
            int summe = 0;
            int faktor = 2;
            // Each character is added by its UTF-16 code, so the sum depends on the exact case and
            // line breaks of the text.
            foreach (char b in daten) {
                summe += b * faktor;
                faktor += 3;
                if (faktor >= 30) faktor = 2;
            }
            string isum = summe.ToString ();
            // After a wrap the sum can be negative. Its string then starts with '-', and the
            // rotation puts the last digit in front of the sign: "-123" becomes "3-12".
            int letzte = isum.Length - 1;
            // Moves the last digit to the front: "684" becomes "4" + "68".
            isum = isum.Substring (letzte) + isum.Substring (0, letzte);
            return isum;
        }

        /// <summary>
        /// Gives a copied profile the checksum for its new name. The checksum lines are dropped and
        /// the remaining lines are joined with CRLF and no trailing break, which is the same shape
        /// as the text ProfilSpeichern hashes, so the result is the checksum ProfilSpeichern would
        /// write under the new name.
        /// </summary>
        private static void RecalculateChecksum (string datei, string profilname) {
            string inputzeile   = "";
            string neuetextdatei="";
            string checksum     = "";
            string[] temp       = new string[1000];
            int i=0;

            // Profil ohne Checksummen-Zeile einlesen
            // --------------------------------------
            try {
                StreamReader reader = new StreamReader (datei,Encoding.Default);

                while (reader.Peek()!=-1){
                    inputzeile = reader.ReadLine ();
                    // The first line is always kept, even if it is a checksum line. Later
                    // "checksum=" lines are dropped, and the rest is joined with CRLF, the same
                    // format the checksum is computed on.
                    if (neuetextdatei == "") {
                        neuetextdatei = inputzeile;
                        temp[i] = inputzeile;
                        i++;
                    }
                    else if (!inputzeile.Contains ("checksum=")) neuetextdatei = neuetextdatei + '\r' + '\n' + inputzeile;
                }
                reader.Close();
            }
            catch(Exception) {}

            // Checksumme der Datei errechnen
            // ------------------------------
            checksum = CalculateChecksum (profilname.ToLower () + neuetextdatei);

            // Geänderte Datei inkl. der neuen Checksumme schreiben
            // ----------------------------------------------------
            try {
                // The file is rewritten as the joined text, followed by the new checksum line.
                StreamWriter sw = new StreamWriter(datei);
                sw.WriteLine(neuetextdatei);
                sw.WriteLine("checksum=" + checksum);
                sw.Close();
            }
            catch(Exception) {                
            }
        }

        private static void TextdateiErzeugen(string name, string inhalt){

            try {
                StreamWriter sw = new StreamWriter(name,false,Encoding.Default);
                sw.WriteLine(inhalt);
                sw.Close();
            }
            catch(Exception) {}
        }
        
        /// <summary>
        /// Fills the wakeup controls from a cfg file. Unlike ExtractTime, a day is ticked only when
        /// the text after '/' is exactly "1".
        /// </summary>
        private void WakeUpEinlesenUndAnzeigen() {

            string buf = "";
            string uhrzeitmo = "";
            string uhrzeitdi = "";
            string uhrzeitmi = "";
            string uhrzeitdo = "";
            string uhrzeitfr = "";
            string uhrzeitsa = "";
            string uhrzeitso = "";
            string WakeOnPublicHoliday = "";
            string WakeupException = "";
            string wakeupfile = "\\\\" + EffektivesProfil.Server + "\\" + MaschinenStoppShare + "\\WakeUp\\" + hostname + ".cfg";

            int handle = 0;
            string showstate = "0";

            try {
                StreamReader reader = new StreamReader (wakeupfile,Encoding.Default);
                while (reader.Peek()!=-1){
                    buf                         = reader.ReadLine ();
                    uhrzeitmo                   = GetValue(buf,"mon",uhrzeitmo);
                    uhrzeitdi                   = GetValue(buf,"tue",uhrzeitdi);
                    uhrzeitmi                   = GetValue(buf,"wed",uhrzeitmi);
                    uhrzeitdo                   = GetValue(buf,"thu",uhrzeitdo);
                    uhrzeitfr                   = GetValue(buf,"fri",uhrzeitfr);
                    uhrzeitsa                   = GetValue(buf,"sat",uhrzeitsa);
                    uhrzeitso                   = GetValue(buf,"sun",uhrzeitso);
                    WakeOnPublicHoliday         = GetValue(buf,"WakeOnPublicHoliday",WakeOnPublicHoliday);
                    WakeupException             = GetValue(buf,"WakeupException",WakeupException);
                }
                reader.Close();
            }
            catch(Exception) {}

            // Jetzt das "Aufwecken am ..." einlesen und in die Felder '1' kennzeichnen.
            // -------------------------------------------------------------------------
            showstate               = "0";
            // Example: "07:30/1" has its '/' at index 5, so showstate becomes "1" and the time
            // becomes "07:30".
            handle                  = uhrzeitmo.IndexOf ("/");
            if (handle>-1) {
                showstate           = uhrzeitmo.Substring (handle+1);
                uhrzeitmo           = uhrzeitmo.Substring (0, handle);
            }
            TextBoxAufweckenMo.Text = uhrzeitmo;
            if(showstate=="1") CheckBoxAufweckenMo.IsChecked = true;

            // Dienstag
            // --------
            showstate               = "0";
            handle                  = uhrzeitdi.IndexOf ("/");
            if (handle>-1) {
                showstate           = uhrzeitdi.Substring (handle+1);
                uhrzeitdi           = uhrzeitdi.Substring (0, handle);
            }
            TextBoxAufweckenDi.Text = uhrzeitdi;
            if(showstate=="1") CheckBoxAufweckenDi.IsChecked = true;

            // Mittwoch
            // --------
            showstate               = "0";
            handle                  = uhrzeitmi.IndexOf ("/");
            if (handle>-1) {
                showstate           = uhrzeitmi.Substring (handle+1);
                uhrzeitmi           = uhrzeitmi.Substring (0, handle);
            }
            TextBoxAufweckenMi.Text = uhrzeitmi;
            if(showstate=="1") CheckBoxAufweckenMi.IsChecked = true;
            
            // Donnerstag
            // ----------
            showstate               = "0";
            handle                  = uhrzeitdo.IndexOf ("/");
            if (handle>-1) {
                showstate           = uhrzeitdo.Substring (handle+1);
                uhrzeitdo           = uhrzeitdo.Substring (0, handle);
            }
            TextBoxAufweckenDo.Text = uhrzeitdo;
            if(showstate=="1") CheckBoxAufweckenDo.IsChecked = true;

            // Freitag
            // -------
            showstate               = "0";    
            handle                  = uhrzeitfr.IndexOf ("/");
            if (handle>-1) {
                showstate           = uhrzeitfr.Substring (handle+1);
                uhrzeitfr           = uhrzeitfr.Substring (0, handle);
            }
            TextBoxAufweckenFr.Text = uhrzeitfr;
            if(showstate=="1") CheckBoxAufweckenFr.IsChecked = true;

            // Samstag
            // -------
            showstate               = "0";
            handle                  = uhrzeitsa.IndexOf ("/");
            if (handle>-1) {
                showstate           = uhrzeitsa.Substring (handle+1);
                uhrzeitsa           = uhrzeitsa.Substring (0, handle);
            }
            TextBoxAufweckenSa.Text = uhrzeitsa;
            if(showstate=="1") CheckBoxAufweckenSa.IsChecked = true;

            // Sonntag
            // -------
            showstate               = "0";
            handle                  = uhrzeitso.IndexOf ("/");
            if (handle>-1) {
                showstate           = uhrzeitso.Substring (handle+1);
                uhrzeitso           = uhrzeitso.Substring (0, handle);
            }
            TextBoxAufweckenSo.Text = uhrzeitso;
            if(showstate=="1") CheckBoxAufweckenSo.IsChecked = true;

            // Feiertagsflag ggf. gesetzt
            // --------------------------
            if(WakeOnPublicHoliday=="1") CheckBoxAufweckenFeiertage.IsChecked = true;

            // Wurde in der cfg-Datei des Rechners ein "Nicht Aufwecken am"-Eintrag gefunden?
            // -------------------------------------------------------------------------------
            if (WakeupException!="<undefined>") {

                // Zur Sicherheit prüfen ob der Eintrag korrekt ist.
                // -------------------------------------------------
                handle = WakeupException.IndexOf ("/");
                // The exception is shown only when the value contains a '/'.
                if (handle>-1) {
                    CheckBoxWakeupException.IsChecked = true;
                    buf = WakeupException.Substring (handle+1);

                    // Jetzt prüfen ob 1 (am Datum) oder 2-365 (ab Datum für Anzahl Tage) eingetragen wurde.
                    // --------------------------------------------------------------------------------------
                    if (buf=="1") {

                        // Am
                        // --
                        RadioButtonAufweckenAm.IsChecked = true;

                        // Datum umrechnen und auf die Einzelfelder der Eingabemaske schreiben.
                        // --------------------------------------------------------------------
                        string cellvalue = WakeupException.Substring (0, handle);
                        // The date is parsed with the current culture, which must accept the
                        // dd.mm.yyyy form that is saved.
                        DateTime celldatum = Convert.ToDateTime (cellvalue);
                        // Day and month are padded to two digits, matching the form the
                        // two-character validation expects.
                        TextBoxNoWakeupTagAm.Text = celldatum.Day.ToString ();
                        if (TextBoxNoWakeupTagAm.Text.Length == 1) TextBoxNoWakeupTagAm.Text = "0" + TextBoxNoWakeupTagAm.Text;
                        TextBoxNoWakeupMonatAm.Text = celldatum.Month.ToString ();
                        if (TextBoxNoWakeupMonatAm.Text.Length == 1) TextBoxNoWakeupMonatAm.Text = "0" + TextBoxNoWakeupMonatAm.Text;
                        TextBoxNoWakeupJahrAm.Text = celldatum.Year.ToString ();

                    }
                    else
                    {
                        // Ab
                        // --
                        RadioButtonAufweckenAb.IsChecked = true;

                        // Datum holen
                        // -----------
                        string cellvalue = WakeupException.Substring (0, handle);
                        // The Ab branch parses the date the same way as Am, and also fills in the
                        // day count.
                        DateTime celldatum = Convert.ToDateTime (cellvalue);
                        TextBoxNoWakeupTagAb.Text = celldatum.Day.ToString ();
                        if (TextBoxNoWakeupTagAb.Text.Length == 1) TextBoxNoWakeupTagAb.Text = "0" + TextBoxNoWakeupTagAb.Text;
                        TextBoxNoWakeupMonatAb.Text = celldatum.Month.ToString ();
                        if (TextBoxNoWakeupMonatAb.Text.Length == 1) TextBoxNoWakeupMonatAb.Text = "0" + TextBoxNoWakeupMonatAb.Text;
                        TextBoxNoWakeupJahrAb.Text = celldatum.Year.ToString ();

                        // In Eingabefeld einfüllen
                        // ------------------------
                        TextBoxNoWakeupTagAbAnzahl.Text = buf;
                    }
                }
            }
        }

        /// <summary>
        /// Copies Monday's wake time and tick to Tuesday through Friday. Saturday and Sunday are
        /// not changed.
        /// </summary>
        private void ButtonAufweckenDi_Fr_Click(object sender, RoutedEventArgs e) {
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
        /// Fills both the Am and the Ab date rows with tomorrow's date, padded to two digits, and
        /// selects Am. The Ab day count is not changed.
        /// </summary>
        private void ButtonAufweckenMorgen_Click(object sender, RoutedEventArgs e) {

                // Am
                // --
                DateTime mydate = DateTime.Now.AddDays (1);
                TextBoxNoWakeupTagAm.Text = mydate.Day.ToString ();
                if (TextBoxNoWakeupTagAm.Text.Length == 1) TextBoxNoWakeupTagAm.Text = "0" + TextBoxNoWakeupTagAm.Text;
                TextBoxNoWakeupMonatAm.Text = mydate.Month.ToString ();
                if (TextBoxNoWakeupMonatAm.Text.Length == 1) TextBoxNoWakeupMonatAm.Text = "0" + TextBoxNoWakeupMonatAm.Text;
                TextBoxNoWakeupJahrAm.Text = mydate.Year.ToString ();

                // Ab
                // --
                TextBoxNoWakeupTagAb.Text = mydate.Day.ToString ();
                if (TextBoxNoWakeupTagAb.Text.Length == 1) TextBoxNoWakeupTagAb.Text = "0" + TextBoxNoWakeupTagAb.Text;
                TextBoxNoWakeupMonatAb.Text = mydate.Month.ToString ();
                if (TextBoxNoWakeupMonatAb.Text.Length == 1) TextBoxNoWakeupMonatAb.Text = "0" + TextBoxNoWakeupMonatAb.Text;
                TextBoxNoWakeupJahrAb.Text = mydate.Year.ToString ();
                
                // RadioButton -Am- markieren
                // --------------------------
                RadioButtonAufweckenAm.IsChecked = true;
        }

        /// <summary>
        /// This label brings the hibernate grid to the front. The two labels below bring the wakeup
        /// grid to the front.
        /// </summary>
        private void LabelWakeupHibernate_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            GridHibernate.Visibility = Visibility.Visible;
            GridWakeup.Visibility = Visibility.Hidden;
        }

        private void LabelHibernateHibernate_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            GridWakeup.Visibility = Visibility.Visible;
            GridHibernate.Visibility = Visibility.Hidden;
        }

        private void LabelHibernateWakeup_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            GridWakeup.Visibility = Visibility.Visible;
            GridHibernate.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Hover highlight only. The leave handlers reset the background to transparent.
        /// </summary>
        private void LabelHibernateWakeup_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            LabelHibernateWakeup.Background = Brushes.LightBlue;
        }

        private void LabelHibernateWakeup_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            LabelHibernateWakeup.Background = Brushes.Transparent;
        }

        private void LabelWakeupHibernate_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            LabelWakeupHibernate.Background = Brushes.LightBlue;
        }

        private void LabelWakeupHibernate_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            LabelHibernateWakeup.Background = Brushes.Transparent;
            LabelWakeupHibernate.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Trims the wakeup fields and checks them. The first failure shows a message and returns
        /// false, and nothing further is checked.
        /// </summary>
        private bool PlausibilityCheck_Wakeup() {

            // Returns true without checking while the suppression flag is set.
            if (gl_no_wakeup_pausibilitycheck) return true;

            // The trimmed text is written back to the boxes, so what is saved is the trimmed text.
            TextBoxAufweckenMo.Text = TextBoxAufweckenMo.Text.Trim ();
            TextBoxAufweckenDi.Text = TextBoxAufweckenDi.Text.Trim ();
            TextBoxAufweckenMi.Text = TextBoxAufweckenMi.Text.Trim ();
            TextBoxAufweckenDo.Text = TextBoxAufweckenDo.Text.Trim ();
            TextBoxAufweckenFr.Text = TextBoxAufweckenFr.Text.Trim ();
            TextBoxAufweckenSa.Text = TextBoxAufweckenSa.Text.Trim ();
            TextBoxAufweckenSo.Text = TextBoxAufweckenSo.Text.Trim ();

            if (!CheckTime (TextBoxAufweckenMo.Text)) {
                msg ("Montag: " + TextBoxAufweckenMo.Text + " ist kein gültiger Wert. Beispiel: 07:30");
                return false;
            }

            if (!CheckTime (TextBoxAufweckenDi.Text)) {
                msg ("Dienstag: " + TextBoxAufweckenDi.Text + " ist kein gültiger Wert. Beispiel: 07:30");
                return false;
            }

            if (!CheckTime (TextBoxAufweckenMi.Text)) {
                msg ("Mittwoch: " + TextBoxAufweckenMi.Text + " ist kein gültiger Wert. Beispiel: 07:30");
                return false;
            }

            if (!CheckTime (TextBoxAufweckenDo.Text)) {
                msg ("Donnerstag: " + TextBoxAufweckenDo.Text + " ist kein gültiger Wert. Beispiel: 07:30");
                return false;
            }

            if (!CheckTime (TextBoxAufweckenFr.Text)) {
                msg ("Freitag: " + TextBoxAufweckenFr.Text + " ist kein gültiger Wert. Beispiel: 07:30");
                return false;
            }

            if (!CheckTime (TextBoxAufweckenSa.Text)) {
                msg ("Samstag: " + TextBoxAufweckenSa.Text + " ist kein gültiger Wert. Beispiel: 07:30");
                return false;
            }

            if (!CheckTime (TextBoxAufweckenSo.Text)) {
                msg ("Sonntag: " + TextBoxAufweckenSo.Text + " ist kein gültiger Wert. Beispiel: 07:30");
                return false;
            }

            // The date fields are checked whenever a radio button is selected, even if the
            // exception box itself is not ticked. Day 1–31 and month 1–12 allow at most two
            // characters, and the year 2015–2050 allows four.
            if ((bool)RadioButtonAufweckenAm.IsChecked) {

                // -----------------------------------
                // Zahlenwerte in den Datumsfeldern prüfen
                // -----------------------------------
                if (!CheckNumber (TextBoxNoWakeupTagAm.Text, 1, 31, 2)) {
                    msg ("Ungültiger Wert bei 'Nicht aufwecken'.");
                    return false;
                }
                if (!CheckNumber (TextBoxNoWakeupMonatAm.Text, 1, 12, 2)) {
                    msg ("Ungültiger Wert bei 'Nicht aufwecken'.");
                    return false;
                }
                if (!CheckNumber (TextBoxNoWakeupJahrAm.Text, 2015, 2050, 4)) {
                    msg ("Ungültiger Wert bei 'Nicht aufwecken'.");
                    return false;
                }
                // Den Tag gegen die Länge des Monats prüfen, z.B. kein 31.04.
                if (int.Parse (TextBoxNoWakeupTagAm.Text) > DateTime.DaysInMonth (int.Parse (TextBoxNoWakeupJahrAm.Text), int.Parse (TextBoxNoWakeupMonatAm.Text))) {
                    msg ("Ungültiger Wert bei 'Nicht aufwecken'.");
                    return false;
                }
            }


            // ------------------------------------------------
            // Nicht aufwecken Datum ab einschließlich Anzahl TAGE
            // ------------------------------------------------
            if ((bool)RadioButtonAufweckenAb.IsChecked) {
                // -----------------------------------
                // Zahlenwerte in den Datumsfeldern prüfen
                // -----------------------------------
                if (!CheckNumber (TextBoxNoWakeupTagAb.Text, 1, 31, 2)) {
                    msg ("Ungültiger Wert bei 'Nicht aufwecken'.");
                    return false;
                }
                if (!CheckNumber (TextBoxNoWakeupMonatAb.Text, 1, 12, 2)) {
                    msg ("Ungültiger Wert bei 'Nicht aufwecken'.");
                    return false;
                }
                if (!CheckNumber (TextBoxNoWakeupJahrAb.Text, 2015, 2050, 4)) {
                    msg ("Ungültiger Wert bei 'Nicht aufwecken'.");
                    return false;
                }
                if (int.Parse (TextBoxNoWakeupTagAb.Text) > DateTime.DaysInMonth (int.Parse (TextBoxNoWakeupJahrAb.Text), int.Parse (TextBoxNoWakeupMonatAb.Text))) {
                    msg ("Ungültiger Wert bei 'Nicht aufwecken'.");
                    return false;
                }
                // The Ab day count must be 1 to 365, with at most three characters.
                if (!CheckNumber (TextBoxNoWakeupTagAbAnzahl.Text, 1, 365, 3)) {
                    msg ("Ungültiger Wert bei 'Nicht aufwecken' --> Anzahl Tage 1-365.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Trims the 21 exclusion fields and checks idle, delay, direct hibernation and every time
        /// range. The first failure shows a message and returns false.
        /// </summary>
        private bool PlausibilityCheck_Hibernate() {

            // Returns true without checking while the suppression flag is set.
            if (gl_no_hibernate_pausibilitycheck) return true;

            // ------------------------
            // Stelle die Leerstellen weg
            // ------------------------
            TextBoxShutdownMo0.Text = TextBoxShutdownMo0.Text.Trim ();
            // The trimmed values replace the box text, so the file and the snapshot see the text
            // without blanks.
            TextBoxShutdownMo1.Text = TextBoxShutdownMo1.Text.Trim ();
            TextBoxShutdownMo2.Text = TextBoxShutdownMo2.Text.Trim ();
            TextBoxShutdownDi0.Text = TextBoxShutdownDi0.Text.Trim ();
            TextBoxShutdownDi1.Text = TextBoxShutdownDi1.Text.Trim ();
            TextBoxShutdownDi2.Text = TextBoxShutdownDi2.Text.Trim ();
            TextBoxShutdownMi0.Text = TextBoxShutdownMi0.Text.Trim ();
            TextBoxShutdownMi1.Text = TextBoxShutdownMi1.Text.Trim ();
            TextBoxShutdownMi2.Text = TextBoxShutdownMi2.Text.Trim ();
            TextBoxShutdownDo0.Text = TextBoxShutdownDo0.Text.Trim ();
            TextBoxShutdownDo1.Text = TextBoxShutdownDo1.Text.Trim ();
            TextBoxShutdownDo2.Text = TextBoxShutdownDo2.Text.Trim ();
            TextBoxShutdownFr0.Text = TextBoxShutdownFr0.Text.Trim ();
            TextBoxShutdownFr1.Text = TextBoxShutdownFr1.Text.Trim ();
            TextBoxShutdownFr2.Text = TextBoxShutdownFr2.Text.Trim ();
            TextBoxShutdownSa0.Text = TextBoxShutdownSa0.Text.Trim ();
            TextBoxShutdownSa1.Text = TextBoxShutdownSa1.Text.Trim ();
            TextBoxShutdownSa2.Text = TextBoxShutdownSa2.Text.Trim ();
            TextBoxShutdownSo0.Text = TextBoxShutdownSo0.Text.Trim ();
            TextBoxShutdownSo1.Text = TextBoxShutdownSo1.Text.Trim ();
            TextBoxShutdownSo2.Text = TextBoxShutdownSo2.Text.Trim ();

            // ----------------------
            // Werte prüfen ...
            // ----------------------
            if (!CheckNumber (TextBoxHibernateIdle.Text, 5, 999, 3)) {
                msg ("Ungültiger Leerlauf-Wert. Bitte geben Sie einen Wert im Bereich 5-999 ein.");
                return false;
            }
            if (!CheckNumber (TextBoxHibernateDelay.Text, 5, 999, 3)) {
                msg ("Ungültiger Verzögerungs-Wert. Bitte geben Sie einen Wert im Bereich 5-999 ein.");
                return false;
            }
            // Invalid text passes while the box is unticked, and ProfilSpeichern then stores -1
            // instead of the text.
            if (!CheckNumber (TextBoxDirectHibernation.Text, 5, 999, 3)) {
                if ((bool)CheckBoxDirectHibernation.IsChecked) {
                    msg ("Ungültiger Wert für direkten Ruhezustand. Bitte geben Sie einen Wert im Bereich 5-999 ein.");
                    return false;
                }
            }

            // Each slot is checked in turn, Monday slot 1 through Sunday slot 3. The message names
            // the day and slot, counting from 1.
            if (!CheckTimeRange (TextBoxShutdownMo0.Text)) {
                msg ("Ungültiger Wert für Montag(1).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownMo1.Text)) {
                msg ("Ungültiger Wert für Montag(2).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownMo2.Text)) {
                msg ("Ungültiger Wert für Montag(3).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownDi0.Text)) {
                msg ("Ungültiger Wert für Dienstag(1).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownDi1.Text)) {
                msg ("Ungültiger Wert für Dienstag(2).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownDi2.Text)) {
                msg ("Ungültiger Wert für Dienstag(3).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownMi0.Text)) {
                msg ("Ungültiger Wert für Mittwoch(1).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownMi1.Text)) {
                msg ("Ungültiger Wert für Mittwoch(2).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownMi2.Text)) {
                msg ("Ungültiger Wert für Mittwoch(3).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownDo0.Text)) {
                msg ("Ungültiger Wert für Donnerstag(1).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownDo1.Text)) {
                msg ("Ungültiger Wert für Donnerstag(2).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownDo2.Text)) {
                msg ("Ungültiger Wert für Donnerstag(3).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownFr0.Text)) {
                msg ("Ungültiger Wert für Freitag(1).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownFr1.Text)) {
                msg ("Ungültiger Wert für Freitag(2).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownFr2.Text)) {
                msg ("Ungültiger Wert für Freitag(3).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownSa0.Text)) {
                msg ("Ungültiger Wert für Samstag(1).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownSa1.Text)) {
                msg ("Ungültiger Wert für Samstag(2).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownSa2.Text)) {
                msg ("Ungültiger Wert für Samstag(3).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownSo0.Text)) {
                msg ("Ungültiger Wert für Sonntag(1).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownSo1.Text)) {
                msg ("Ungültiger Wert für Sonntag(2).");
                return false;
            }
            if (!CheckTimeRange (TextBoxShutdownSo2.Text)) {
                msg ("Ungültiger Wert für Sonntag(3).");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts "" or "start-end". Example: "07:00-17:00" splits into "07:00" and "17:00", which
        /// must both be valid times with start before end.
        /// </summary>
        private bool CheckTimeRange (string timerange) {

            string buf = "";
            string hour_min = "";
            int handle = 0;

            timerange = timerange.Trim ();
            // An empty range is valid and means no protected window in this slot.
            if (timerange.Length == 0) return true;

            if (timerange.Contains ("-")) {
                handle = timerange.IndexOf ("-");
                if (handle > -1) {
                    buf = timerange.Substring (0, handle);
                    hour_min = timerange.Substring (handle + 1);
                    // The range is split at the first '-'. Both halves must be valid times in
                    // ascending order.
                    if (CheckTime (buf) && CheckTime (hour_min) && CheckTimeOrder (buf, hour_min)) return true;
                }
            }       
            // A non-empty value without a '-' is rejected.
            return false;
        }

        private bool CheckNumber (string number, int lowest, int highest, int maxlen) {
            // The value must parse as an integer, have at most maxlen characters and lie within
            // lowest..highest, inclusive. Example: "007" with maxlen 3 and range 5–999 passes.
            if (isNumeric(number, NumberStyles.Integer) && number.Length <= maxlen && int.Parse(number) <= highest &&   int.Parse(number) >= lowest) return true;
            else return false;
        }

        /// <summary>
        /// The end must be strictly later than the start. Ranges that cross midnight, such as
        /// "22:00-06:00", and zero-length ranges are rejected.
        /// </summary>
        private bool CheckTimeOrder (string time1, string time2) {

            DateTime checktime1, checktime2;
            // Convert.ToDateTime parses a bare "hh:mm" as that time on today's date, so the
            // comparison is by time of day. CheckTime has already accepted both values before this
            // runs.
            checktime1 = Convert.ToDateTime (time1);
            checktime2 = Convert.ToDateTime (time2);
            if(checktime1<checktime2) return true;
            // This message is shown here, and CheckTimeRange's caller then shows its own message
            // for the slot.
            msg ("Zweite Uhrzeit muss größer als die erste Uhrzeit sein. Maximalwert für eine Uhrzeit: 23:59.");
            return false;
        }

        private bool CheckTime(string uhrzeit){

            int handle = 0;
            string hour = "";
            string min = "";

            uhrzeit = uhrzeit.Trim ();
            if (uhrzeit.Length == 0) return true;

            // Only the first colon splits the value. For "7:30:00" the minutes become "30:00",
            // which is not a number, so the value is rejected.
            if(uhrzeit.Contains (":")){
                handle=uhrzeit.IndexOf(":");
                if(handle>-1) {
                    hour = uhrzeit.Substring (0, handle);
                    min = uhrzeit.Substring (handle + 1);
                    // The hour may have one or two digits (0–23), the minutes exactly two (00–59).
                    // "7:30" passes, "07:3" fails. Empty input counts as valid. The lengths are
                    // checked before int.Parse, so a long digit string cannot overflow it.
                    if (isNumeric (hour, NumberStyles.Integer) && isNumeric (min, NumberStyles.Integer) && min.Length == 2 && hour.Length < 3 && int.Parse (hour) > -1 && int.Parse (hour) < 24 && int.Parse (min) > -1 && int.Parse (min) < 60) return true;  
                }
            }
            return false;
        }

        private void AdhocExclusionAnzeigen () {

            string zeilecontent = "";
            int zeilettl;

            // Prüfen ob eine Adhoc-Exclusion-Datei vorhanden ist.
            // ---------------------------------------------------
            if (File.Exists(owndir + "\\Exclusion\\AdhocExclusion.txt")) {

                // TTL aus der Datei lesen
                // -----------------------
                zeilecontent = TextAusDateiLesen (owndir + "\\Exclusion\\AdhocExclusion.txt");

                // A non-numeric first line counts as a TTL of 0.
                if (isNumeric (zeilecontent, NumberStyles.Integer)) zeilettl = int.Parse (zeilecontent);
                else zeilettl = 0;

                // Zeitpunkt der letzten Änderung und TTL ermitteln
                // ------------------------------------------------
                DateTime zeilezeit = File.GetLastWriteTime(owndir + "\\Exclusion\\AdhocExclusion.txt");
                DateTime jetzt = System.DateTime.Now;
                zeilezeit.AddMinutes(zeilettl);
                
            }
        }

        /// <summary>
        /// Returns the last line of the file, or "" if it cannot be read.
        /// </summary>
        private static string TextAusDateiLesen(string datei) {

            string buf = "";
            try {
                    StreamReader reader = new StreamReader (datei,Encoding.Default);
                    while (reader.Peek()!=-1){
                        buf = reader.ReadLine ();
                    }
                    reader.Close();
                }
                catch(Exception){}
            return buf;
        }

        /// <summary>
        /// Only the line is lowered before matching, so the caller must pass wert in lower case.
        /// </summary>
        private static string WertAusDateiLesen(string datei, string wert) {

            string buf = "";
            string rc = "";
            int poz = 0;

            try {
                StreamReader reader = new StreamReader (datei,Encoding.Default);
                while (reader.Peek()!=-1){
                    buf = reader.ReadLine ();
                    // The key is matched anywhere in the line, ignoring case. The last matching
                    // line wins.
                    if(buf.ToLower().Contains (wert) && buf.ToLower().Contains ("=")) {
                        poz = buf.IndexOf ("=");
                        if(poz>-1) rc = buf.Substring (poz+1).Trim();
                    }
                }
                reader.Close();
            }
            catch(Exception){}
            return rc;
        }

        public bool isNumeric(string val, NumberStyles NumberStyle)  {
            double result;
            CultureInfo provider = CultureInfo.CurrentCulture;
            // Parses as a double with the current culture. CheckNumber adds int.Parse, so values
            // beyond the int range throw there.
            return Double.TryParse (val, NumberStyle,provider, out result);
        }

        /// <summary>
        /// Validates the fields of the profile still shown, offers to save its edits, and only then
        /// shows the newly selected profile.
        /// </summary>
        private void ListBoxProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)  {

            string profilname = "";

            // A cleared list also raises this event with no selection, and then nothing happens.
            if (ListBoxProfiles.SelectedItems.Count > 0) {

                // ---------------------------------------------------
                // Bevor ein anderes Profil angezeigt wird, die Eingaben
                // des gerade angezeigten Profils prüfen.
                // ---------------------------------------------------
                if (!PlausibilityCheck_Hibernate()) {
                    // Puts back the previous selection, which LabelSelected holds as a string.
                    // Both flags are set so that the SelectionChanged raised by this assignment
                    // neither validates again nor asks to save.
                    gl_no_hashcheck_hibernate = true;
                    gl_no_hibernate_pausibilitycheck = true;
                    // LabelSelected is updated by LabelProfileAktualisieren after each accepted
                    // selection, so it holds the last valid index.
                    ListBoxProfiles.SelectedIndex = Convert.ToInt16 (LabelSelected.Content);
                    gl_no_hibernate_pausibilitycheck = false;
                    gl_no_hashcheck_hibernate = false;
                    return;
                }

                // The fields still hold the previous profile, and the prompt saves under the name
                // in LabelProfile, which is that previous profile's name.
                if (!gl_no_hashcheck_hibernate)         HashCheckHibernate();
                profilname = ((string)ListBoxProfiles.SelectedItems[0]);
                ProfilAnzeigen(profilname);
                // The labels are updated last, so LabelSelected holds this index as the fallback
                // for the next invalid edit.
                LabelProfileAktualisieren(profilname);
            }
        }

        /// <summary>
        /// Reads server and subnetmask from the ini file in the program folder and builds the share
        /// path. Nothing here catches a read error, so a missing ini file is passed on to the
        /// constructor.
        /// </summary>
        private void MaschinenStoppIniEinlesen()  {

            string buf = "";

            // Aktuelle MaschinenStoppIni einlesen.
            // ------------------------------------
            StreamReader srmaschinenstoppini = new StreamReader(owndir + "\\MaschinenStopp.ini", Encoding.Default); 
            while (srmaschinenstoppini.Peek()!=-1){
                buf = srmaschinenstoppini.ReadLine ();
                // GetValue keeps the first value it finds, and it matches by prefix, so any key
                // that starts with "server" also counts.
                server                                    = GetValue (buf,"server",server);
                SubnetMask                                = GetValue (buf, "subnetmask", SubnetMask);
            }
            srmaschinenstoppini.Close();
            MaschinenStoppShare = "\\\\" + server + "\\MaschinenStopp$";
        }

        /// <summary>
        /// Copies Monday's first slot, text and both ticks, to Tuesday through Friday. The next two
        /// handlers do the same for slots 2 and 3.
        /// </summary>
        private void ButtonShutdownDi_Fr1_Click(object sender, RoutedEventArgs e) {
                TextBoxShutdownDi0.Text = TextBoxShutdownMo0.Text;
                TextBoxShutdownMi0.Text = TextBoxShutdownMo0.Text;
                TextBoxShutdownDo0.Text = TextBoxShutdownMo0.Text;
                TextBoxShutdownFr0.Text = TextBoxShutdownMo0.Text;

                CheckBoxNoOverrideDi0.IsChecked     = CheckBoxNoOverrideMo0.IsChecked;
                CheckBoxNoOverrideMi0.IsChecked     = CheckBoxNoOverrideMo0.IsChecked;
                CheckBoxNoOverrideDo0.IsChecked     = CheckBoxNoOverrideMo0.IsChecked;
                CheckBoxNoOverrideFr0.IsChecked     = CheckBoxNoOverrideMo0.IsChecked;
                
                CheckBoxMaintenanceDi0.IsChecked    = CheckBoxMaintenanceMo0.IsChecked;
                CheckBoxMaintenanceMi0.IsChecked    = CheckBoxMaintenanceMo0.IsChecked;
                CheckBoxMaintenanceDo0.IsChecked    = CheckBoxMaintenanceMo0.IsChecked;
                CheckBoxMaintenanceFr0.IsChecked    = CheckBoxMaintenanceMo0.IsChecked;
        }

        private void ButtonShutdownDi_Fr2_Click(object sender, RoutedEventArgs e) {
                TextBoxShutdownDi1.Text = TextBoxShutdownMo1.Text;
                TextBoxShutdownMi1.Text = TextBoxShutdownMo1.Text;
                TextBoxShutdownDo1.Text = TextBoxShutdownMo1.Text;
                TextBoxShutdownFr1.Text = TextBoxShutdownMo1.Text;

                CheckBoxNoOverrideDi1.IsChecked     = CheckBoxNoOverrideMo1.IsChecked;
                CheckBoxNoOverrideMi1.IsChecked     = CheckBoxNoOverrideMo1.IsChecked;
                CheckBoxNoOverrideDo1.IsChecked     = CheckBoxNoOverrideMo1.IsChecked;
                CheckBoxNoOverrideFr1.IsChecked     = CheckBoxNoOverrideMo1.IsChecked;
                
                CheckBoxMaintenanceDi1.IsChecked    = CheckBoxMaintenanceMo1.IsChecked;
                CheckBoxMaintenanceMi1.IsChecked    = CheckBoxMaintenanceMo1.IsChecked;
                CheckBoxMaintenanceDo1.IsChecked    = CheckBoxMaintenanceMo1.IsChecked;
                CheckBoxMaintenanceFr1.IsChecked    = CheckBoxMaintenanceMo1.IsChecked;
        }

        private void ButtonShutdownDi_Fr3_Click(object sender, RoutedEventArgs e) {
                TextBoxShutdownDi2.Text = TextBoxShutdownMo2.Text;
                TextBoxShutdownMi2.Text = TextBoxShutdownMo2.Text;
                TextBoxShutdownDo2.Text = TextBoxShutdownMo2.Text;
                TextBoxShutdownFr2.Text = TextBoxShutdownMo2.Text;

                CheckBoxNoOverrideDi2.IsChecked     = CheckBoxNoOverrideMo2.IsChecked;
                CheckBoxNoOverrideMi2.IsChecked     = CheckBoxNoOverrideMo2.IsChecked;
                CheckBoxNoOverrideDo2.IsChecked     = CheckBoxNoOverrideMo2.IsChecked;
                CheckBoxNoOverrideFr2.IsChecked     = CheckBoxNoOverrideMo2.IsChecked;
                
                CheckBoxMaintenanceDi2.IsChecked    = CheckBoxMaintenanceMo2.IsChecked;
                CheckBoxMaintenanceMi2.IsChecked    = CheckBoxMaintenanceMo2.IsChecked;
                CheckBoxMaintenanceDo2.IsChecked    = CheckBoxMaintenanceMo2.IsChecked;
                CheckBoxMaintenanceFr2.IsChecked    = CheckBoxMaintenanceMo2.IsChecked;
        }

        private void ButtonComputer_Click(object sender, RoutedEventArgs e) {
            Computer_Click();
        }

        /// <summary>
        /// Switches to computer profiles after the fields of the current profile pass validation,
        /// and after any save prompt.
        /// </summary>
        private void Computer_Click() {

            if (!PlausibilityCheck_Hibernate()) {
                gl_no_hashcheck_hibernate = true;
                gl_no_hibernate_pausibilitycheck = true;
                // ImageComputer_MouseUp has already switched the chooser images. If the current
                // profiles are user profiles, they are switched back, because the type does not
                // change.
                if ((string)LabelType.Content == "User") {
                    ImageUser.Visibility = Visibility.Hidden;
                    ImageUserChosen.Visibility = Visibility.Visible;
                    ImageComputer.Visibility = Visibility.Visible;
                    ImageComputerChosen.Visibility = Visibility.Hidden;
                }
                gl_no_hibernate_pausibilitycheck = false;
                gl_no_hashcheck_hibernate = false;
                return;
            }

            // The prompt compares against the profile still shown, before the list is replaced.
            if (!gl_no_hashcheck_hibernate)                 HashCheckHibernate ();
            gl_profiltyp                    = "Computer";
            // AllComputers is shown explicitly because the reload leaves nothing selected.
            AlleProfileEinlesen (gl_profiltyp);
            // Switching to computer profiles always shows AllComputers first.
            ProfilAnzeigen ("AllComputers");
            ListBoxProfiles.Focus ();
        }

        private void ButtonUser_Click(object sender, RoutedEventArgs e) {
            User_Click();
        }

        /// <summary>
        /// Same sequence as Computer_Click, for user profiles. Here the first list entry is
        /// selected instead of AllComputers.
        /// </summary>
        private void User_Click() {

            if (!PlausibilityCheck_Hibernate()) {
                gl_no_hashcheck_hibernate = true;
                gl_no_hibernate_pausibilitycheck = true;
                // ImageUser_MouseUp has already shown the user images. They are switched back
                // while the current type is still Computer.
                if ((string)LabelType.Content == "Computer") {
                    ImageUser.Visibility = Visibility.Visible;
                    ImageUserChosen.Visibility = Visibility.Hidden;
                    ImageComputer.Visibility = Visibility.Hidden;
                    ImageComputerChosen.Visibility = Visibility.Visible;
                }
                gl_no_hibernate_pausibilitycheck = false;
                gl_no_hashcheck_hibernate = false;
                return;
            }

            if (!gl_no_hashcheck_hibernate)                 HashCheckHibernate();
            gl_profiltyp                        = "User";
            AlleProfileEinlesen (gl_profiltyp);
            // Setting the index raises SelectionChanged, which displays the profile.
            if (ListBoxProfiles.Items.Count > 0) ListBoxProfiles.SelectedIndex = 0;
            ListBoxProfiles.Focus ();
        }

        /// <summary>
        /// LabelType stores the type now shown, and the two click handlers use it to restore the
        /// chooser images. LabelSelected stores the index as text, as the fallback for a failed
        /// validation.
        /// </summary>
        private void LabelProfileAktualisieren(string profname) {

            LabelProfile.Content                = "";
            if (ListBoxProfiles.SelectedItems.Count > 0) LabelProfile.Content = profname;
            LabelType.Content                   = gl_profiltyp;
            LabelSelected.Content               = ListBoxProfiles.SelectedIndex.ToString ();
        }

        /// <summary>
        /// Same as LabelProfileAktualisieren for the wakeup list. LabelSelectedWakeup is the
        /// fallback index for its SelectionChanged handler.
        /// </summary>
        private void LabelWakeupProfileAktualisieren(string profname) {
            LabelWakeupProfile.Content = "";
            if (ListBoxWakeupProfiles.SelectedItems.Count > 0) LabelWakeupProfile.Content = profname;
            LabelSelectedWakeup.Content = ListBoxWakeupProfiles.SelectedIndex.ToString ();
        }

        /// <summary>
        /// Clears both ticks of any exclusion slot whose text is blank, so that a slot without a
        /// time range carries no tag.
        /// </summary>
        private void Haekchen_weg_bei_leer() {

            // Wenn Funkzelleninhalt leer --> Haekchen-Checkbox löschen!
            // ----------------------------------------------------------
            if (TextBoxShutdownMo0.Text.Trim () == "") {
                CheckBoxNoOverrideMo0.IsChecked = false;
                CheckBoxMaintenanceMo0.IsChecked = false;
            }

            if (TextBoxShutdownMo1.Text.Trim () == "") {
                CheckBoxNoOverrideMo1.IsChecked = false;
                CheckBoxMaintenanceMo1.IsChecked = false;
            }

            if (TextBoxShutdownMo2.Text.Trim () == "") {
                CheckBoxNoOverrideMo2.IsChecked = false;
                CheckBoxMaintenanceMo2.IsChecked = false;
            }

            if (TextBoxShutdownDi0.Text.Trim () == "") {
                CheckBoxNoOverrideDi0.IsChecked = false;
                CheckBoxMaintenanceDi0.IsChecked = false;
            }

            if (TextBoxShutdownDi1.Text.Trim () == "") {
                CheckBoxNoOverrideDi1.IsChecked = false;
                CheckBoxMaintenanceDi1.IsChecked = false;
            }

            if (TextBoxShutdownDi2.Text.Trim () == "") {
                CheckBoxNoOverrideDi2.IsChecked = false;
                CheckBoxMaintenanceDi2.IsChecked = false;
            }

            if (TextBoxShutdownMi0.Text.Trim () == "") {
                CheckBoxNoOverrideMi0.IsChecked = false;
                CheckBoxMaintenanceMi0.IsChecked = false;
            }

            if (TextBoxShutdownMi1.Text.Trim () == "") {
                CheckBoxNoOverrideMi1.IsChecked = false;
                CheckBoxMaintenanceMi1.IsChecked = false;
            }

            if (TextBoxShutdownMi2.Text.Trim () == "") {
                CheckBoxNoOverrideMi2.IsChecked = false;
                CheckBoxMaintenanceMi2.IsChecked = false;
            }

            if (TextBoxShutdownDo0.Text.Trim () == "") {
                CheckBoxNoOverrideDo0.IsChecked = false;
                CheckBoxMaintenanceDo0.IsChecked = false;
            }

            if (TextBoxShutdownDo1.Text.Trim () == "") {
                CheckBoxNoOverrideDo1.IsChecked = false;
                CheckBoxMaintenanceDo1.IsChecked = false;
            }

            if (TextBoxShutdownDo2.Text.Trim () == "") {
                CheckBoxNoOverrideDo2.IsChecked = false;
                CheckBoxMaintenanceDo2.IsChecked = false;
            }

            if (TextBoxShutdownFr0.Text.Trim () == "") {
                CheckBoxNoOverrideFr0.IsChecked = false;
                CheckBoxMaintenanceFr0.IsChecked = false;
            }

            if (TextBoxShutdownFr1.Text.Trim () == "") {
                CheckBoxNoOverrideFr1.IsChecked = false;
                CheckBoxMaintenanceFr1.IsChecked = false;
            }

            if (TextBoxShutdownFr2.Text.Trim () == "") {
                CheckBoxNoOverrideFr2.IsChecked = false;
                CheckBoxMaintenanceFr2.IsChecked = false;
            }

            if (TextBoxShutdownSa0.Text.Trim () == "") {
                CheckBoxNoOverrideSa0.IsChecked = false;
                CheckBoxMaintenanceSa0.IsChecked = false;
            }

            if (TextBoxShutdownSa1.Text.Trim () == "") {
                CheckBoxNoOverrideSa1.IsChecked = false;
                CheckBoxMaintenanceSa1.IsChecked = false;
            }

            if (TextBoxShutdownSa2.Text.Trim () == "") {
                CheckBoxNoOverrideSa2.IsChecked = false;
                CheckBoxMaintenanceSa2.IsChecked = false;
            }

            if (TextBoxShutdownSo0.Text.Trim () == "") {
                CheckBoxNoOverrideSo0.IsChecked = false;
                CheckBoxMaintenanceSo0.IsChecked = false;
            }

            if (TextBoxShutdownSo1.Text.Trim () == "") {
                CheckBoxNoOverrideSo1.IsChecked = false;
                CheckBoxMaintenanceSo1.IsChecked = false;
            }

            if (TextBoxShutdownSo2.Text.Trim () == "") {
                CheckBoxNoOverrideSo2.IsChecked = false;
                CheckBoxMaintenanceSo2.IsChecked = false;
            }
        }

        /// <summary>
        /// A plain concatenation, not a digest, used only to detect edits. Different splits can
        /// give the same string: "1"+"23" equals "12"+"3".
        /// </summary>
        private void HibernateHashErmitteln() {
            gl_hibernate_hash = TextBoxShutdownMo0.Text.Trim() + TextBoxShutdownMo1.Text.Trim() + TextBoxShutdownMo2.Text.Trim() + TextBoxShutdownDi0.Text.Trim() + TextBoxShutdownDi1.Text.Trim() + TextBoxShutdownDi2.Text.Trim() + TextBoxShutdownMi0.Text.Trim() + TextBoxShutdownMi1.Text.Trim() + TextBoxShutdownMi2.Text.Trim() + TextBoxShutdownDo0.Text.Trim() + TextBoxShutdownDo1.Text.Trim() + TextBoxShutdownDo2.Text.Trim() + TextBoxShutdownFr0.Text.Trim() + TextBoxShutdownFr1.Text.Trim() + TextBoxShutdownFr2.Text.Trim() + TextBoxShutdownSa0.Text.Trim() + TextBoxShutdownSa1.Text.Trim() + TextBoxShutdownSa2.Text.Trim() + TextBoxShutdownSo0.Text.Trim() + TextBoxShutdownSo1.Text.Trim() + TextBoxShutdownSo2.Text.Trim();
            // Idle, delay and direct hibernation text are added without trimming. Checkbox ticks
            // and the action combo are not part of the snapshot, so changing only those raises no
            // save prompt.
            gl_hibernate_hash = gl_hibernate_hash + TextBoxHibernateIdle.Text + TextBoxHibernateDelay.Text + TextBoxDirectHibernation.Text;
        }

        private void WakeupHashErmitteln() {
            // The snapshot starts with the seven trimmed weekday times. Day ticks and the holiday
            // tick are not part of it.
            gl_wakeup_hash = TextBoxAufweckenMo.Text.Trim() + TextBoxAufweckenDi.Text.Trim() + TextBoxAufweckenMi.Text.Trim() + TextBoxAufweckenDo.Text.Trim() + TextBoxAufweckenFr.Text.Trim() + TextBoxAufweckenSa.Text.Trim() + TextBoxAufweckenSo.Text.Trim();
            gl_wakeup_hash = gl_wakeup_hash + TextBoxNoWakeupTagAm + TextBoxNoWakeupMonatAm + TextBoxNoWakeupJahrAm + TextBoxNoWakeupTagAb + TextBoxNoWakeupMonatAb + TextBoxNoWakeupJahrAb + TextBoxMacaddress;
        }

        /// <summary>
        /// Compares the current fields with the snapshot taken when the profile was shown, and
        /// offers to save if they differ.
        /// </summary>
        private void HashCheckHibernate() {

            if (gl_no_hashcheck_hibernate) return;

            // The snapshot is renewed before the comparison. After a No answer, the current fields
            // become the new baseline and the prompt does not come back for the same edits.
            string hash_alt = gl_hibernate_hash;
            HibernateHashErmitteln();

            if (hash_alt != gl_hibernate_hash) {
                string buf = " an " + LabelProfile.Content;
                // While offline the profile name is left out of the question, but Yes still tries
                // to save.
                if (!gl_online) buf = "";
                MessageBoxResult result = MessageBox.Show("Möchten Sie die" + buf + " durchgeführten Änderungen speichern?", "Änderungen speichern", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                // The save goes to the name in LabelProfile, which is the profile still displayed,
                // not the one just selected.
                if (result == MessageBoxResult.Yes) HibernateSpeichern(LabelProfile.Content.ToString());
            }
        }

        private void HashCheckWakeup() {

            if (gl_no_hashcheck_wakeup) return;

            string hash_alt         = gl_wakeup_hash;
            WakeupHashErmitteln ();

            if (hash_alt != gl_wakeup_hash) {
                MessageBoxResult result = MessageBox.Show("Möchten Sie die an " + LabelWakeupProfile.Content + " durchgeführten Änderungen speichern?" ,"Änderungen speichern",MessageBoxButton.YesNo ,MessageBoxImage.Exclamation);       
                // Saves under the wakeup profile name in the label, with the modal save dialog.
                if (result == MessageBoxResult.Yes) WakeupSpeichern(LabelWakeupProfile.Content.ToString(),"ProgressBar");
            }
        }

        /// <summary>
        /// Both tabs are checked for unsaved edits before the window closes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            HashCheckHibernate();
            HashCheckWakeup();
        }

        private void logg(string logtext) {

            DateTime                            mytime      = System.DateTime.Now;
            try {
                StreamWriter debuglog = new StreamWriter (owndir + "\\Debug.log", true, Encoding.Default);
                debuglog.WriteLine (mytime.ToShortDateString () + " " + mytime.ToLongTimeString () + "     " + logtext);
                debuglog.Close ();
            } 
            catch(Exception) {}
        }

        /// <summary>
        /// The images are switched before User_Click. User_Click switches them back if validation
        /// fails.
        /// </summary>
        private void ImageUser_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            SetUserButtonActive();
            User_Click();
        }

        /// <summary>
        /// The wakeup counterpart of the hibernate selection handler: validate, offer to save, then
        /// clear and show.
        /// </summary>
        private void ListBoxWakeupProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            string profilname = "";

            if (ListBoxWakeupProfiles.SelectedItems.Count > 0) {

                if (!PlausibilityCheck_Wakeup()) {
                    gl_no_hashcheck_wakeup = true;
                    gl_no_wakeup_pausibilitycheck = true;
                    ListBoxWakeupProfiles.SelectedIndex = Convert.ToInt16 (LabelSelectedWakeup.Content);
                    gl_no_wakeup_pausibilitycheck = false;
                    gl_no_hashcheck_wakeup = false;
                    return;
                }

                if (!gl_no_hashcheck_wakeup)            HashCheckWakeup();
                profilname = ((string) ListBoxWakeupProfiles.SelectedItems[0]);
                // The fields are cleared before reading, because the reader only ticks boxes and
                // never clears them.
                AlleWakeupFelderLoeschen();
                WakeupProfilEinlesenUndAnzeigen(profilname);
                LabelWakeupProfileAktualisieren(profilname);
                LabelWakeupProfile.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Resets every wakeup control to empty or unticked, including both radio buttons and the
        /// MAC field.
        /// </summary>
        private void AlleWakeupFelderLoeschen(){

            CheckBoxAufweckenMo.IsChecked             = false;
            CheckBoxAufweckenDi.IsChecked             = false;
            CheckBoxAufweckenMi.IsChecked             = false;
            CheckBoxAufweckenDo.IsChecked             = false;
            CheckBoxAufweckenFr.IsChecked             = false;
            CheckBoxAufweckenSa.IsChecked             = false;
            CheckBoxAufweckenSo.IsChecked             = false;

            TextBoxAufweckenMo.Text                   = "";
            TextBoxAufweckenDi.Text                   = "";
            TextBoxAufweckenMi.Text                   = "";
            TextBoxAufweckenDo.Text                   = "";
            TextBoxAufweckenFr.Text                   = "";
            TextBoxAufweckenSa.Text                   = "";
            TextBoxAufweckenSo.Text                   = "";

            CheckBoxAufweckenFeiertage.IsChecked      = false;
            CheckBoxWakeupException.IsChecked         = false;
            RadioButtonAufweckenAm.IsChecked          = false;
            RadioButtonAufweckenAb.IsChecked          = false;

            TextBoxNoWakeupTagAm.Text                 = "";
            TextBoxNoWakeupMonatAm.Text               = "";
            TextBoxNoWakeupJahrAm.Text                = "";
            TextBoxNoWakeupTagAb.Text                 = "";
            TextBoxNoWakeupMonatAb.Text               = "";
            TextBoxNoWakeupJahrAb.Text                = "";
            TextBoxNoWakeupTagAbAnzahl.Text           = "";
            TextBoxMacaddress.Text                    = "";
        }

        /// <summary>
        /// Marks the computer button as chosen. ImageHibernate, which opens the shutdown dialog, is
        /// enabled only for computer profiles.
        /// </summary>
        private void SetComputerButtonActive() {
            ImageUser.Visibility                      = Visibility.Visible;
            ImageUserChosen.Visibility                = Visibility.Hidden;
            ImageComputer.Visibility                  = Visibility.Hidden;
            ImageComputerChosen.Visibility            = Visibility.Visible;
            ImageHibernate.IsEnabled                  = true;
        }

        private void SetUserButtonActive() {
            ImageUser.Visibility                      = Visibility.Hidden;
            ImageUserChosen.Visibility                = Visibility.Visible;
            ImageComputer.Visibility                  = Visibility.Visible;
            ImageComputerChosen.Visibility            = Visibility.Hidden;
            ImageHibernate.IsEnabled                  = false;
        }

        private void ImageComputer_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            SetComputerButtonActive();
            Computer_Click();

        }

        private void ButtonLoeschenWakeup_Click(object sender, RoutedEventArgs e) {
        }

        private void ButtonNeuWakeup_Click(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Resets the same controls as AlleWakeupFelderLoeschen. The new-profile handler uses it
        /// before saving a blank wakeup profile.
        /// </summary>
        private void AlleWakeupHaekchenLoeschen() {

            CheckBoxAufweckenMo.IsChecked = false;
            CheckBoxAufweckenDi.IsChecked = false;
            CheckBoxAufweckenMi.IsChecked = false;
            CheckBoxAufweckenDo.IsChecked = false;
            CheckBoxAufweckenFr.IsChecked = false;
            CheckBoxAufweckenSa.IsChecked = false;
            CheckBoxAufweckenSo.IsChecked = false;
            
            TextBoxAufweckenMo.Text = "";
            TextBoxAufweckenDi.Text = "";
            TextBoxAufweckenMi.Text = "";
            TextBoxAufweckenDo.Text = "";
            TextBoxAufweckenFr.Text = "";
            TextBoxAufweckenSa.Text = "";
            TextBoxAufweckenSo.Text = "";
            
            CheckBoxAufweckenFeiertage.IsChecked = false;
            CheckBoxWakeupException.IsChecked = false;
            RadioButtonAufweckenAm.IsChecked = false;
            RadioButtonAufweckenAb.IsChecked = false;
            
            TextBoxNoWakeupTagAm.Text = "";
            TextBoxNoWakeupMonatAm.Text = "";
            TextBoxNoWakeupJahrAm.Text = "";
            TextBoxNoWakeupTagAb.Text = "";
            TextBoxNoWakeupMonatAb.Text = "";
            TextBoxNoWakeupJahrAb.Text = "";
            TextBoxNoWakeupTagAbAnzahl.Text = "";
            TextBoxMacaddress.Text = "";
        }

        /// <summary>
        /// Returns 0 for empty, non-numeric or out-of-range text instead of throwing.
        /// </summary>
        private int intParseSecure(string text) {
            try {
                int rc = int.Parse(text);
                return rc;
            }
            catch(Exception) {
                return 0;
            }
        }

        /// <summary>
        /// Reads the listing that the previous tick wrote to %TEMP%. That tick did not wait for
        /// cmd, so only the time between ticks lets it finish.
        /// </summary>
        private bool CheckDirShareOutput() {

            bool show_on_off = false;

            // Zeile aus DirShareOutput.txt einlesen
            // -------------------------------------
            string buf = "";
            // %TEMP% of the current user, the same folder CreateDirShareOutput writes to.
            string tempdir = System.Environment.ExpandEnvironmentVariables("%TEMP%");
            try {
                StreamReader reader = new StreamReader (tempdir + "\\DirShareOutput.txt", Encoding.Default);
                buf = reader.ReadToEnd ();
                reader.Close ();
            } 
            catch(Exception) {}

            // The share counts as online when its dir listing shows a Wakeup or Hibernate entry.
            // An unreadable or missing output file counts as offline.
            if (buf.ToLower ().Contains ("wakeup") || buf.ToLower ().Contains ("hibernate")) {
                show_on_off = true;
            }
            return show_on_off;
        }

        /// <summary>
        /// Starts "dir" on the share without waiting and redirects its output to a text file. The
        /// next tick reads that file.
        /// </summary>
        private void CreateDirShareOutput() {

            // The share path is placed inside double quotes on the cmd line. A quote inside the
            // path would end that quoting, so the listing is skipped.
            if (MaschinenStoppShare.Contains ("\"")) return;

            string path = System.Environment.ExpandEnvironmentVariables ("%TEMP%");
            string befehl = "cmd.exe";
            // For server S, this gives: /c dir "\\S\MaschinenStopp$" >"<TEMP>\DirShareOutput.txt".
            string argumente = "/c dir \"" + MaschinenStoppShare + "\" >\"" + path + "\\DirShareOutput.txt\"";

            StartProcess (befehl, argumente, false);
        }

        /// <summary>
        /// Runs a program with no window and no shell, and waits only when asked to. Start errors
        /// are swallowed, so a failed start leaves no output behind.
        /// </summary>
        public void StartProcess(string befehl, string argumente, bool wait) {
            try {
                Process myprocess                               = new Process();
                ProcessStartInfo myprocessstartinfo             = new ProcessStartInfo();
                myprocess.StartInfo                             = myprocessstartinfo;
                myprocessstartinfo.CreateNoWindow               = true;
                myprocessstartinfo.UseShellExecute              = false;
                myprocessstartinfo.FileName                     = befehl;
                myprocessstartinfo.WindowStyle                  = ProcessWindowStyle.Normal;
                myprocessstartinfo.Arguments                    = argumente;
                myprocess.Start ();
                if (wait) myprocess.WaitForExit();
                myprocess.Close();
            }
            catch(Exception) {}
        }

        /// <summary>
        /// Creates the default AllComputers profile when it is missing, so the list always has the
        /// entry that ProfilAnzeigen shows first.
        /// </summary>
        private void CheckForAllComputersProfile() {
            try {
                // With the share missing, creating the writer throws, and the error is swallowed
                // without a message.
                if (!File.Exists (MaschinenStoppShare + "\\Hibernate\\AllComputers.profile")) {
                    StreamWriter sw = new StreamWriter (MaschinenStoppShare + "\\Hibernate\\AllComputers.profile");
                    sw.WriteLine ("action=hibernate");
                    sw.WriteLine ("idletime=60");
                    sw.WriteLine ("delay=30");
                    sw.WriteLine ("directhibernation=-1");
                    sw.WriteLine ("mon0=07:00-17:00");
                    sw.WriteLine ("mon1=");
                    sw.WriteLine ("mon2=");
                    sw.WriteLine ("tue0=07:00-17:00");
                    sw.WriteLine ("tue1=");
                    sw.WriteLine ("tue2=");
                    sw.WriteLine ("wed0=07:00-17:00");
                    sw.WriteLine ("wed1=");
                    sw.WriteLine ("wed2=");
                    sw.WriteLine ("thu0=07:00-17:00");
                    sw.WriteLine ("thu1");
                    sw.WriteLine ("thu2");
                    sw.WriteLine ("fri0=07:00-15:00");
                    sw.WriteLine ("fri1");
                    sw.WriteLine ("fri2");
                    sw.WriteLine ("sat0");
                    sw.WriteLine ("sat1");
                    sw.WriteLine ("sat2");
                    sw.WriteLine ("sun0");
                    sw.WriteLine ("sun1");
                    sw.WriteLine ("sun2");
                    sw.WriteLine ("checksum=929541");
                    sw.Close ();
                    // The message appears only after the file has been written and closed.
                    msg ("Profil 'AllComputers' war nicht vorhanden und wurde angelegt.");
                }
            }
            catch(Exception) {}
        }
        /// <summary>
        /// Rereads the profiles behind a modal notice and shows again the entry that was selected.
        /// If nothing was selected, the empty name matches no profile.
        /// </summary>
        private void ImageRefreshHibernate_MouseUp(object sender, MouseButtonEventArgs e) {
            string selectedItem = "";
            if (ListBoxProfiles.SelectedItems.Count > 0) selectedItem = (string)ListBoxProfiles.SelectedItems [0];
            SaveDlgBox saveDlgBox = new SaveDlgBox ("fast");
            saveDlgBox.LabelText.Content = "Profile werden neu eingelesen...";
            saveDlgBox.Title = "Aktualisieren";
            saveDlgBox.ShowDialog ();
            AlleProfileEinlesen (gl_profiltyp);
            if (ListBoxProfiles.Items.Count > 0) ProfilAnzeigen (selectedItem);
            ListBoxProfiles.Focus ();
        }

        private void ImageHelpHibernate_MouseUp(object sender, MouseButtonEventArgs e) {
            // hh.exe opens the named topic inside the compiled help file in the program folder,
            // using the mk:@MSITStore form.
            System.Diagnostics.Process.Start ("hh.exe", "mk:@MSITStore:" + owndir + "\\MaschinenStoppAdmin.chm::/Herunterfahren.htm");
        }

        private void ImageHelpWakeup_MouseUp(object sender, MouseButtonEventArgs e) {
            System.Diagnostics.Process.Start ("hh.exe", "mk:@MSITStore:" + owndir + "\\MaschinenStoppAdmin.chm::/Aufwecken.htm");

        }

        /// <summary>
        /// Rereads the wakeup list and selects the previous entry again by name. The reload clears
        /// the selection, so the selection is taken first.
        /// </summary>
        private void ImageRefreshWakeup_MouseUp(object sender, MouseButtonEventArgs e) {
            string selectedItem = "";
            SaveDlgBox saveDlgBox = new SaveDlgBox ("fast");
            saveDlgBox.LabelText.Content="Profile werden neu eingelesen...";
            saveDlgBox.Title="Aktualisieren";
            saveDlgBox.ShowDialog ();
            if (ListBoxWakeupProfiles.SelectedItems.Count > 0) selectedItem = ListBoxWakeupProfiles.SelectedItem.ToString ();
            AlleWakeupProfileAuflisten();
            if(selectedItem != "") {
                for (int i = 0; i < ListBoxWakeupProfiles.Items.Count; i++) {
                    // Selecting by index raises SelectionChanged, which reads and shows the
                    // profile.
                    if (ListBoxWakeupProfiles.Items[i].ToString() == selectedItem) ListBoxWakeupProfiles.SelectedIndex = i;
                    ListBoxWakeupProfiles.Focus ();

                }
            }
            LabelAnzahlWakeupAktualisieren();
        }

        private void ImageNeuHibernate_MouseUp(object sender, MouseButtonEventArgs e) {
        }

        /// <summary>
        /// Deletes the selected hibernate profile after a confirmation, refusing AllComputers, and
        /// then reloads the list and moves the selection up by one.
        /// </summary>
        private void ImageLoeschenHibernate_MouseUp(object sender, MouseButtonEventArgs e) {
            string profilname = "";
            string profiledir = "";

            if (gl_profiltyp == "Computer") profiledir = MaschinenStoppShare + "\\Hibernate";
            if (gl_profiltyp == "User")     profiledir = MaschinenStoppShare + "\\Hibernate\\Users";

            if (ListBoxProfiles.SelectedItems.Count > 0) {
                profilname = ((string) ListBoxProfiles.SelectedItems[0]);
                // AllComputers cannot be deleted. The constructor and Computer_Click show it by
                // name.
                if (profilname == "AllComputers") {
                    msg ("Das Profil 'AllComputers' kann nicht gelöscht werden.");
                    ListBoxProfiles.Focus ();
                    return;
                }
                // The dialog's default button is No, so pressing Enter keeps the profile.
                MessageBoxResult result = MessageBox.Show ("Soll das Profil '" + profilname + "' wirklich gelöscht werden?", "Profil löschen", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (result == MessageBoxResult.No) {
                    ListBoxProfiles.Focus ();
                    return;
                }
                // The file is replaced by a "<deleted>" marker with a checksum instead of just
                // being removed. It has no action line, so the list reload hides it.
                string checksum = CalculateChecksum(profilname.ToLower()+"<deleted>");
                try {
                    // The old file is removed, then a marker of the same name is written, which
                    // the reload leaves out of the list.
                    File.Delete(profiledir + "\\" + profilname + ".profile");
                    StreamWriter sw = new StreamWriter(profiledir + "\\" + profilname + ".profile");
                        sw.WriteLine("<deleted>");
                        sw.WriteLine("checksum="+checksum);
                    sw.Close();
                } 
                catch(Exception) {}
                int handle = ListBoxProfiles.SelectedIndex;
                AlleProfileEinlesen(gl_profiltyp);
                // After a delete, the entry above the deleted one is selected, or the first entry
                // if the top one was deleted.
                if (handle > 0) ListBoxProfiles.SelectedIndex = handle - 1;
                else ListBoxProfiles.SelectedIndex = 0;
            }
            ListBoxProfiles.Focus ();
        }

        /// <summary>
        /// Creates a hibernate profile with the name typed in the dialog, either from default
        /// values or as a copy of the chosen template, then reloads the list and selects the new
        /// entry. The save prompt stays off for the whole process.
        /// </summary>
        private void ImageNeuHibernate_MouseUp_1(object sender, MouseButtonEventArgs e) {

            int i, j;
            string added_entry;
            string profiledir = "";

            if (gl_profiltyp == "Computer") profiledir = MaschinenStoppShare + "\\Hibernate";
            if (gl_profiltyp == "User")     profiledir = MaschinenStoppShare + "\\Hibernate\\Users";

            gl_no_hashcheck_hibernate = true;
            NewProfileDlgBox newprofiledlgbox = new NewProfileDlgBox(MaschinenStoppShare,profiledir);
            newprofiledlgbox.ShowDialog();
            if (newprofiledlgbox.DialogResult.HasValue && newprofiledlgbox.DialogResult.Value) {
                if (newprofiledlgbox.TextBoxNewProfile.Text.Trim () != "") {
                    // The name is added to the list at once, and the reload below then replaces
                    // the list from the files.
                    ListBoxProfiles.Items.Add (newprofiledlgbox.TextBoxNewProfile.Text);
                    // Without a template, the fields are filled with defaults and saved under the
                    // new name without the save dialog: idle 30, delay 15, and 07:00-16:00 on
                    // Monday to Friday.
                    if (newprofiledlgbox.ComboBoxTemplate.Text == "") {

                        // WEnn kein Template ausgewählt wurde, dann das Default-Profil
                        // mit reinrasseln.
                        // --------------------------------------------
                        AlleHaekchenLoeschen();
                        TextBoxHibernateIdle.Text       = "30";
                        TextBoxHibernateDelay.Text      = "15";
                        TextBoxShutdownMo0.Text         = "07:00-16:00";
                        TextBoxShutdownDi0.Text         = "07:00-16:00";
                        TextBoxShutdownMi0.Text         = "07:00-16:00";
                        TextBoxShutdownDo0.Text         = "07:00-16:00";
                        TextBoxShutdownFr0.Text         = "07:00-16:00";
                        TextBoxShutdownSa0.Text         = "";
                        TextBoxShutdownSo0.Text         = "";
                        TextBoxShutdownMo1.Text         = "";
                        TextBoxShutdownDi1.Text         = "";
                        TextBoxShutdownMi1.Text         = "";
                        TextBoxShutdownDo1.Text         = "";
                        TextBoxShutdownFr1.Text         = "";
                        TextBoxShutdownSa1.Text         = "";
                        TextBoxShutdownSo1.Text         = "";
                        TextBoxShutdownMo2.Text         = "";
                        TextBoxShutdownDi2.Text         = "";
                        TextBoxShutdownMi2.Text         = "";
                        TextBoxShutdownDo2.Text         = "";
                        TextBoxShutdownFr2.Text         = "";
                        TextBoxShutdownSa2.Text         = "";
                        TextBoxShutdownSo2.Text         = "";
                        // ProfilSpeichern validates these values first. The defaults pass, as long
                        // as direct hibernation is not ticked with invalid text.
                        ProfilSpeichern(newprofiledlgbox.TextBoxNewProfile.Text,"NoProgressBar");
                    }
                    else {
                        try {
                            // Wenn ein Template ausgewählt wurde, dann dieses Profil kopieren.
                            // ----------------------------------------------------------------
                            File.Copy (profiledir + "\\" + newprofiledlgbox.ComboBoxTemplate.Text + ".profile", profiledir + "\\" + newprofiledlgbox.TextBoxNewProfile.Text + ".profile",true);
                            RecalculateChecksum (profiledir + "\\" + newprofiledlgbox.TextBoxNewProfile.Text + ".profile", newprofiledlgbox.TextBoxNewProfile.Text);
                        } 
                        catch(Exception) {}
                    }
                    // The reload picks up the new file. Its entry appears only if the file has an
                    // action line.
                    AlleProfileEinlesen(gl_profiltyp);

                    // Markierung auf das aktuelle Profil setzen.
                    // Über SelectedIndex, damit der EventHandler 'ListBoxProfiles_SelectionChanged' 
                    // mit aufgerufen wird.
                    // -----------------------------------------
                    j                    = ListBoxProfiles.Items.Count;
                    for (i = 0; i < j; i++) {
                        added_entry      = (string)ListBoxProfiles.Items[i];
                        if (added_entry == newprofiledlgbox.TextBoxNewProfile.Text) ListBoxProfiles.SelectedIndex = i;
                    }
                }
            }
            ListBoxProfiles.Focus ();
            // A fresh snapshot is taken from the fields now shown, so the new profile starts
            // without unsaved edits.
            HibernateHashErmitteln();
            gl_no_hashcheck_hibernate = false;
        }

        /// <summary>
        /// Creates a wakeup profile, blank or copied from a template, then refreshes the list and
        /// selects the new entry.
        /// </summary>
        private void ImageNeuWakeup_MouseUp(object sender, MouseButtonEventArgs e) {

            int i, j;
            string added_entry;
            string profiledir = "";


            profiledir = MaschinenStoppShare + "\\Wakeup";

            MaschinenStoppAdminGui.NewWakeupProfileDlgBox newprofiledlgbox      = new MaschinenStoppAdminGui.NewWakeupProfileDlgBox(MaschinenStoppShare,profiledir);
            newprofiledlgbox.ShowDialog();
            if (newprofiledlgbox.DialogResult.HasValue && newprofiledlgbox.DialogResult.Value) {
                if(newprofiledlgbox.TextBoxNewProfile.Text.Trim() != "") {
                    ListBoxWakeupProfiles.Items.Add(newprofiledlgbox.TextBoxNewProfile.Text);		

                    if(newprofiledlgbox.ComboBoxTemplate.Text == "") {
                    
                        // Wenn kein Template ausgewählt wurde, dann das Default-Profil
                        // mit reinrasseln.
                        // --------------------------------------------
                        AlleWakeupHaekchenLoeschen();
                        // The cleared fields are saved: every day as "/0", no MAC address and the
                        // exception "<undefined>". Empty times pass validation.
                        WakeupSpeichern(newprofiledlgbox.TextBoxNewProfile.Text, "NoProgressBar");
                    }

                    else {
                        try {
                            // Wenn ein Template ausgewählt wurde, dann dieses Profil kopieren.
                            // ----------------------------------------------------------------
                            File.Copy(profiledir + "\\" + newprofiledlgbox.ComboBoxTemplate.Text + ".cfg",profiledir + "\\" +  newprofiledlgbox.TextBoxNewProfile.Text + ".cfg",true);
                            RecalculateChecksum(profiledir + "\\" +  newprofiledlgbox.TextBoxNewProfile.Text + ".cfg",newprofiledlgbox.TextBoxNewProfile.Text);
                        }
                        catch(Exception) {}
                    }
                    AlleWakeupProfileAuflisten();

                    // Markierung auf das aktuelle Profil setzen.
                    // Über SelectedIndex, damit der EventHandler 'ListBoxWakeupProfiles_SelectionChanged' 
                    // mit aufgerufen wird.
                    // -----------------------------------------
                    j                    = ListBoxWakeupProfiles.Items.Count;
                    for (i = 0; i < j; i++) {
                        added_entry = (string)ListBoxWakeupProfiles.Items[i];
                        if (added_entry == newprofiledlgbox.TextBoxNewProfile.Text) ListBoxWakeupProfiles.SelectedIndex = i;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the selected wakeup cfg after a confirmation. Unlike hibernate profiles, the
        /// file is removed outright and no marker is written.
        /// </summary>
        private void ImageLoeschenWakeup_MouseUp(object sender, MouseButtonEventArgs e) {
            string profilname="";
            string profiledir="";

            profiledir=MaschinenStoppShare + "\\Wakeup";

            if (ListBoxWakeupProfiles.SelectedItems.Count>0) {                
                profilname=((string) ListBoxWakeupProfiles.SelectedItems[0]);
                MessageBoxResult result = MessageBox.Show("Soll das Profil '" + profilname + "' wirklich gelöscht werden?","Profil löschen",MessageBoxButton.YesNo,MessageBoxImage.Question,MessageBoxResult.No);
                if(result==MessageBoxResult.No) {
                    ListBoxWakeupProfiles.Focus();
                    return;
                }

                try {
                    File.Delete(profiledir + "\\" + profilname + ".cfg");
                }
                catch(Exception) {}
                int handle=ListBoxWakeupProfiles.SelectedIndex;
                // The reload drops the deleted name, and the selection then moves to the entry
                // above it.
                AlleWakeupProfileAuflisten();
                // After a delete, the entry above the deleted one is selected, or the first entry
                // if the top one was deleted.
                if(handle>0) ListBoxWakeupProfiles.SelectedIndex=handle-1;
                else ListBoxWakeupProfiles.SelectedIndex=0;
            }
            ListBoxWakeupProfiles.Focus();
        }


        /// <summary>
        /// Sends a wake packet for the computer named in the dialog. The name is resolved to an IP
        /// address, the broadcast address is calculated from that address and the subnet mask, and
        /// wol.exe is run followed by a continuous ping.
        /// </summary>
        private void ImageWakeup_MouseUp(object sender, MouseButtonEventArgs e) {

            MaschinenStoppAdminGui.WakeupDlgBox wakeupDlgBox = new MaschinenStoppAdminGui.WakeupDlgBox();
            wakeupDlgBox.TextBoxComputer.Text = LabelWakeupProfile.Content.ToString ();
            wakeupDlgBox.TextBoxMac.Text = TextBoxMacaddress.Text;
            wakeupDlgBox.TextBoxSubnetmask.Text = SubnetMask;
            wakeupDlgBox.ShowDialog ();
            if (wakeupDlgBox.DialogResult.HasValue && wakeupDlgBox.DialogResult.Value) {
                // Both values are checked against these patterns before they are placed on the
                // cmd.exe line below.
                if (!Regex.IsMatch (wakeupDlgBox.TextBoxMac.Text, "^[0-9A-Fa-f:.-]+$") || !Regex.IsMatch (wakeupDlgBox.TextBoxComputer.Text, "^[\\w.-]+$")) {
                    msg ("Ungültiger Computername oder ungültige MAC-Adresse.");
                    return;
                }
                string ip = Hostname_zu_IP (wakeupDlgBox.TextBoxComputer.Text);
                string ipbroadcast = Broadcastadresse_Ermitteln(ip, wakeupDlgBox.TextBoxSubnetmask.Text);
                try {
                    Process myprocess = new Process ();
                    ProcessStartInfo myprocessstartinfo = new ProcessStartInfo ();
                    myprocess.StartInfo = myprocessstartinfo;
                    // The console window is shown so that the user can watch the ping output.
                    myprocessstartinfo.CreateNoWindow = false;
                    myprocessstartinfo.UseShellExecute = false;
                    myprocessstartinfo.FileName = "cmd.exe";
                    myprocessstartinfo.WindowStyle = ProcessWindowStyle.Normal;
                    // The wol output is filtered for its status line. A continuous ping then shows
                    // when the machine answers.
                    myprocessstartinfo.Arguments = "/c (\"" + owndir + "\\wol.exe\" " + wakeupDlgBox.TextBoxMac.Text + " " + ipbroadcast + ") |find \"Wecke\"  & ping.exe -t " + wakeupDlgBox.TextBoxComputer.Text ;
                    myprocess.Start ();
                    myprocess.Close ();
                }
                catch(Exception) {}
            } 
        }

        private string Hostname_zu_IP (string Hostname) {
            string          IPAddress = "0.0.0.0";
            try {
                System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostEntry (Hostname);
                IPAddress = ipEntry.AddressList [0].ToString ();
            }
            catch (Exception) {}
            return IPAddress;
        }




        /// <summary>
        /// Each byte of the IP address is ORed with the inverted mask byte. For a mask byte of 240
        /// the inverse is 15, and an IP byte of 37 gives 37 | 15 = 47. A mask byte of 255 leaves
        /// the IP byte unchanged.
        /// </summary>
        private string Broadcastadresse_Ermitteln(string ip_address, string subnet_mask){

            try {
                string byte0   = GetByte(subnet_mask,1); // Von der Subnetmask
                string byte1   = GetByte(subnet_mask,2); // wird jedesmal eine
                string byte2   = GetByte(subnet_mask,3); // der 4 Bytes ausgewählt
                string byte3   = GetByte(subnet_mask,4); // und auf byte0 bis byte3 geschrieben

                int by0        = int.Parse(byte0);       // Zahlenwerte der Subnetmask
                int by1        = int.Parse(byte1);
                int by2        = int.Parse(byte2);
                int by3        = int.Parse(byte3);

                int clearmask0 = by0 ^ 255;              // Die Subnetmask wird per XOR mit 255
                int clearmask1 = by1 ^ 255;              // invertiert und dient zur Berechnung
                int clearmask2 = by2 ^ 255;              // der Broadcast-Adresse
                int clearmask3 = by3 ^ 255;              // ----------------------------------------

                int ip_value   = 0;

                ip_value       = int.Parse(GetByte(ip_address,1));
                int result0    = ip_value | clearmask0;  // IP-Adresse mit der invertierten Maske verodern
                ip_value       = int.Parse(GetByte(ip_address,2));
                int result1    = ip_value | clearmask1;
                ip_value       = int.Parse(GetByte(ip_address,3));
                int result2    = ip_value | clearmask2;
                ip_value       = int.Parse(GetByte(ip_address,4));
                int result3    = ip_value | clearmask3;

                string erg     = result0.ToString() + "." + result1.ToString() + "." + result2.ToString() + "." + result3.ToString();                

                return erg;
            }
            catch(Exception) {
                return "0.0.0.0";
            }
        }

        /// <summary>
        /// Returns part n (1 to 4) of a dotted string. For "a.b.c.d" with n = 2 it returns "b". A
        /// string that does not have exactly three dots, or an n outside 1 to 4, gives "".
        /// </summary>
        private string GetByte(string ip_address, int byte_nr){

            // byte_nr: 1 bis 4

            if(byte_nr<1 || byte_nr>4) return "";

            int    anzahlpunkte  = 0;

            foreach(char ch in ip_address) if(ch == '.') anzahlpunkte++;
            if(anzahlpunkte!=3)    return "";

            string[] erg;
            erg     = ip_address.Split('.');

            return erg[byte_nr-1];
        }

        /// <summary>
        /// Offers a shutdown for the shown profile, using the profile name as the computer name.
        /// </summary>
        private void ImageHibernate_MouseUp(object sender, MouseButtonEventArgs e) {

            // AllComputers is a default profile, not a machine name, so no shutdown is offered for
            // it.
            if (LabelProfile.Content.ToString ().ToLower () == "allcomputers") {
                msg ("Bei 'AllComputers' handelt es sich nicht um einen Computer, der heruntergefahren werden kann.");
                return;
            }

            // The name is passed to the dialog both in its constructor and in its text box.
            MaschinenStoppAdminGui.ShutdownDlgBox shutdownDlgBox = new MaschinenStoppAdminGui.ShutdownDlgBox(LabelProfile.Content.ToString ());
            shutdownDlgBox.TextBoxComputer.Text = LabelProfile.Content.ToString ();
            shutdownDlgBox.ShowDialog ();
        }

        /// <summary>
        /// The count shows the number of list entries, so it is correct only after the list has
        /// been refreshed.
        /// </summary>
        private void LabelAnzahlWakeupAktualisieren() {
            LabelAnzahlWakeupProfile.Content=ListBoxWakeupProfiles.Items.Count.ToString() + " Profil(e)";
        }

        private void LabelAnzahlHibernateAktualisieren() {
            LabelAnzahlHibernateProfile.Content=ListBoxProfiles.Items.Count.ToString() + " Profil(e)";
        }


    }
}
