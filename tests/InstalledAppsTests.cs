using Microsoft.Win32;
using Xunit;

namespace RemoteLibrary.Tests
{
    public class InstalledAppsTests
    {
        const string Monitors = @"SYSTEM\CurrentControlSet\Control\Print\Monitors";

        [Fact]
        public void GetInstallPathReadsAValueUnderThePrintMonitorsKey()
        {
            // The key is cleared first so the null case runs with no Monitors key at all; false
            // makes a missing key no error.
            Registry.LocalMachine.DeleteSubKeyTree(Monitors, false);
            try
            {
                Assert.Null(InstalledApps.GetInstallPath("Driver"));

                using (var key = Registry.LocalMachine.CreateSubKey(Monitors))
                {
                    key.SetValue("Driver", "/opt/monitor");
                }
                Assert.Equal("/opt/monitor", InstalledApps.GetInstallPath("Driver"));
                // A missing value under an existing key gives an empty string, not null.
                Assert.Equal("", InstalledApps.GetInstallPath("Missing"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(Monitors, false);
            }
        }
    }
}
