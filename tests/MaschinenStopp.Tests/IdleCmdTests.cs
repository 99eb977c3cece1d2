/*
 * Runs MaschinenStoppIdleCmd.exe under Mono in a fresh temporary installation for each test and
 * checks what it leaves in counter, countdown, Commands, temp and the log. The Desktops fixture is
 * created once for the whole class and supplies two X displays: one that never receives input, and
 * one that gets a mouse move from xdotool when a test needs fresh input. Every test constructor
 * waits until the idle display has been quiet for more than 61 s, and Lauf spaces runs 1.1 s
 * apart. The last program argument is the log level, as the debug run shows.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace MaschinenStopp.Tests
{
    /// <summary>
    /// Zwei Xvfb-Displays als Windows-Desktop: auf dem ersten gibt es nie eine Eingabe, so dass
    /// seine Leerlaufzeit einmal ueber 61 s waechst; Eingaben (xdotool) nur auf dem zweiten.
    /// </summary>
    public sealed class Desktops : IDisposable
    {
        /// <summary>
        /// Xvfb server for the display that never gets input; it and the other server live until
        /// Dispose kills them.
        /// </summary>
        private readonly Process leerlauf;
        private readonly Process eingabe;
        /// <summary>
        /// Taken by the field initializer when the fixture is created, just before either server
        /// starts; the 62 s wait is measured from here.
        /// </summary>
        private readonly DateTime gestartet = DateTime.Now;
        public readonly string Leerlauf;
        public readonly string Eingabe;

        public Desktops()
        {
            leerlauf = XvfbStarten(out Leerlauf);
            eingabe = XvfbStarten(out Eingabe);
        }

        private static Process XvfbStarten(out string display)
        {
            // -displayfd 1 makes Xvfb choose a free display number and write it to standard
            // output; -noreset keeps the server running when a run disconnects, so idle time is
            // not reset between runs.
            var p = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -noreset -nolisten tcp") { RedirectStandardOutput = true, RedirectStandardError = true });
            // A first line of "99" becomes ":99", the value later passed as DISPLAY.
            display = ":" + p.StandardOutput.ReadLine().Trim();
            return p;
        }

        /// <summary>Wartet, bis das Leerlauf-Display mehr als 61 s ohne Eingabe ist.</summary>
        public void LeerlaufAbwarten()
        {
            // If the fixture was created 20 s ago, rest is 42 s; for later tests rest is negative
            // and no sleep happens, so only the first test in the class pays the wait.
            TimeSpan rest = gestartet.AddSeconds(62) - DateTime.Now;
            if (rest > TimeSpan.Zero) Thread.Sleep(rest);
        }

        public void Dispose()
        {
            leerlauf.Kill();
            eingabe.Kill();
        }
    }

    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own Installation folder, which
    /// Dispose deletes; the Desktops fixture is shared by all of them.
    /// </summary>
    public class IdleCmdTests : IClassFixture<Desktops>, IDisposable
    {
        private readonly Desktops desktops;
        /// <summary>
        /// These subfolders are created empty; Anzahl throws if asked about a folder not listed
        /// here.
        /// </summary>
        private readonly Installation inst = new Installation("IdleCmd", "MaschinenStoppIdleCmd.exe",
            "counter", "countdown", "Commands", "temp", "Log", "data");

        public IdleCmdTests(Desktops desktops)
        {
            this.desktops = desktops;
            // Done in the constructor so no test starts before the idle display passes the
            // threshold.
            desktops.LeerlaufAbwarten();
        }

        public void Dispose() => inst.Dispose();

        // Zaehlerdateien tragen die Sekunde im Namen: Laeufe mindestens 1 s auseinander.
        private string Lauf(string display, string benutzer, params string[] argumente)
        {
            // 1100 ms rather than 1000 leaves a margin for start-up jitter, so two runs never land
            // in the same second.
            Thread.Sleep(1100);
            return inst.Starten(display, benutzer, argumente);
        }

        [Theory]
        [InlineData("de_DE.UTF-8")]
        // Die Uhrzeit im Dateinamen enthaelt hier Schraegstriche: 12/14/2026 7:06:00 AM
        [InlineData("en_US.UTF-8")]
        public void LeerlaufLaeufeSammelnZaehlerUndEingabeLoeschtSieSamtFlag(string sprache)
        {
            // LANG only applies to runs of this test's installation, since every test gets a new
            // one.
            inst.Sprache = sprache;
            // Each idle run adds one counter file, so two runs give two files.
            Lauf(desktops.Leerlauf, null, "runfromservice", "30", "30", "hibernate", "false", "normal");
            Lauf(desktops.Leerlauf, null, "runfromservice", "30", "30", "hibernate", "false", "normal");
            Assert.Equal(2, inst.Anzahl("counter"));

            // Ein uebrig gebliebenes Flag aus einem frueheren Ausloesen
            File.WriteAllText(inst.Pfad("Commands/Hibernate.flag"), "");
            // Ausfuehren waits for xdotool to exit, so the input display has fresh input before
            // the next run checks it.
            Installation.Ausfuehren("env", "DISPLAY=" + desktops.Eingabe, "xdotool", "mousemove", "10", "10");
            Lauf(desktops.Eingabe, null, "runfromservice", "30", "30", "hibernate", "false", "normal");

            // The run with input removes every counter file, including the two from the idle runs.
            Assert.Equal(0, inst.Anzahl("counter"));
            Assert.False(File.Exists(inst.Pfad("Commands/Hibernate.flag")));
        }

        [Fact]
        public void BeiIdletimeLaeufenFolgenFlagCountdownUndStartDerShutdownGui()
        {
            // With idletime 3 and delay 2, the first two runs only collect counters and create no
            // flag.
            Lauf(desktops.Leerlauf, null, "runfromservice", "3", "2", "standby", "false", "full");
            Lauf(desktops.Leerlauf, null, "runfromservice", "3", "2", "standby", "false", "full");
            Assert.False(File.Exists(inst.Pfad("Commands/Hibernate.flag")));

            // The third run triggers: the flag appears, countdown holds two files, and the log
            // shows the shutdown GUI started with idletime, delay and action; the expected path
            // joins Ordner and the exe name with a backslash, as the program writes it.
            Lauf(desktops.Leerlauf, null, "runfromservice", "3", "2", "standby", "false", "full");

            Assert.True(File.Exists(inst.Pfad("Commands/Hibernate.flag")));
            Assert.Equal(2, inst.Anzahl("countdown"));
            Assert.Contains("Starte ---> cmd /c \"" + inst.Ordner + "\\MaschinenStoppShutdownGui.exe\" 3 2 standby", inst.Lesen("Log/MaschinenStopp.log"));
        }

        [Fact]
        public void AlsSystemBestaetigteMsgNachrichtSetztAllesZurueck()
        {
            // Profile, counters and the started-mode file are preset so the test can see that
            // confirmation resets them.
            File.WriteAllText(inst.Pfad("data/Effective.profile"), "idletime=3\r\naction=shutdown\r\n");
            File.WriteAllText(inst.Pfad("counter/a.txt"), "70");
            File.WriteAllText(inst.Pfad("counter/b.txt"), "70");
            File.WriteAllText(inst.Pfad("temp/StartedModeIdleSeconds.txt"), "70");

            // Runs as user "system" through runuser; because Ausfuehren closes standard input, the
            // msg.exe stub counts as confirmed at once.
            string ausgabe = Lauf(desktops.Leerlauf, "system", "runfromservice", "3", "2", "hibernate", "false", "normal");

            // The message text is in the output because Ausfuehren also captures what child
            // processes print.
            Assert.Contains("Dieser Computer wird in 2 Minuten", ausgabe);
            Assert.Contains("heruntergefahren.", ausgabe);
            Assert.Contains("MSG-Nachricht wurde vom Anwender bestaetigt", inst.Lesen("Log/MaschinenStopp.log"));
            // After confirmation, counters, flag, started-mode file and last user are gone, and
            // CancelStartedMode.flag is created instead.
            Assert.Equal(0, inst.Anzahl("counter"));
            Assert.False(File.Exists(inst.Pfad("Commands/Hibernate.flag")));
            Assert.False(File.Exists(inst.Pfad("temp/StartedModeIdleSeconds.txt")));
            Assert.True(File.Exists(inst.Pfad("Commands/CancelStartedMode.flag")));
            Assert.False(File.Exists(inst.Pfad("temp/LastUser.txt")));
        }

        [Theory]
        // Verzoegerung 0: msg.exe kehrt sofort zurueck, doch die Schwelle ist -6 s, also zu spaet.
        [InlineData("0", true)]
        // Ohne msg.exe (nicht auf jeder Windows-Edition) gibt es keine Nachricht, die bestaetigt waere.
        [InlineData("2", false)]
        public void AlsSystemNichtRechtzeitigBestaetigtBleibtDasFlag(string verzoegerung, bool msgExe)
        {
            // PATH puts Ordner first, so deleting the stub there leaves no msg.exe to run.
            if (!msgExe) File.Delete(inst.Pfad("msg.exe"));
            File.WriteAllText(inst.Pfad("counter/a.txt"), "70");
            File.WriteAllText(inst.Pfad("counter/b.txt"), "70");

            // Two preset counters plus the one this run adds make the three counted below, since
            // nothing gets reset.
            string ausgabe = Lauf(desktops.Leerlauf, "system", "runfromservice", "3", verzoegerung, "hibernate", "false", "normal");

            // The message text appears only when the msg.exe stub is present.
            Assert.Equal(msgExe, ausgabe.Contains("in den Ruhezustand gefahren."));
            Assert.Contains("Benutzer hat MSG-Nachricht NICHT bestaetigt", inst.Lesen("Log/MaschinenStopp.log"));
            Assert.True(File.Exists(inst.Pfad("Commands/Hibernate.flag")));
            Assert.False(File.Exists(inst.Pfad("Commands/CancelStartedMode.flag")));
            Assert.Equal(3, inst.Anzahl("counter"));
        }

        [Fact]
        public void IdletimeMinusEinsLoestNieAus()
        {
            // Five preset counters plus the one from the run give the six asserted below.
            for (int i = 0; i < 5; i++) File.WriteAllText(inst.Pfad("counter/c" + i + ".txt"), "70");

            Lauf(desktops.Leerlauf, null, "runfromservice", "-1", "2", "hibernate", "false", "full");

            Assert.Equal(6, inst.Anzahl("counter"));
            Assert.False(File.Exists(inst.Pfad("Commands/Hibernate.flag")));
            Assert.Contains("Idletime = -1 --> keine Aktion", inst.Lesen("Log/MaschinenStopp.log"));
        }

        [Fact]
        public void LetzterBenutzerStartedModeUndLogJeLoglevel()
        {
            // A run on the input display with no user switch records the current user in
            // LastUser.txt and writes no started-mode file.
            Lauf(desktops.Eingabe, null, "runfromservice", "30", "30", "hibernate", "false", "normal");
            string log = inst.Lesen("Log/MaschinenStopp.log");
            Assert.Contains("wird ausgefuehrt fuer Benutzer", log);
            Assert.DoesNotContain("ExplorerStarted", log);
            Assert.False(File.Exists(inst.Pfad("temp/StartedModeIdleSeconds.txt")));
            Assert.Equal(Environment.UserName, inst.Lesen("temp/LastUser.txt").Trim());

            // With StartedMode=true, the idle seconds are written as one number on one line; at
            // level full the passed arguments are not logged.
            Lauf(desktops.Eingabe, null, "runfromgui", "30", "30", "hibernate", "StartedMode=true", "full");
            Assert.Contains("ExplorerStarted: False", inst.Lesen("Log/MaschinenStopp.log"));
            Assert.DoesNotContain("Uebergebene Argumente", inst.Lesen("Log/MaschinenStopp.log"));
            Assert.Matches(@"^\d+\r?\n$", inst.Lesen("temp/StartedModeIdleSeconds.txt"));

            // At level debug each argument is logged with its index and meaning.
            Lauf(desktops.Eingabe, null, "runfromgui", "30", "30", "hibernate", "false", "debug");
            Assert.Contains("args[5](loglevel) = debug", inst.Lesen("Log/MaschinenStopp.log"));
        }
    }
}
