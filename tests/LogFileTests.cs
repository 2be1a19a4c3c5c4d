using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace RemoteLibrary.Tests
{
    public class LogFileTests
    {
        [Fact]
        public void LogAppendsToTheDaysFileAndDeleteOldLogsRemovesIt()
        {
            LogFile.DirPath = TempFolder.Create();
            LogFile.Log("first");
            LogFile.Log("second");

            string day = Path.Combine(LogFile.DirPath, "Log", DateTime.Today.ToString("yyyy-MM-dd") + ".txt");
            string[] lines = File.ReadAllLines(day);
            Assert.Equal(2, lines.Length);
            // Each line starts with today's short date, an underscore, the time to milliseconds,
            // then ", ".
            string stamp = "^" + Regex.Escape(DateTime.Today.ToString("d")) + @"_\d{2}:\d{2}:\d{2}\.\d{3}, ";
            Assert.Matches(stamp + "first$", lines[0]);
            Assert.Matches(stamp + "second$", lines[1]);

            // Keeping zero days removes today's file as well.
            LogFile.DeleteOldLogs(0);
            Assert.False(File.Exists(day));
        }

        [Fact]
        public void WolLogWritesEachAddressOnce()
        {
            LogFile.DirPath = TempFolder.Create();
            // The same address twice writes one line; 0 writes to DNS_IP.txt and 1 to
            // FailedDNS_IP.txt.
            LogFile.WolLog("printer.local", 0);
            LogFile.WolLog("printer.local", 0);
            LogFile.WolLog("scanner.local", 1);

            string config = Path.Combine(LogFile.DirPath, "Config");
            Assert.EndsWith(", printer.local", Assert.Single(File.ReadAllLines(Path.Combine(config, "DNS_IP.txt"))));
            Assert.EndsWith(", scanner.local", Assert.Single(File.ReadAllLines(Path.Combine(config, "FailedDNS_IP.txt"))));
        }
    }
}
