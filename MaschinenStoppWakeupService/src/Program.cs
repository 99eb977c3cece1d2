/*
 * Wakes PCs over the network at a time set per weekday. It reads one .cfg file per PC from a share
 * and starts wol.exe with that PC's MAC address and a computed broadcast address. Main reads the
 * server, subnet mask and log level from the .ini beside the executable, points PathToCfg at the
 * Wakeup folder of that server's MaschinenStopp$ share, and then makes one pass over the .cfg
 * files. For each file, today's entry, a user exception date range and the public holiday list
 * decide whether to wake. A wake is sent only when the current time is 0 to 75 seconds past the
 * configured time. All state lives in static fields, and progress and errors are appended to
 * Wakeup.log next to the executable.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace MaschinenStoppWakeupService
{
    class Program
    {
        /// <summary>
        /// Directory of the running executable, with no trailing separator. It is the base for the
        /// .ini, the log and wol.exe. It stays empty if the location holds no separator.
        /// </summary>
        static string owndir = "";
        /// <summary>
        /// Folder holding the .cfg files and PublicHolidays.txt. It must hold the share path before
        /// WakeupDateienEinlesenundAusfuehren runs, because GetPublicHoliday reads from it.
        /// </summary>
        static string PathToCfg = "";
        /// <summary>
        /// Kept when the .ini has no non-empty subnetmask entry; each octet is XORed with 255 when
        /// the broadcast address is built.
        /// </summary>
        static string SubnetMask = "255.255.0.0";
        /// <summary>
        /// English day name from DayOfWeek.ToString, e.g. "Monday". It is set at the start of the
        /// run and is used by the holiday log line and the weekday selection.
        /// </summary>
        static string dayofweek = "";
        static string ShareServer = "";
        /// <summary>
        /// 1 means normal and 2 means full; the detail lines guarded by loglevel &gt; 1 appear only
        /// with full.
        /// </summary>
        static int loglevel = 1; // normal
        static string loglevel_string = "normal";

        /// <summary>
        /// Summary line for the current .cfg file. It is reset per file, extended by ExceptionValid
        /// and the wake path, and logged at one of three places per file.
        /// </summary>
        static string output_string = "";

        static void Main(string[] args)
        {
            // Set owndir
            string exefile = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Location is the full path of the assembly, so everything before the last separator
            // is its folder.
            int i = exefile.LastIndexOf(Path.DirectorySeparatorChar);
            if (i > -1)
            {
                owndir = exefile.Substring(0, i);
            }
            // The .ini is read from owndir directly, so this value only lasts until the share path
            // replaces it below.
            PathToCfg = owndir;
            logg("==================================");
            MaschinenStoppWakeupIniEinlesen();
            // A server entry "srv01" gives \\srv01\MaschinenStopp$\Wakeup. Without a server entry
            // the path starts with \\MaschinenStopp$.
            PathToCfg = "\\\\" + ShareServer + "\\MaschinenStopp$\\Wakeup";
            logg("Server ist " + ShareServer);
            if (loglevel > 1) logg("Pfad der .cfg-Dateien: " + PathToCfg);
            if (loglevel > 1) logg("Subnet-Mask: " + SubnetMask);
            if (loglevel > 1) logg("Loglevel: " + loglevel_string);
            WakeupDateienEinlesenundAusfuehren();
        } // Main

        static void WakeupDateienEinlesenundAusfuehren()
        {
            string uhrzeitmo, uhrzeitdi, uhrzeitmi, uhrzeitdo, uhrzeitfr, uhrzeitsa, uhrzeitso, WakeOnPublicHoliday,WakeupException, MacAddress, user;
            string pcname = "";
            uhrzeitmo = ""; uhrzeitdi = ""; uhrzeitmi = ""; uhrzeitdo = ""; uhrzeitfr = ""; uhrzeitsa = ""; uhrzeitso = ""; WakeOnPublicHoliday = ""; WakeupException = ""; MacAddress = ""; user = "";
            bool WakeOnHoliday = false;
            bool is_public_holiday = false;
            bool exception_valid = false;
            string zeile = "";
            string uhrzeit = "";

            DateTime dt = DateTime.Now;
            dayofweek = dt.DayOfWeek.ToString();
            // The holiday file is read once per run, and the result applies to every .cfg file.
            bool is_holiday = GetPublicHoliday();

            logg("-------------------");
            try
            {
                // An exception while reading or handling one .cfg file is logged and ends only the
                // handling of that file; the remaining files are still processed in this run.
                foreach (var cfgfile in System.IO.Directory.GetFiles(PathToCfg, "*.cfg"))
                {
                  try
                  {
                    output_string = "";

                    // Reset is required because GetValue keeps any non-empty old value; without
                    // it, attributes missing from this file would keep the previous file's values.
                    uhrzeitmo = ""; uhrzeitdi = ""; uhrzeitmi = ""; uhrzeitdo = ""; uhrzeitfr = ""; uhrzeitsa = ""; uhrzeitso = ""; WakeupException = ""; MacAddress = ""; WakeOnPublicHoliday = ""; user = "";
                    WakeOnHoliday = false;
                    is_public_holiday = false;
                    MacAddress = "";

                    // PC-Name ermitteln
                    pcname = PcNameExtrahieren(cfgfile);

                    StreamReader wakeupdatei = new StreamReader(cfgfile, System.Text.Encoding.Default);
                    if (loglevel > 1) logg("----------");
                    if (loglevel > 1) logg(pcname);
                    output_string = output_string + pcname;
                    // Every line is offered to every attribute. A line belongs to an attribute
                    // when it starts with that name, ignoring case, and the first non-empty value
                    // wins.
                    while (wakeupdatei.Peek() != -1) // Solange wie nicht am Ende der Datei
                    {
                        zeile = wakeupdatei.ReadLine();
                        // Each variable holds the attribute of its weekday, e.g. uhrzeitmi holds "wed"
                        // and uhrzeitso holds "sun". The weekday selection below relies on this pairing.
                        uhrzeitmo = GetValue(zeile, "mon", uhrzeitmo);
                        uhrzeitdi = GetValue(zeile, "tue", uhrzeitdi);
                        uhrzeitmi = GetValue(zeile, "wed", uhrzeitmi);
                        uhrzeitdo = GetValue(zeile, "thu", uhrzeitdo);
                        uhrzeitfr = GetValue(zeile, "fri", uhrzeitfr);
                        uhrzeitsa = GetValue(zeile, "sat", uhrzeitsa);
                        uhrzeitso = GetValue(zeile, "sun", uhrzeitso);
                        WakeOnPublicHoliday = GetValue(zeile, "WakeOnPublicHoliday", WakeOnPublicHoliday);
                        WakeupException = GetValue(zeile, "WakeupException", WakeupException);
                        MacAddress = GetValue(zeile, "MacAddress", MacAddress);
                        user = GetValue(zeile, "User", user);
                    } // while
                    wakeupdatei.Close();

                    // Einlesen ergab:
                    if (loglevel > 1)
                    {
                        if (dayofweek == "Monday") logg("Weckzeit Monday: " + uhrzeitmo + " (Benutzer: " + user + ")");
                        if (dayofweek == "Tuesday") logg("Weckzeit Tuesday: " + uhrzeitdi + " Benutzer: " + user + ")");
                        if (dayofweek == "Wednesday") logg("Weckzeit Wednesday: " + uhrzeitmi + " (Benutzer: " + user + ")");
                        if (dayofweek == "Thursday") logg("Weckzeit Thursday: " + uhrzeitdo + " (Benutzer: " + user + ")");
                        if (dayofweek == "Friday") logg("Weckzeit Friday: " + uhrzeitfr + " (Benutzer: " + user + ")");
                        if (dayofweek == "Saturday") logg("Weckzeit Saturday: " + uhrzeitsa + " (Benutzer: " + user + ")");
                        if (dayofweek == "Sunday") logg("Weckzeit Sunday: " + uhrzeitso + " (Benutzer: " + user + ")");
                    }

                    // The value must be exactly "1" as it stands after the "="; a line
                    // "WakeOnPublicHoliday = 1" yields " 1" and leaves WakeOnHoliday false.
                    if (WakeOnPublicHoliday == "1") WakeOnHoliday = true;
                    if (loglevel > 1) logg("WakeOnPublicHoliday: " + WakeOnHoliday.ToString());
                    // Prüfen ob Feiertag
                    if (WakeOnHoliday == false)
                    {
                        // A holiday suppresses the wake only for files that did not opt in with
                        // WakeOnPublicHoliday=1.
                        if (is_holiday == true)
                        {
                            is_public_holiday = true;
                        }
                    }
                    // uhrzeit receives the raw value for today only. It stays "" when that day's
                    // entry is missing, and "" is never enabled.
                    if (dayofweek.ToLower() == "monday") uhrzeit = uhrzeitmo;
                    if (dayofweek.ToLower() == "tuesday") uhrzeit = uhrzeitdi;
                    if (dayofweek.ToLower() == "wednesday") uhrzeit = uhrzeitmi;
                    if (dayofweek.ToLower() == "thursday") uhrzeit = uhrzeitdo;
                    if (dayofweek.ToLower() == "friday") uhrzeit = uhrzeitfr;
                    if (dayofweek.ToLower() == "saturday") uhrzeit = uhrzeitsa;
                    if (dayofweek.ToLower() == "sunday") uhrzeit = uhrzeitso;

                    // Prüfen ob gerade Ausnahme
                    exception_valid = ExceptionValid(WakeupException);

                    // Prüfen ob nach Weckzeit
                    if (exception_valid == false & is_public_holiday == false)
                    {
                        if (exception_valid == true)
                            logg(pcname + " wird nicht geweckt wegen Ausnahme des Benutzers: ...");
                        if (is_public_holiday == true)
                            logg(pcname + " wird nicht geweckt wegen Ausnahme wegen Feiertag: ...");
                        // For example, "07:30/0" or a missing entry for today is logged as "Heute
                        // nicht wecken".
                        if (ValueIsEnabled(uhrzeit) == false) logg("Heute nicht wecken");
                        if (ValueIsEnabled(uhrzeit) == true)
                        {
                            // "07:30/1" becomes "07:30", which Convert.ToDateTime reads as today
                            // at 07:30 in the current culture.
                            uhrzeit = uhrzeit.Replace("/1", "");
                            DateTime weckzeit = Convert.ToDateTime(uhrzeit);
                            if (loglevel > 1) logg("Heute wecken um: " + weckzeit.ToString());
                            output_string = output_string + " - Weckzeit: " + weckzeit.ToString();
                            // Refreshed so that time spent reading the files counts in the
                            // difference.
                            dt = DateTime.Now;
                            // The difference is positive once the wake time has passed: 07:30:20
                            // gives 20, 07:31:05 gives 65, and 07:29:50 gives -10, which sends
                            // nothing.
                            TimeSpan difference = dt.Subtract(weckzeit);
                            double secsdifference = difference.TotalSeconds;
                            logg(output_string);
                            if (secsdifference >= 0 & secsdifference < 60) // Wenn Differenz zwischen 0 und 60 Sekunden
                            {
                                logg(pcname + " WIRD GEWECKT. Differenz = " + secsdifference.ToString());
                                string IP = Hostname_zu_IP(pcname);
                                string Broadcastadresse = Broadcastadresse_Ermitteln(IP, SubnetMask);
                                logg("Broadcastadresse: " + Broadcastadresse);
                                WakeUpMachine(MacAddress, Broadcastadresse);
                            } // Senden ok, jetzt sicherheitshalber nochmal
                            // Exactly 60 seconds falls into this window rather than the first. The
                            // two windows do not overlap, so a file gets at most one send per run.
                            if (secsdifference >= 60 & secsdifference < 75) // Wenn Differenz zwischen 60 und 75 Sekunden
                            {
                                logg(pcname + " WIRD ZUR SICHERHEIT NOCHMAL GEWECKT. Differenz = " + secsdifference.ToString());
                                string IP = Hostname_zu_IP(pcname);
                                string Broadcastadresse = Broadcastadresse_Ermitteln(IP, SubnetMask);
                                logg("Broadcastadresse: " + Broadcastadresse);
                                WakeUpMachine(MacAddress, Broadcastadresse);
                            }
                        } // Uhrzeit gültig
                        else
                        {
                            logg(output_string);
                        }
                    }
                    else
                    {
                        logg(output_string);
                    }

                  } catch (Exception ex)
                  {
                      // Parse failures from Convert.ToDateTime or int.Parse end up here, so the
                      // file is skipped while the loop goes on to the next one.
                      logg(pcname + ": Fehler in der .cfg-Datei - " + ex.Message);
                  }
                } // foreach
            } catch (Exception)
            {
            }
        } // WakeupDateienEinlesenundAusfuehren



        /// <summary>
        /// Expects "date/days". It returns true while midnight of the date is before now and that
        /// midnight plus days is after now. With days 3 this covers the date and the two days after
        /// it; days 0 never matches, and a value without a slash is false.
        /// </summary>
        static bool ExceptionValid(string wert)
        {
            // Prüft ob die Ausnahme gültig ist
            bool gueltig = false;
            string datum = "";
            int zahl = 0;
            string zahlstr = "";
            int slashpos = 0;
            DateTime ausnahme;
            DateTime now = DateTime.Now;
            if (loglevel > 1) logg("Ausnahme: " + wert);

            wert = wert.Trim();
            if (wert.Length < 2)
            {
                return gueltig; // Die Ausnahme ist zu kurz
            }

            // Device überspringen
            if (wert.Substring(wert.Length - 2) == "/0") // Es ist ein Gerät, keine Ausnahme
            {
                return gueltig;
            }

            // Datum + Tage validieren
            slashpos = wert.IndexOf("/");
            if (slashpos > -1)
            {
                datum = wert.Substring(0, slashpos);
                zahlstr = wert.Substring(slashpos + 1);
                zahl = int.Parse(zahlstr);
                // Validierung nach dem Datum
                ausnahme = Convert.ToDateTime(datum);
                if ((ausnahme < now) & ausnahme.AddDays(zahl) > now)
                {
                    gueltig = true;
                }
            }

            if (loglevel > 1) logg("Ausnahme gueltig: " + gueltig.ToString());
            // Appended here so the summary line explains why the wake path was skipped.
            if (gueltig == true) output_string = output_string + " - Ausnahme ist gueltig (" + wert + ")";
            return gueltig;
        } // ExeptionisValid


        /// <summary>
        /// "07:30/1" is enabled. "07:30/0", "1" and "" are not, because only a trimmed value ending
        /// in "/1" counts.
        /// </summary>
        static bool ValueIsEnabled(string wert)
        {
            // Prüft der letzte Slash eine 1 ist
            bool valid = false;
            wert = wert.Trim();
            if (wert.Length < 2)
            {
                return valid; // Die Ausnahme ist zu kurz
            }
            if (wert.Substring(wert.Length - 2) == "/1") valid = true;
            return valid;
        } // ValueIsEnabled


        /// <summary>
        /// Returns oldvalue for blank lines or when a value is already set. Otherwise it returns
        /// the text after the first "=" when the trimmed line starts with the attribute, ignoring
        /// case, and "" if not. Because this is a prefix match, "mon" also matches a line starting
        /// "monday=".
        /// </summary>
        static string GetValue(string zeile, string attribute, string oldvalue)
        {
            if (zeile.Trim().Length == 0) return oldvalue;
            // Zeilen mit Attribut werden nicht mehr überschrieben
            if (oldvalue != "") return oldvalue;
            string value = "";
            string getrimmt = zeile.Trim();
            int laenge = attribute.Length;
            // Wert holen
            if (laenge <= getrimmt.Length && getrimmt.ToLower().Substring(0, laenge) == attribute.ToLower())
            {
                int WertStartet = getrimmt.IndexOf("=");
                if (WertStartet > -1)
                {
                    value = getrimmt.Substring(WertStartet + 1);
                }
            } // if
            return value;
        } // GetValue


        /// <summary>
        /// Reads PathToCfg\PublicHolidays.txt and returns true when any line parses to today's
        /// date. A missing or unreadable file is caught and gives false. Lines of two characters or
        /// fewer are ignored.
        /// </summary>
        static bool GetPublicHoliday()
        {
            bool is_public_holiday = false;
            string line = "";
            string feiertag = "";
            DateTime dt_now = DateTime.Now;
            string now = dt_now.ToShortDateString();
            if (loglevel > 1) logg("Datum: " + now + " (" + dayofweek + ")");
            try
            {
                StreamReader feiertagsdatei = new StreamReader(PathToCfg + "\\PublicHolidays.txt", System.Text.Encoding.Default);
                while (feiertagsdatei.Peek() != -1) // Solange wie nicht am Ende der Datei
                {
                    line = feiertagsdatei.ReadLine();
                    if (line.Length > 2)
                    {
                        // Dates are compared as short date strings of the current culture, so the
                        // file must use a date format DateTime.TryParse accepts. A line it cannot
                        // parse is logged and skipped, and the rest of the file is still read.
                        DateTime tag;
                        if (!DateTime.TryParse(line, out tag))
                        {
                            logg("Ungueltiges Datum in PublicHolidays.txt: " + line);
                            continue;
                        }
                        feiertag = tag.ToShortDateString();
                        if (feiertag == now)
                        {
                            logg("Heute ist Feiertag lt. PublicHolidays.txt");
                            feiertagsdatei.Close();
                            // Returning at the first match also skips the "KEIN Feiertag" line
                            // below.
                            return true;
                        }
                    }
                }
                feiertagsdatei.Close();
            } catch (Exception)
            {
            }
            if (loglevel > 1) logg("Heute KEIN Feiertag lt. PublicHolidays.txt");

            return is_public_holiday;
        } // GetPublicHoliday


        /// <summary>
        /// "\\srv01\MaschinenStopp$\Wakeup\PC42.cfg" gives "PC42". Only the last dot is cut, so
        /// "pc.lan.cfg" gives "pc.lan". A path without a separator gives "".
        /// </summary>
        static string PcNameExtrahieren(string pfad)
        {
            string pcname = "";
            int i = pfad.LastIndexOf(Path.DirectorySeparatorChar);
            if (i > -1)
            {
                pcname = pfad.Substring(i+1);
                i = pcname.LastIndexOf(".");
                if (i > -1)
                {
                    pcname = pcname.Substring(0, i);
                }
            }
            return pcname;
        } // PcNameExtrahieren

        static string Broadcastadresse_Ermitteln(string ip_address, string subnet_mask)
        {
            string s_sm1; 
            string s_sm2;
            string s_sm3;
            string s_sm4;
            int i_sm1, i_sm2, i_sm3, i_sm4;
            int i_sm1_neg, i_sm2_neg, i_sm3_neg, i_sm4_neg;
            int i;
            int i_result1, i_result2, i_result3, i_result4;
            string broadcast;
            try
            {
                // Subnetmask bereitstellen
                s_sm1 = GetByte(subnet_mask, 1);
                s_sm2 = GetByte(subnet_mask, 2);
                s_sm3 = GetByte(subnet_mask, 3);
                s_sm4 = GetByte(subnet_mask, 4);
                // in Zahl konvertieren
                i_sm1 = int.Parse(s_sm1);
                i_sm2 = int.Parse(s_sm2);
                i_sm3 = int.Parse(s_sm3);
                i_sm4 = int.Parse(s_sm4);
                // negate
                i_sm1_neg = i_sm1 ^ 255;
                i_sm2_neg = i_sm2 ^ 255;
                i_sm3_neg = i_sm3 ^ 255;
                i_sm4_neg = i_sm4 ^ 255;
                i = 0;
                i = int.Parse(GetByte(ip_address, 1));
                i_result1 = i | i_sm1_neg;
                i = int.Parse(GetByte(ip_address, 2));
                i_result2 = i | i_sm2_neg;
                i = int.Parse(GetByte(ip_address, 3));
                i_result3 = i | i_sm3_neg;
                i = int.Parse(GetByte(ip_address, 4));
                i_result4 = i | i_sm4_neg;
                broadcast = i_result1.ToString() + "." + i_result2.ToString() + "." +
                    i_result3.ToString() + "." + i_result4.ToString();
                return (broadcast);
            } catch (Exception)
            {
                return "0.0.0.0";
            }
        } // Broadcastadresse_Ermitteln


        /// <summary>
        /// Returns "" when byte_nr is outside 1 to 4 or the string does not hold exactly three
        /// dots; int.Parse in the caller then throws into its catch.
        /// </summary>
        static string GetByte(string ip_address, int byte_nr)
        {
            // holt ein Byte aus einer IP-Adresse
            string wert = "";
            if (byte_nr < 1 | byte_nr > 4)
            {
                return wert;
            }

            int x = 0;
            foreach (char ch in ip_address)
            {
                if (ch == '.')
                {
                    x += 1;
                }
            }
            // Am string müssen 3 Punkte enthalten sein
            if (x != 3)
            {
                return wert;
            }

            string[] bytes = ip_address.Split('.');
            return (bytes[byte_nr - 1]);
        } // GetByte


        static string Hostname_zu_IP(string Hostname)
        {
            string wert = "0.0.0.0";
            try
            {
                IPHostEntry IPHost = Dns.GetHostEntry(Hostname);
                // The broadcast address is computed from the first IPv4 address of the host.
                wert = Array.Find(IPHost.AddressList, a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
            }
            catch (Exception)
            {
            }
            return wert;
        } // HostName_zu_IP

        /// <summary>
        /// Starts wol.exe from owndir with the MAC and broadcast address as two quoted arguments.
        /// Embedded quotes are removed so each value stays one argument. The process is not awaited
        /// and its exit code is not read; Close only releases the handle.
        /// </summary>
        static void WakeUpMachine(string mac, string broadcast)
        {
            try
            {
                Process p = new Process();
                ProcessStartInfo psi = new ProcessStartInfo();
                p.StartInfo = psi;
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.FileName = owndir + "\\wol.exe";
                psi.WindowStyle = ProcessWindowStyle.Normal;
                psi.Arguments = "\"" + mac.Replace("\"", "") + "\" \"" + broadcast.Replace("\"", "") + "\"";
                p.Start();
                p.Close();
                // Written only after Start returned, so a start failure is logged by the catch
                // instead.
                logg("Befehl: " + owndir + "\\wol.exe " + mac + " " + broadcast);
            }
            catch (Exception ex)
            {
                logg("Fehler beim Start von " + owndir + "\\wol.exe: " + ex.Message);
            }
        } // WakeUpMachine

        /// <summary>
        /// Opens the log in append mode for every line and closes it again, so each line reaches
        /// the file at once. Any failure is swallowed, so logging never stops a run.
        /// </summary>
        static void logg(string logtext)
        {
            DateTime today = DateTime.Now;
            StreamWriter logfile;
            try
            {
                logfile = new StreamWriter(owndir + "\\Wakeup.log", true, System.Text.Encoding.Default);
                logfile.WriteLine(today.ToShortDateString() + " " + today.ToLongTimeString() + "     " + logtext);
                logfile.Close();
            }
            catch (Exception)
            {
            }
        } // logg

        static void MaschinenStoppWakeupIniEinlesen()
        {
            // Keys are passed in lower case because WertAusDateiLesen compares them with the
            // lowercased line.
            ShareServer = WertAusDateiLesen(owndir + "\\MaschinenStoppWakeup.ini", "server");
            // Without a subnetmask entry the default mask stays.
            string maske = WertAusDateiLesen(owndir + "\\MaschinenStoppWakeup.ini", "subnetmask");
            if (maske != "") SubnetMask = maske;
            // Any text other than normal or full leaves loglevel at 1, while loglevel_string keeps
            // the raw text for the log line in Main.
            loglevel_string = WertAusDateiLesen(owndir + "\\MaschinenStoppWakeup.ini", "loglevel");
            if (loglevel_string.ToLower() == "normal") loglevel = 1;
            if (loglevel_string.ToLower() == "full") loglevel = 2;
        } // MaschinenStoppWakeupIniEinlesen

        /// <summary>
        /// A line matches when its lowercased text contains the key anywhere and holds an "=". The
        /// value after the first "=" is trimmed, and the last matching line wins, so "fileserver=x"
        /// would also match the key "server". A missing file gives "".
        /// </summary>
        static string WertAusDateiLesen(string datei, string wert)
        {
        // Liest ein Wert aus einer Datei
        // Beispiel: path=c:\test\test.cfg
            string zeile;
            string rueckgabewert = "";
            try
            {
                StreamReader wertedatei = new StreamReader(datei, System.Text.Encoding.Default);
                while (wertedatei.Peek() != -1) // Solange nicht am Ende der Datei
                {
                    zeile = wertedatei.ReadLine();
                    if (zeile.ToLower().Contains(wert) & zeile.ToLower().Contains("="))
                    {
                        int ix = zeile.IndexOf("=");
                        if (ix > -1)
                        {
                            rueckgabewert = zeile.Substring(ix + 1).Trim();
                        }
                    }
                }
                wertedatei.Close();
            }
            catch (Exception)
            {
            }
            return rueckgabewert;
        } // WertAusDateiLesen
    } // class
} // namespace
