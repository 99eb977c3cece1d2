/*
 * Builds a temporary installation folder holding one built program with its config, the msg.exe
 * and wol.exe stubs, libuser32.so, and the subfolders asked for. Starten runs the program through
 * env and mono, optionally as another user through runuser, and returns what it printed. Bin finds
 * the build output by climbing from the test binaries to the solution folder. Dispose deletes the
 * folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace MaschinenStopp.Tests
{
    /// <summary>
    /// Ein temporaerer Installationsordner mit einem gebauten Programm, das unter Mono laeuft wie
    /// unter Windows als geplante Aufgabe (MONO_IOMAP=all, deutsche Kultur).
    /// </summary>
    public sealed class Installation : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form makes each instance's folder distinct, so tests never share files.
        /// </summary>
        public readonly string Ordner = Path.Combine(Path.GetTempPath(), "MaschinenStopp-" + Guid.NewGuid().ToString("N"));
        private readonly string exe;
        /// <summary>Die Kultur des Programms (LANG).</summary>
        public string Sprache = "de_DE.UTF-8";

        /// <summary>
        /// For a test build under bin/Debug/net8.0/, Bin takes the parent's name "Debug" and looks
        /// in the program's bin/Debug/net48.
        /// </summary>
        private static readonly string testbin = AppContext.BaseDirectory;
        private static readonly string wurzel = SlnOrdner(testbin);

        /// <summary>
        /// Climbs one directory per call; TrimEnd is needed because the base directory ends in '/',
        /// and GetDirectoryName of "/a/b/" would return "/a/b" again. Reaching the root without the
        /// .sln ends in an exception.
        /// </summary>
        private static string SlnOrdner(string ordner) =>
            File.Exists(Path.Combine(ordner, "MaschinenStopp.sln")) ? ordner : SlnOrdner(Path.GetDirectoryName(ordner.TrimEnd('/')));

        /// <summary>Der Ausgabeordner, in den der Build das Projekt gelegt hat.</summary>
        public static string Bin(string projektordner) =>
            Path.Combine(wurzel, projektordner, "bin", new DirectoryInfo(testbin).Parent.Name, "net48");

        public Installation(string projektordner, string exename, params string[] unterordner)
        {
            string bin = Bin(projektordner);
            Directory.CreateDirectory(Ordner);
            foreach (string datei in new[] { exename, exename + ".config" })
                File.Copy(Path.Combine(bin, datei), Path.Combine(Ordner, datei));
            foreach (string stub in new[] { "msg.exe", "wol.exe" })
                File.Copy(Path.Combine(wurzel, "stubs", stub), Path.Combine(Ordner, stub));
            File.Copy(Path.Combine(testbin, "libuser32.so"), Path.Combine(Ordner, "libuser32.so"));
            foreach (string u in unterordner) Directory.CreateDirectory(Path.Combine(Ordner, u));
            exe = exename;
        }

        public string Pfad(string relativ) => Path.Combine(Ordner, relativ);

        /// <summary>
        /// A missing file reads as "", so Contains assertions fail normally instead of throwing.
        /// </summary>
        public string Lesen(string relativ) => File.Exists(Pfad(relativ)) ? File.ReadAllText(Pfad(relativ)) : "";

        /// <summary>
        /// Counts files only, not subfolders.
        /// </summary>
        public int Anzahl(string unterordner) => Directory.GetFiles(Pfad(unterordner)).Length;

        /// <summary>Startet das Programm und gibt seine Ausgabe (mit der seiner Kindprozesse) zurueck.</summary>
        public string Starten(string display, string benutzer, params string[] argumente)
        {
            // Run before every start because tests add files after construction, and a run as
            // another user must be able to write them.
            Ausfuehren("chmod", "-R", "777", Ordner);
            // Ordner comes first in PATH, so the stubs there win over any system msg.exe or
            // wol.exe.
            var aufruf = new[] { "env", "DISPLAY=" + display, "MONO_IOMAP=all", "LANG=" + Sprache,
                "PATH=" + Ordner + ":" + Environment.GetEnvironmentVariable("PATH"), "mono", Pfad(exe) }.Concat(argumente);
            // runuser wraps the whole env call, so the environment is set for the switched user.
            if (benutzer != null) aufruf = new[] { "runuser", "-u", benutzer, "--" }.Concat(aufruf);
            return Ausfuehren(aufruf.ToArray());
        }

        public static string Ausfuehren(params string[] befehl)
        {
            // Standard error is not redirected, so it reaches the test console and is not part of
            // the returned string.
            var psi = new ProcessStartInfo(befehl[0]) { RedirectStandardOutput = true, RedirectStandardInput = true };
            foreach (string a in befehl.Skip(1)) psi.ArgumentList.Add(a);
            using (Process p = Process.Start(psi))
            {
                // Geschlossene Standardeingabe: msg.exe /W gilt damit sofort als bestaetigt.
                p.StandardInput.Close();
                // Reading to the end before WaitForExit keeps a full output pipe from blocking the
                // child forever.
                string ausgabe = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return ausgabe;
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Ordner, true); } catch (Exception) { }
        }
    }
}
