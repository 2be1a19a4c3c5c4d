using System.Diagnostics;
using System.IO;
using Xunit;

namespace RemoteLibrary.Tests
{
    public class ManageProcessesTests
    {
        [Fact]
        public void KillProcessesKillsTheListedProcess()
        {
            // A copy of sleep under the name that the tests' KillingProcess lists, so no other
            // program on the machine can match it.
            string exe = Path.Combine(TempFolder.Create(), "rlkill_sleep");
            File.Copy("/bin/sleep", exe);
            using (var process = Process.Start(exe, "60"))
            {
                ManageProcesses.KillProcesses();
                Assert.True(process.WaitForExit(5000));
            }
        }
    }
}
