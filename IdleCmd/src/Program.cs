/*
 * Measures how long the session has had no keyboard or mouse input and, run repeatedly, turns that
 * into a count of files in a counter folder next to the executable. A check with more than 60 idle
 * seconds adds one file, and any check with 60 seconds or less empties the folder, so the count
 * tracks consecutive idle checks. Once the count passes the idletime argument, it writes
 * Hibernate.flag and fills a countdown folder. It then either starts the shutdown GUI through
 * cmd.exe or shows a msg.exe popup and waits for the answer. All paths hang off owndir, which Main
 * sets before any helper runs, and the helpers swallow every exception.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Reflection;
using System.Security.Principal;

namespace IdleCmd
{
    class Program
    {
        public static class User32Interop
        {
            [DllImport("user32.dll", SetLastError = true)]
            static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

            /// <summary>
            /// Gets the time since the last input by subtracting the tick count stored at that
            /// input from the current tick count, both as uint. Unchecked arithmetic keeps the
            /// difference right across the 32-bit wrap: with the current count at 100 and dwTime at
            /// 4294967200, the result is 196 ms.
            /// </summary>
            public static TimeSpan GetLastInput()
            {
                var plii = new LASTINPUTINFO();
                // GetLastInputInfo needs cbSize set to the struct size before the call, or the
                // call fails.
                plii.cbSize = (uint)Marshal.SizeOf(plii);

                // On failure a Win32Exception carrying the last error is thrown; Main does not
                // catch it, so the run ends before any file is touched.
                if (GetLastInputInfo(ref plii))
                    return TimeSpan.FromMilliseconds(unchecked((uint)Environment.TickCount - plii.dwTime));
                else
                    throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            /// <summary>
            /// The field order and types follow the native struct: two 32-bit unsigned values, size
            /// first.
            /// </summary>
            private struct LASTINPUTINFO
            {
                public uint cbSize;
                /// <summary>
                /// Tick count of the last input event, filled in by the API.
                /// </summary>
                public uint dwTime;
            }
        }
        /// <summary>
        /// Folder of the executable, with no trailing separator; every path appends a leading
        /// backslash to it.
        /// </summary>
        static string owndir = "";
        static string argument1 = "";
        static string argument2 = "";
        static string argument3 = "";
        static string argument4 = "";
        static string argument5 = "";
        static string argument6 = "";
        /// <summary>
        /// Counter-file threshold from args[1]; values of 2 or less, such as -1, never trigger an
        /// action.
        /// </summary>
        static int idletime = 30;
        /// <summary>
        /// From args[2]; it is used as the number of countdown files and as minutes in the msg.exe
        /// popup.
        /// </summary>
        static int delay = 30;
        /// <summary>
        /// 1 by default, 2 for "full", 3 for "debug"; higher levels add log lines.
        /// </summary>
        static int loglevel = 1;
        /// <summary>
        /// Local time at which the msg.exe popup was shown; MsgAusblendezeitSpeichern and Main
        /// measure the answer time from it.
        /// </summary>
        static DateTime MsgEinblendezeit;

        static void Main(string[] args)
        {
            var idleTime = User32Interop.GetLastInput();
            double SecondsIdle = idleTime.TotalSeconds;
            // The culture-formatted value may hold a fraction; it is cut to whole seconds further
            // down.
            string idle = SecondsIdle.ToString();

            string ownpath;
            ownpath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            owndir = "";
            // If no separator is found, owndir stays empty and every path becomes root-relative,
            // such as \counter.
            int pos1 = ownpath.LastIndexOf(Path.DirectorySeparatorChar);
            if (pos1 > -1)
            {
                owndir = ownpath.Substring(0, pos1);
            }
            string counterdir = owndir + @"\counter";
            string Username = WindowsIdentity.GetCurrent().Name;
            string Username2 = Environment.UserName;
            if (args.Length > 0)
            {
                argument1 = args[0];
            }
            if (args.Length > 1)
            {
                argument2 = args[1];
                // Int32.Parse throws on text that is not a number, and Main does not catch it, so
                // the run stops here.
                idletime = Int32.Parse(argument2.Trim());
            }
            if (args.Length > 2)
            {
                argument3 = args[2];
                delay = Int32.Parse(argument3.Trim());
            }
            if (args.Length > 3)
            {
                argument4 = args[3];
            }
            if (args.Length > 4)
            {
                argument5 = args[4];
            }
            if (args.Length > 5)
            {
                argument6 = args[5];
                // Any other value leaves loglevel at 1.
                if (argument6.Trim() == "full") loglevel = 2;
                if (argument6.Trim() == "debug") loglevel = 3;
            }
            if ((argument1 == "runfromgui") && (loglevel > 1))
            {
                logg("ShutdownGui ist gestartet");
            }
            if (loglevel > 2)
            {
                // Reached only with six arguments, because loglevel 3 can only come from args[5],
                // so indexing args[0] to args[5] stays in range.
                logg("Uebergebene Argumente: " +  "args[0](fromservice/fromgui) = " + args[0] + " "
                    + "args[1](idletime) = " + args[1] + " "
                    + "args[2](delay) = " + args[2] + " "
                    + "args[3](action) = " + args[3] + " "
                    + "args[4](StartedMode) = " + args[4] + " "
                    + "args[5](loglevel) = " + args[5]);
            }

            // The file name is the culture-formatted time with blanks, dots, colons and slashes
            // removed. It is unique per second, so two runs within one second overwrite the same
            // counter file.
            string datestring = DateTime.Now.ToString();
            datestring = datestring.Replace(" ", "");
            datestring = datestring.Replace(".", "");
            datestring = datestring.Replace(":", "");
            datestring = datestring.Replace("/", "");


            if ((argument1 == "runfromservice") || (loglevel > 1))
            {
               
                logg("MaschinenStoppIdleCmd wird ausgefuehrt fuer Benutzer " + Username);
            }


            // The result is used only for logging.
            bool explorerstarted = CheckExplorerExe();
            if (loglevel > 1)
            {
                logg("ExplorerStarted: " + explorerstarted.ToString());
                if (explorerstarted == true)
                {
                    // The extra line is logged only when the identity name contains both
                    // substrings, compared in lower case.
                    if ((Username.ToLower().Contains("nt-")) && (Username.ToLower().Contains(@"\system")))
                    logg("Explorer ist gestartet, User ist " + Username + ", vermutlich ist der Rechner im gesperrten Zustand aus dem Ruhezustand hochgefahren");
                }
            }

            

            // Cuts the fraction for either decimal separator, so "125,734" and "125.734" both
            // become "125".
            int poscomma = idle.IndexOf(",");
            if (poscomma > -1)
            {
                idle = idle.Substring(0, poscomma);
            }
            int pospoint = idle.IndexOf(".");
            if (pospoint > -1)
            {
                idle = idle.Substring(0, pospoint);
            }
            // Runs started from the GUI never add a counter. A short idle time clears all
            // counters, so any activity restarts the count.
            if (SecondsIdle > 60)
            {
                if (argument1 != "runfromgui")
                {
                    try
                    {
                        // One file per second; a write failure, such as a missing counter folder,
                        // is ignored and adds no count.
                        StreamWriter sw = new StreamWriter(owndir + @"\counter\MaschinenStopp" + datestring + ".txt", false, Encoding.Default);
                        sw.WriteLine(idle);
                        sw.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            else
            {
                AlleCounterDateienLoeschen();
            }

            if (Username2.ToLower() != "system")
            {
                // Records the last non-SYSTEM user in temp\LastUser.txt.
                TextdateiErzeugen(owndir + @"\temp\LastUser.txt", Username2);
            }

            try
            {
                DirectoryInfo di = new DirectoryInfo(counterdir);
                // GetFiles throws if the counter folder is missing. The outer catch then skips the
                // whole decision, but StartedMode_logg still runs.
                int iCountCounterFiles = di.GetFiles().Length;

                if ((argument1 == "runfromservice") || (loglevel > 1) )
                {
                    logg("Anzahl Counter-Dateien: " + iCountCounterFiles.ToString() + "   Idle-Sekunden: " + idle + "   Idletime: " + idletime.ToString());
                }
                if ((loglevel > 1) && (idletime == -1))
                {
                    logg("Idletime = -1 --> keine Aktion");
                }
                // With idletime 30, the 30th counter file triggers the action, since 30 > 29. A
                // threshold of 2 or less takes the else branch and removes the flag.
                if ((idletime > 2) && (iCountCounterFiles > (idletime - 1)))
                {
                    // An existing Hibernate.flag means the action is already under way, so this
                    // run neither restarts the countdown nor deletes the flag.
                    if (!File.Exists(owndir + @"\Commands\Hibernate.flag"))
                    {
                        // Any running GUI is ended first so only the instance started below
                        // remains.
                        KillGuiProcess();
                        logg("Erzeuge Hibernate.flag...");
                        TextdateiErzeugen(owndir + @"\Commands\Hibernate.flag", "");

                        // The folder is emptied first, so exactly delay files remain, named
                        // countdown0 to countdown{delay-1}.
                        AlleDateienInVerzeichnisLoeschen(owndir + @"\countdown");
                        for (int iCnt = 0; iCnt < delay; iCnt++) // erzeuge countdown Dateien
                        {
                            TextdateiErzeugen(owndir + @"\countdown\countdown" + iCnt.ToString() + ".txt", " ");
                        }


                        if (Username2.ToLower() != "system") // in diesem Fall darf die GUI (= MaschinenStoppShutdownGui.exe) nicht angezeigt werden
                        {
                            logg("Zeige Hinweis fuer Anwender...");
                            try
                            {
                                Process p;
                                p = new Process();
                                p.StartInfo = new ProcessStartInfo();
                                p.StartInfo.CreateNoWindow = true;
                                p.StartInfo.UseShellExecute = false;
                                p.StartInfo.FileName = "cmd.exe";
                                p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                                // Passes idletime, delay and argument4 to the GUI; the quotes keep
                                // a path with spaces as one token for cmd /c.
                                p.StartInfo.Arguments = "/c " + "\"" + owndir + "\\MaschinenStoppShutdownGui.exe\" " + idletime.ToString() + " " + delay.ToString() + " " + argument4;
                                p.Start();
                                // Close only releases the handle; the GUI keeps running and this
                                // run does not wait for it.
                                p.Close();
                            }
                            catch (Exception e)
                            {
                            }
                            if (loglevel > 1)
                            {
                                logg("Starte ---> cmd /c \"" + owndir + "\\MaschinenStoppShutdownGui.exe\" " + idletime.ToString() + " " + delay.ToString() + " " + argument4);
                            }
                        }
                        else  // nur MSG.exe starten
                        {
                            // Reads the action from the profile only on this branch, because the
                            // GUI branch passes argument4 instead.
                            string actionToDo = GetEffectiveValue("action");
                            logg("Nur MSG-Nachricht fuer Anwender, da Username = " + Username + " --> in " + delay.ToString() + " Minuten: " + actionToDo);

                            // Jetzt den Zeitpunkt speichern wann das MSG-Popup erzeugt wird, damit wir mit dem Zeitpunkt der Bestaetigung des Popups die Zeitdifferenz ermitteln koennen
                            MsgEinblendezeitSpeichern();

                            DateTime nowtime = DateTime.Now;
                            string strUhr = "";
                            // Example: delay 30 gives 1800 s. The popup closes itself after 1795
                            // s, and an answer counts as an acknowledgement only if it comes in
                            // under 1794 s.
                            int intDelaySeconds = delay * 60;
                            int intMsgTimeSeconds = intDelaySeconds - 5;
                            // One second below the popup timeout, so a popup that closes by
                            // timeout is never taken as acknowledged.
                            int intAckSeconds = intDelaySeconds - 6;
                            // Stays false if msg.exe cannot be started: no message, no acknowledgement.
                            bool msgGezeigt = false;
                            try
                            {
                                nowtime = nowtime.AddSeconds(intDelaySeconds);
                                strUhr = nowtime.ToString();
                                // Keeps only hours and minutes of the target time: the part after
                                // the first blank, cut at the last colon, so 14:35:10 becomes
                                // 14:35.
                                int posblank = strUhr.IndexOf(" ");
                                if (posblank > -1)
                                {
                                    strUhr = strUhr.Substring(posblank + 1);
                                }
                                posblank = strUhr.LastIndexOf(":");
                                if (posblank > -1)
                                {
                                    strUhr = strUhr.Substring(0, posblank);
                                }

                                // Hibernate text is the default. Matches are case-insensitive, and
                                // if both words appear, "shutdown" wins because it is checked
                                // last.
                                string actionString = "in den Ruhezustand gefahren.";
                                if (actionToDo.ToLower().Contains("standby")) actionString = "in den Standby-Modus versetzt.";
                                if (actionToDo.ToLower().Contains("shutdown")) actionString = "heruntergefahren.";

                                Process p2;
                                p2 = new Process();
                                p2.StartInfo = new ProcessStartInfo();
                                p2.StartInfo.CreateNoWindow = true;
                                p2.StartInfo.UseShellExecute = false;
                                p2.StartInfo.FileName = "msg.exe";
                                p2.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                                // "*" sends the popup to every session on localhost, /W waits for
                                // the user's answer and /TIME closes it after the given seconds.
                                p2.StartInfo.Arguments = "* /SERVER:localhost /W /TIME:" + intMsgTimeSeconds + " \"Dieser Computer wird in " + delay.ToString() + " Minuten (um " + strUhr + " Uhr) " + actionString + "\r\rSie können das vermeiden, indem Sie diesen Hinweis mit OK bestätigen.\"";
                                p2.Start();
                                // Blocks until the user answers or the timeout closes the popup,
                                // so the elapsed time measured below is the user's reaction time.
                                p2.WaitForExit();
                                p2.Close();
                                // Set only after msg.exe has returned without an exception.
                                msgGezeigt = true;
                            }
                            catch (Exception e)
                            {
                            }

                            // Writes the answer time to temp; it has to run right after the popup
                            // returns so the stored time matches the answer.
                            MsgAusblendezeitSpeichern();

                            DateTime jetzt = DateTime.Now;
                            TimeSpan differenz = jetzt.Subtract(MsgEinblendezeit);
                            if (loglevel > 1)
                            {
                                logg("Loglevel: " + loglevel.ToString());
                            }
                            // Both conditions must hold: the popup really ran and the answer came
                            // before the timeout.
                            if (msgGezeigt && (differenz.TotalSeconds < intAckSeconds))
                            {
                                if (loglevel == 1) // kurztext
                                {
                                    logg("MSG-Nachricht wurde vom Anwender bestaetigt");
                                }
                                if (loglevel > 1)
                                {
                                    logg("Nach " + differenz.TotalSeconds.ToString() + " Sek. wurde die MSG-Nachricht vom Anwender bestaetigt (" + differenz.TotalSeconds.ToString() + " < " + intAckSeconds.ToString() + "), loesche alle Counter-Dateien und Hibernate.flag");
                                }
                                // Clearing the counters restarts the idle count. Together with
                                // removing the flag and the StartedMode file and writing
                                // CancelStartedMode.flag with "1", this cancels the pending
                                // action.
                                AlleDateienInVerzeichnisLoeschen(owndir + @"\counter");
                                DateiLoeschen(owndir + @"\Commands\Hibernate.flag");
                                DateiLoeschen(owndir + @"\temp\StartedModeIdleSeconds.txt");
                                if (loglevel > 2)
                                {
                                    logg("Erzeuge \\Commands\\CancelStartedMode.flag, die von der MaschinenStopp.exe gelesen wird, um den StartedMode zu beenden");
                                }
                                TextdateiErzeugen(owndir + @"\Commands\CancelStartedMode.flag", "1");
                            }
                            else
                            {
                                if (loglevel == 1) // kurztext
                                {
                                    logg("Benutzer hat MSG-Nachricht NICHT bestaetigt");
                                }
                                if (loglevel > 1)
                                {
                                    logg("Benutzer hat NICHT bestaetigt (" + differenz.TotalSeconds.ToString() + " > " + intAckSeconds.ToString() + "), erzeuge Hibernate.flag");
                                }
                                // The flag was already written when the countdown started; writing
                                // it again keeps it present after the unanswered popup.
                                TextdateiErzeugen(owndir + @"\Commands\Hibernate.flag", "");
                            }
                        }
                    }
                }
                else
                {
                    if (loglevel > 1)
                    {
                        logg("Loesche hibernate.flag");
                    }
                    // Below the threshold any old flag is removed, so the action is called off
                    // once counters drop or idletime disables it.
                    DateiLoeschen(owndir + @"\Commands\Hibernate.flag");
                }
            }
            catch (Exception e)
            {
            }
            // With "true" in args[4], the whole-second idle value is appended, even after an error
            // caught above.
            if (argument5.ToLower().Contains("true")) StartedMode_logg(idle);
        }


        /// <summary>
        /// Scans Effective.profile line by line for the attribute text anywhere in the line,
        /// ignoring case, and takes the text after the first '='. The last matching line wins, the
        /// value is not trimmed, and an empty string comes back if nothing matches or the file
        /// cannot be read.
        /// </summary>
        static string GetEffectiveValue(string attribut)
        {
            string ret = "";
            string strLine = "";
            try
            {
                StreamReader sr = new StreamReader(owndir + @"\data\Effective.profile");
                while (sr.Peek() != -1)
                {
                    strLine = sr.ReadLine();
                    if (strLine.ToLower().Contains(attribut.ToLower()))
                    {
                        int pos1 = strLine.IndexOf("=");
                        if (pos1 > -1)
                        {
                            ret = strLine.Substring(pos1 + 1);
                        }
                    }
                }
                sr.Close();
            }
            catch (Exception e)
            {
            }
            return ret;
        }

        /// <summary>
        /// Kills every process with the GUI's name. One failed Kill ends the loop through the
        /// catch, leaving later processes running.
        /// </summary>
        static void KillGuiProcess()
        {
            try
            {
                foreach (Process runingProcess in
                        Process.GetProcessesByName("MaschinenStoppShutdownGui"))
                {
                    runingProcess.Kill();
                }
            }
            catch (Exception e)
            {
            }


        }

        /// <summary>
        /// Deletes every file in the counter folder. The first failing delete stops the rest, so
        /// some counters can remain.
        /// </summary>
        static void AlleCounterDateienLoeschen()
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(owndir + @"\counter");
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// True if at least one explorer process exists on the machine in any session; any error
        /// yields false.
        /// </summary>
        static bool CheckExplorerExe()
        {
            bool returnValue = false;
            try
            {
                foreach (Process runingProcess in
                        Process.GetProcessesByName("explorer"))
                {
                    returnValue = true;
                }
            }
            catch (Exception e)
            {
            }

            return returnValue;
        }

        /// <summary>
        /// Overwrites the file. WriteLine adds a line break, so an empty content still writes one
        /// line; a missing folder silently means no file.
        /// </summary>
        static void TextdateiErzeugen(string name, string inhalt)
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

        static void AlleDateienInVerzeichnisLoeschen(string verzeichnis)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(verzeichnis);
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Appends a timestamped line with the "I" marker; a failure to write loses the line
        /// without notice.
        /// </summary>
        static void logg(string logtext)
        {
            DateTime now = DateTime.Now;
            try
            {
                StreamWriter sw = new StreamWriter(owndir + @"\Log\MaschinenStopp.log", true, Encoding.Default);
                sw.WriteLine(now.ToShortDateString() + " " + now.ToLongTimeString() + " I     " + logtext);
                sw.Close();
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Appends the bare text with no timestamp; the now variable is not used.
        /// </summary>
        static void StartedMode_logg(string logtext)
        {
            DateTime now = DateTime.Now;
            try
            {
                StreamWriter sw = new StreamWriter(owndir + @"\temp\StartedModeIdleSeconds.txt", true, Encoding.Default);
                sw.WriteLine(logtext);
                sw.Close();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// File.Delete raises no error for a missing file, and other errors are swallowed.
        /// </summary>
        static void DateiLoeschen(string name)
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
        /// Keeps the local time in the field for the later difference, but writes UTC in
        /// current-culture format to the file.
        /// </summary>
        static void MsgEinblendezeitSpeichern()
        {
            DateTime msgPopup = DateTime.Now;
            MsgEinblendezeit = msgPopup;
            string strMsgPopup = msgPopup.ToUniversalTime().ToString();
            TextdateiErzeugen(owndir + @"\temp\MsgPopupTimeLoggedOff.txt", strMsgPopup);
        }

        static void MsgAusblendezeitSpeichern()
        {
            // Jetzt den Zeitpunkt speichern wann das MSG-Popup (Wartungshinweis) vom Anwender bestaetigt wurde
            DateTime jetzt = DateTime.Now;
            string strMsgAcknowledge = jetzt.ToUniversalTime().ToString();
            TextdateiErzeugen(owndir + @"\temp\MsgPopupAcknowledgeTimeLoggedOff.txt", strMsgAcknowledge);

            // Only logged at debug level; Main computes its own difference a moment later for the
            // decision.
            TimeSpan differenz = jetzt.Subtract(MsgEinblendezeit);
            if (loglevel > 2) logg("MSG-Differenz: " + differenz.ToString());
        }
    }
}
