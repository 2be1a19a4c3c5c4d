using System.Diagnostics;
using Xunit;

namespace RemoteLibrary.Tests
{
    public class CpuUsageTests
    {
        [Fact]
        public void GetUsageMeasuresThisProcessBetweenSamples()
        {
            var cpu = new CpuUsage();
            // With no earlier sample to compare against, the first call gives -1.
            Assert.Equal(-1, cpu.GetUsage());

            var watch = Stopwatch.StartNew();
            // Busy-waits rather than sleeping, so this process uses CPU time that the next sample
            // can measure.
            while (watch.ElapsedMilliseconds < 300) { }
            short usage = cpu.GetUsage();
            Assert.InRange(usage, (short)1, (short)100);

            // Within 250 ms of the last sample the stored value comes back.
            Assert.Equal(usage, cpu.GetUsage());
        }
    }
}
