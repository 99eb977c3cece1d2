/*
 * Runs MaschinenStoppWakeup.exe once per test against a share folder and checks both Wakeup.log
 * and the magic packet received on UDP port 9. Each test writes localhost.cfg with the same time
 * for every weekday, computed by Weckzeit so that the run falls in a chosen window after that
 * time. The share folder is emptied and port 9 is bound in the constructor, and Dispose releases
 * both the port and the installation. Tests that expect a wake call MagicPacketEmpfangen, which
 * fails if nothing arrives within 10 s.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace MaschinenStopp.Tests
{
    /// <summary>
    /// MaschinenStoppWakeup gegen die Freigabe \\localhost\MaschinenStopp$, die unter Mono im
    /// Ordner /localhost/MaschinenStopp$ liegt; das Magic Packet kommt auf UDP-Port 9 an.
    /// </summary>
    public class WakeupTests : IDisposable
    {
        /// <summary>
        /// Fixed path shared by all tests; the constructor deletes and recreates it so no cfg from
        /// an earlier test remains.
        /// </summary>
        private const string Freigabe = "/localhost/MaschinenStopp$/Wakeup";
        private const string Mac = "001122334455";
        private readonly Installation inst = new Installation("MaschinenStoppWakeupService", "MaschinenStoppWakeup.exe");
        /// <summary>
        /// Port 9 is below 1024, so binding it on Linux needs privileges, and it fails if another
        /// socket holds the port.
        /// </summary>
        private readonly UdpClient port9 = new UdpClient(new IPEndPoint(IPAddress.Any, 9));

        public WakeupTests()
        {
            if (Directory.Exists(Freigabe)) Directory.Delete(Freigabe, true);
            Directory.CreateDirectory(Freigabe);
            // Default ini for most tests; the broadcast test overwrites it.
            File.WriteAllText(inst.Pfad("MaschinenStoppWakeup.ini"), "Server=localhost\r\nSubnetMask=255.0.0.0\r\nloglevel=full\r\n");
            // Receive then throws after 10 s without a packet, failing the test.
            port9.Client.ReceiveTimeout = 10000;
        }

        public void Dispose()
        {
            port9.Dispose();
            inst.Dispose();
        }

        /// <summary>
        /// Wartet auf eine Sekunde, in der ein Lauf gleich danach "minutenZurueck" Minuten und
        /// hoechstens "maxSekunde" Sekunden nach der Weckzeit liegt, und gibt diese Zeit zurueck.
        /// </summary>
        private static string Weckzeit(int minutenZurueck, int maxSekunde)
        {
            DateTime jetzt = DateTime.Now;
            // Waits while the second is past maxSekunde, or while subtracting the minutes would
            // cross midnight. For example, Weckzeit(1, 10) called at 10:15:40 sleeps until
            // 10:16:00 and returns "10:15", so the run starts about 60 to 70 s after the wake
            // time.
            while (jetzt.Second > maxSekunde || jetzt.TimeOfDay.TotalMinutes < minutenZurueck + 1)
            {
                Thread.Sleep(250);
                jetzt = DateTime.Now;
            }
            // "HH:mm" drops the seconds, so the wake time is the start of that minute.
            return jetzt.AddMinutes(-minutenZurueck).ToString("HH:mm");
        }

        private string Wecken(string zeit, string tag, string feiertag, string ausnahme)
        {
            // Each weekday gets the time plus the day suffix, for example "10:16/1".
            string cfg = "MacAddress=" + Mac + "\r\nUser=test\r\n";
            foreach (string t in new[] { "mon", "tue", "wed", "thu", "fri", "sat", "sun" }) cfg += t + "=" + zeit + tag + "\r\n";
            cfg += "WakeOnPublicHoliday=" + feiertag + "\r\nWakeupException=" + ausnahme + "\r\n";
            File.WriteAllText(Path.Combine(Freigabe, "localhost.cfg"), cfg);
            // No display is needed, and the run uses the current user.
            inst.Starten("", null);
            return inst.Lesen("Wakeup.log");
        }

        private void MagicPacketEmpfangen()
        {
            IPEndPoint absender = null;
            byte[] paket = port9.Receive(ref absender);
            byte[] mac = { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 };
            // A Wake-on-LAN magic packet: six 0xFF bytes followed by the MAC from Mac repeated 16
            // times, 102 bytes in all.
            byte[] erwartet = Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(mac, 16).SelectMany(m => m)).ToArray();
            Assert.Equal(erwartet, paket);
        }

        [Theory]
        [InlineData("SubnetMask=255.0.0.0\r\n", "127.255.255.255")]
        // Ohne SubnetMask in der ini gilt die Vorgabe 255.255.0.0
        [InlineData("", "127.0.255.255")]
        public void WecktInDerErstenMinuteNachDerWeckzeitUeberDieBroadcastadresse(string maske, string broadcast)
        {
            // An empty mask leaves SubnetMask out, so the default mask applies.
            File.WriteAllText(inst.Pfad("MaschinenStoppWakeup.ini"), "Server=localhost\r\n" + maske + "loglevel=full\r\n");

            string log = Wecken(Weckzeit(0, 50), "/1", "0", "<undefined>");

            Assert.Contains("localhost WIRD GEWECKT", log);
            Assert.Contains("Broadcastadresse: " + broadcast, log);
            Assert.Contains("wol.exe " + Mac + " " + broadcast, log);
            MagicPacketEmpfangen();
        }

        [Fact]
        public void EineFehlerhafteCfgHaeltDieUebrigenNichtAuf()
        {
            // Mehrere, damit das Verzeichnis wenigstens eine vor localhost.cfg liefert
            for (int i = 1; i <= 8; i++)
                File.WriteAllText(Path.Combine(Freigabe, "pc" + i + ".cfg"), "MacAddress=" + Mac + "\r\nmon=xx:yy/1\r\ntue=xx:yy/1\r\nwed=xx:yy/1\r\nthu=xx:yy/1\r\nfri=xx:yy/1\r\nsat=xx:yy/1\r\nsun=xx:yy/1\r\n");

            // Eight files with unreadable times like xx:yy must each fail alone while localhost is
            // still woken.
            string log = Wecken(Weckzeit(0, 50), "/1", "0", "<undefined>");

            Assert.Contains("pc1: Fehler in der .cfg-Datei", log);
            Assert.Contains("localhost WIRD GEWECKT", log);
            MagicPacketEmpfangen();
        }

        [Fact]
        public void WecktZwischen60Und75SekundenZurSicherheitNochmal()
        {
            // Wake time one minute back, with the run at most 10 s into the current minute.
            string log = Wecken(Weckzeit(1, 10), "/1", "0", "<undefined>");

            Assert.Contains("localhost WIRD ZUR SICHERHEIT NOCHMAL GEWECKT", log);
            MagicPacketEmpfangen();
        }

        [Theory]
        [InlineData(true, "0", "<undefined>", "/1", false)]
        [InlineData(true, "1", "<undefined>", "/1", true)]
        [InlineData(false, "0", "gestern/3", "/1", false)]
        [InlineData(false, "0", "<undefined>", "/0", false)]
        public void FeiertagAusnahmeUndAbgeschalteterTagEntscheiden(bool heuteFeiertag, string wakeOnPublicHoliday, string ausnahme, string tag, bool geweckt)
        {
            // The file lists an old date and today's date in dd.MM.yyyy form.
            if (heuteFeiertag) File.WriteAllText(Path.Combine(Freigabe, "PublicHolidays.txt"), "01.01.2020\r\n" + DateTime.Now.ToString("dd.MM.yyyy") + "\r\n");
            // The placeholder becomes yesterday's date, keeping the "/3" suffix.
            ausnahme = ausnahme.Replace("gestern", DateTime.Now.AddDays(-1).ToString("dd.MM.yyyy"));

            string log = Wecken(Weckzeit(0, 50), tag, wakeOnPublicHoliday, ausnahme);

            // The holiday note must appear exactly when today is listed, and only the row with
            // WakeOnPublicHoliday=1 expects a wake.
            Assert.Equal(heuteFeiertag, log.Contains("Heute ist Feiertag lt. PublicHolidays.txt"));
            Assert.Equal(geweckt, log.Contains("localhost WIRD GEWECKT"));
            if (geweckt) MagicPacketEmpfangen();
            if (ausnahme.EndsWith("/3")) Assert.Contains("Ausnahme ist gueltig", log);
            if (tag == "/0") Assert.Contains("Heute nicht wecken", log);
        }
    }
}
