using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace MaschinenStopp.Tests
{
    /// <summary>
    /// Die WPF-Programme laufen hier nicht: geprueft wird, dass der Build neben jede exe legt, was
    /// ihr Code dort liest, kopiert oder startet.
    /// </summary>
    public class AusgabeTests
    {
        [Theory]
        // "Aufweck-Server einrichten" kopiert diese drei aus dem eigenen Ordner in den Aufweck-Ordner
        [InlineData("MaschinenStoppSetup", "MaschinenStoppWakeup.exe", "MaschinenStoppWakeup.exe.config", "wol.exe")]
        [InlineData("MaschinenStoppAdminGui", "wol.exe", "temp", "Exclusion")]
        [InlineData("MaschinenStoppUserGui", "data", "temp", "Commands", "Exclusion", "Log")]
        public void NebenDerExeLiegtWasDerCodeDortBraucht(string projektordner, params string[] namen)
        {
            string bin = Installation.Bin(projektordner);
            Assert.Empty(namen.Where(n => !File.Exists(Path.Combine(bin, n)) && !Directory.Exists(Path.Combine(bin, n))));
        }

        [Theory]
        [InlineData("MaschinenStoppAdminGui", "MaschinenStoppAdmin.chm", "Herunterfahren.htm", "Aufwecken.htm")]
        [InlineData("MaschinenStoppUserGui", "MaschinenStoppUser.chm", "Herunterfahren.htm", "Erweitert.htm", "Aufwecken.htm")]
        public void HilfeDateiHatJedeSeiteDieDieHilfeLinksOeffnen(string projektordner, string chm, params string[] seiten)
        {
            // Das Verzeichnis einer .chm fuehrt jede Seite unkomprimiert als "/Name"
            string inhalt = Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(Installation.Bin(projektordner), chm)));
            Assert.Empty(seiten.Where(s => !inhalt.Contains("/" + s)));
        }
    }
}
