using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace RemoteLibrary.Tests
{
    public class ManageWindowsTests
    {
        static Process OpenWindow(string caption)
        {
            // xmessage needs a running X display.
            var window = Process.Start("xmessage", "-title \"" + caption + "\" text");
            // xwininfo finds the window once it is mapped.
            for (int i = 0; i < 50; i++)
            {
                using (var info = Process.Start(new ProcessStartInfo("xwininfo", "-name \"" + caption + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
                {
                    info.WaitForExit();
                    if (info.ExitCode == 0)
                        return window;
                }
                // 50 tries 100 ms apart give each window about five seconds to appear.
                Thread.Sleep(100);
            }
            throw new Exception("no window " + caption);
        }

        [Fact]
        public void CloseWindowsClosesTheListedWindowsOnly()
        {
            // The tests' ClosingWindow lists "RL Close One,RL Missing,RL Close Two".
            Process one = null, two = null, other = null;
            TextWriter console = Console.Out;
            var output = new StringWriter();
            try
            {
                one = OpenWindow("RL Close One");
                two = OpenWindow("RL Close Two");
                other = OpenWindow("RL Keep Open");

                // Output is captured to catch the message for "RL Missing", which has no window.
                Console.SetOut(output);
                ManageWindows.CloseWindows();
                // Restored before the asserts so a failure prints to the real console; the finally
                // block covers the case where CloseWindows throws.
                Console.SetOut(console);

                Assert.True(one.WaitForExit(5000));
                Assert.True(two.WaitForExit(5000));
                // The unlisted window must stay open.
                Assert.False(other.HasExited);
                Assert.Contains("can not found it", output.ToString());
            }
            finally
            {
                Console.SetOut(console);
                // Killing any window still open keeps a failed run from leaving xmessage processes
                // behind.
                foreach (var window in new[] { one, two, other })
                {
                    if (window != null && !window.HasExited)
                        window.Kill();
                }
            }
        }
    }
}
