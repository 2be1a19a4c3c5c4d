using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace RemoteLibrary
{
    /// <summary>
    /// Reports this process's share of total system CPU work between two calls, as a whole
    /// percentage.
    /// </summary>
    public class CpuUsage
    {
        //良く分からないメソッド（WinAPI）
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GetSystemTimes(
            out System.Runtime.InteropServices.ComTypes.FILETIME lpIdleTime,
            out System.Runtime.InteropServices.ComTypes.FILETIME lpKernelTime,
            out System.Runtime.InteropServices.ComTypes.FILETIME lpUserTime
            );

        System.Runtime.InteropServices.ComTypes.FILETIME prevSysKernel;
        System.Runtime.InteropServices.ComTypes.FILETIME prevSysUser;
        TimeSpan prevProcTotal;
        short cpuUsage;
        DateTime lastRun;
        long runCount;

        public CpuUsage()
        {
            // -1 means no usage has been measured yet; callers see it until a second sampled call.
            cpuUsage = -1;
            lastRun = DateTime.MinValue;
            prevSysUser.dwHighDateTime = prevSysUser.dwLowDateTime = 0;
            prevSysKernel.dwHighDateTime = prevSysKernel.dwLowDateTime = 0;
            prevProcTotal = TimeSpan.MinValue;
            runCount = 0;
        }

        public short GetUsage()
        {
            short cpuCopy = cpuUsage;
            // Only the caller that raises the count to 1 samples; concurrent callers get the last
            // stored value without waiting.
            if (Interlocked.Increment(ref runCount) == 1)
            {
                // Calls closer than 250 ms apart reuse the last value, since short intervals give
                // noisy ratios.
                if (!EnoughTimePassed)
                {
                    //解放忘れ対策（try-finallyなど）
                    Interlocked.Decrement(ref runCount);
                    return cpuCopy;
                }

                System.Runtime.InteropServices.ComTypes.FILETIME sysIdle, sysKernel, sysUser;
                //get process times on your own process
                TimeSpan procTime = System.Diagnostics.Process.GetCurrentProcess().TotalProcessorTime;

                // Every early return must undo the increment, or all later calls would skip
                // sampling for good.
                if (!GetSystemTimes(out sysIdle, out sysKernel, out sysUser))
                {
                    //解放忘れ対策（try-finallyなど）
                    Interlocked.Decrement(ref runCount);
                    return cpuCopy;
                }

                //We cannot use Kernel+User times to calculate cpu usage
                //because it includes IDLE times of the machine in Kernel times.
                //We need to calculate the difference between previous system Kernel working times and current system Kernel working times
                //Same for User times also.
                //Then, add the resulting difference of Kernel times and User times.
                //It will give you the system total work times. This is what we can mostly get using public APIs from Windows.
                //We cannot get the actual CPU working times which includes the Interrupt times and DPC times.
                if (!IsFirstRun)
                {
                    //get the system times difference.
                    ulong sysKernelDiff = SubtractTimes(sysKernel, prevSysKernel);
                    ulong sysUserDiff = SubtractTimes(sysUser, prevSysUser);

                    ulong sysTotal = sysKernelDiff + sysUserDiff;
                    //get the proc times difference
                    long procTotal = procTime.Ticks - prevProcTotal.Ticks;

                    //we just need to calculate the following using an example.
                    //suppose the precious system times and procTimes are 10 and 2 respectively
                    //now, if the new system and proc times are 20 and 4, then cpuUsage is: finally 20% is the usage
                    //for new system times, the difference in 20 - 10 = 10.
                    //for new procTimes, the difference is 4 - 2 = 2.
                    //hence, cpuUsage is "the proc totals / the system total times"
                    if (sysTotal > 0)
                    {
                        // Example: system work grows by 10 ticks and process time by 2, giving
                        // 100.0 * 2 / 10 = 20.
                        cpuUsage = (short)(100.0 * procTotal / sysTotal);
                    }
                }

                // Previous samples are stored even on the first run, so the next call has a
                // baseline to subtract from.
                prevProcTotal = procTime;
                prevSysKernel = sysKernel;
                prevSysUser = sysUser;
                lastRun = DateTime.Now;

                cpuCopy = cpuUsage;
            }
            Interlocked.Decrement(ref runCount);

            return cpuCopy;
        }

        /// <summary>
        /// Joins the two 32-bit halves of each FILETIME into one 100 ns tick count before
        /// subtracting; the halves are cast to uint first so a high low-part bit is not
        /// sign-extended.
        /// </summary>
        ulong SubtractTimes(System.Runtime.InteropServices.ComTypes.FILETIME a, System.Runtime.InteropServices.ComTypes.FILETIME b)
        {
            ulong aInt = ((ulong)(uint)a.dwHighDateTime << 32) | (uint)a.dwLowDateTime;
            ulong bInt = ((ulong)(uint)b.dwHighDateTime << 32) | (uint)b.dwLowDateTime;
            return aInt - bInt;
        }
        bool EnoughTimePassed
        {
            get
            {
                const int minimumElapsedMS = 250;//milliseconds
                TimeSpan sinceLast = DateTime.Now - lastRun;
                return sinceLast.TotalMilliseconds > minimumElapsedMS;
            }
        }
        bool IsFirstRun
        {
            // lastRun is only MinValue before the first completed sample, which marks that no
            // baseline exists yet.
            get { return lastRun == DateTime.MinValue; }
        }
    }
}
