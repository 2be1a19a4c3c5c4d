using System;
using System.IO;
using Xunit;

namespace RemoteLibrary.Tests
{
    public class ManageServicesTests
    {
        [Fact]
        public void StopThenStartServicesChangeOnlyTheListedServices()
        {
            // The tests' RestartingService lists "RlRunning,RlStopped,RlUnknown".
            string file = Path.Combine(TempFolder.Create(), "services.txt");
            // RlOther and RlIdle are not listed and must keep their states; RlUnknown is listed
            // but absent from the file, and that must not throw.
            File.WriteAllLines(file, new[] { "RlRunning Running", "RlStopped Stopped", "RlOther Running", "RlIdle Stopped" });
            Environment.SetEnvironmentVariable("SERVICE_CONTROL_FILE", file);
            try
            {
                ManageServices.StopServices();
                Assert.Equal(new[] { "RlRunning Stopped", "RlStopped Stopped", "RlOther Running", "RlIdle Stopped" }, File.ReadAllLines(file));

                ManageServices.StartServices();
                Assert.Equal(new[] { "RlRunning Running", "RlStopped Running", "RlOther Running", "RlIdle Stopped" }, File.ReadAllLines(file));
            }
            finally
            {
                // Clearing the variable leaves later tests with no service file.
                Environment.SetEnvironmentVariable("SERVICE_CONTROL_FILE", null);
            }
        }
    }
}
