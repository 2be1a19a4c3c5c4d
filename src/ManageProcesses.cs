/*
 * Kills the processes named in the comma-separated KillingProcess appSetting. KillProcesses skips
 * an entry unless some running process name contains it. KillProcesseByName then kills the
 * processes whose name matches the entry exactly, either through Process.Kill or, if asked, by
 * launching taskkill.
 */
using System.Linq;

namespace RemoteLibrary
{
    public class ManageProcesses
    {
        public static void KillProcesses()
        {
            var s = GetKillingProcess();
            if (!string.IsNullOrEmpty(s))
            {
                // Empty entries are dropped, but entries are not trimmed, so a, b leaves a leading
                // space in " b".
                var ProcessesArray = s.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);

                for (var i = 0; i < ProcessesArray.Length; i++)
                {
                    var ProcessName = ProcessesArray[i];
                    // The test is a substring match, but the kill uses GetProcessesByName, which
                    // matches exact names only. For example, the entry note passes when notepad is
                    // running, yet kills nothing unless a process named exactly note exists.
                    if (System.Diagnostics.Process.GetProcesses().Any(c => c.ProcessName.Contains(ProcessName)))
                    {
                        KillProcesseByName(ProcessName, false);
                    }
                }
            }
        }

        private static string GetKillingProcess()
        {
            return AppConfiguration.GetAppConfig("KillingProcess");
        }

        /// <summary>
        /// Uses the same substring pre-check, then returns the exact-name matches. It returns null
        /// when no process name contains sName.
        /// </summary>
        private static System.Diagnostics.Process[] FindProcessList(string sName)
        {
            if(System.Diagnostics.Process.GetProcesses().Any(c => c.ProcessName.Contains(sName)))
            {
                return System.Diagnostics.Process.GetProcessesByName(sName);
            }
            return null;
            
        }
        /// <summary>
        /// With bUseCmd set, taskkill /f /im "name.exe" is started and not waited for. Double
        /// quotes are stripped so the name stays inside one quoted argument, and a null name
        /// becomes just .exe.
        /// </summary>
        public static void KillProcesseByName(string sProcessName, bool bUseCmd = false)
        {
            if (bUseCmd == true)
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                startInfo.UseShellExecute = false;
                startInfo.FileName = @"C:\WINDOWS\system32\taskkill.exe";
                string safeName = (sProcessName ?? string.Empty).Replace("\"", string.Empty);
                startInfo.Arguments = "/f /im \"" + safeName + ".exe\"";
                process.StartInfo = startInfo;
                process.Start();
            }
            else
            {
                // An empty array comes back when nothing matches, and the loop then does nothing.
                System.Diagnostics.Process[] processList = System.Diagnostics.Process.GetProcessesByName(sProcessName);

                foreach (var process in processList)
                {
                    // Kill throws if the process has already exited or access is denied; that is
                    // logged and the rest of the list is still killed.
                    try
                    {
                        process.Kill();
                    }
                    catch (System.Exception ex)
                    {
                        ErrorLog.Logger.Write(ex.Message);
                    }
                }
            }
        }
    }
}
