/*
 * Writes timestamped lines under DirPath, which sits in the user's local application data. Log
 * appends to one text file per local day in a Log folder, and WolLog appends to one of two lists
 * in a Config folder, skipping entries that are already present. DeleteOldLogs prunes day logs by
 * age. Both writers create their folder when needed, create or append to the file, and send any
 * failure to ErrorLog instead of throwing.
 */
using System;
using System.IO;
using System.Linq;

namespace RemoteLibrary
{
    public class LogFile
    {
        /// <summary>
        /// A public static field, which GroupPolicyObject also uses to locate GPOSaved.xml.
        /// </summary>
        public static string DirPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\FileRemoteClient";


        /// <summary>
        /// The "d" format is the current culture's short date, so the date part differs between
        /// cultures. The time part is 24-hour with milliseconds, such as 14:03:07.125.
        /// </summary>
        public static string GetDateTime()
        {
            DateTime dateTime = DateTime.Now;

            return dateTime.ToString("d") + "_" + dateTime.ToString("HH:mm:ss.fff");
        }

        /// <summary>
        /// Only .txt files count, and the extension is lower-cased first, so .TXT matches as well.
        /// With nDays set to 7, a file last written 7.5 days ago is deleted. With nDays set to 0,
        /// every log is deleted, including today's.
        /// </summary>
        public static void DeleteOldLogs(int nDays)
        {
            string[] logFileExtension = { ".txt" };


            DateTime nowDateTime = DateTime.Now;

            var dir = new DirectoryInfo(DirPath + "\\Log");
            if (!dir.Exists)
            {
                return;
            }

            // ToArray takes a snapshot of the list, so deleting files does not disturb the
            // iteration.
            foreach (var logFile in dir.GetFiles().Where(f => logFileExtension.Contains(f.Extension.ToLower())).ToArray())
            {
                if ((nowDateTime - logFile.LastWriteTime).TotalDays >= nDays)
                {
                    File.Delete(logFile.FullName);
                }
            }
        }

        public static void Log(string msg)
        {
            try
            {
                //Directory Path
                var logfilePathName = DirPath + "\\Log\\" + DateTime.Today.ToString("yyyy-MM-dd") + ".txt";
                // The file name comes from DateTime.Today in yyyy-MM-dd form, so all messages from
                // one local day go to the same file.
                var logDir = new DirectoryInfo(DirPath + "\\Log");
                var logFile = new FileInfo(logfilePathName);

                string logData;

                if (!logDir.Exists)
                {
                    Directory.CreateDirectory(DirPath + "\\Log");
                }

                // Both branches write the same line. The check only decides between creating the
                // file and appending to it.
                if (!logFile.Exists)
                {

                    using (var logWriter = new StreamWriter(logfilePathName))
                    {
                        logData = $"{GetDateTime()}, {msg}";
                        logWriter.WriteLine(logData);
                        logWriter.Close();
                    }
                }
                else
                {
                    using (var logWriter = File.AppendText(logfilePathName))
                    {
                        logData = $"{GetDateTime()}, {msg}";
                        logWriter.WriteLine(logData);
                        logWriter.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Logging failures never reach the caller and are reported only through ErrorLog.
                ErrorLog.Logger.Write(e.Message);
            }
        }
        /// <summary>
        /// A zero nSwitch writes to DNS_IP.txt, and any other value writes to FailedDNS_IP.txt. A
        /// message is appended only if no existing line contains it as a substring, so host1 counts
        /// as present once a line holding host10 exists.
        /// </summary>
        public static void WolLog(string msg, int nSwitch)
        {
            try
            {
                //Directory Path
                string logfilePathName;
                if (nSwitch == 0)
                {
                    logfilePathName = DirPath + "\\Config\\DNS_IP.txt";
                }
                else
                {
                    logfilePathName = DirPath + "\\Config\\FailedDNS_IP.txt";
                }
                var logDir = new DirectoryInfo(DirPath + "\\Config");
                var logFile = new FileInfo(logfilePathName);

                string logData;

                if (!logDir.Exists)
                {
                    Directory.CreateDirectory(DirPath + "\\Config");
                }

                if (!logFile.Exists)
                {

                    using (var logWriter = new StreamWriter(logfilePathName))
                    {
                        logData = $"{GetDateTime()}, {msg}";
                        logWriter.WriteLine(logData);
                        logWriter.Close();
                    }
                }
                else
                {


                    // Becomes true when the file already holds the message, which stops the
                    // append.
                    bool checkDNS = false;
                    foreach (string existDNS in File.ReadLines(logfilePathName))
                    {
                        if (existDNS.Contains(msg))
                        {
                            checkDNS = true;
                            break;
                        }
                    }

                    if (!checkDNS)
                    {
                        using (var logWriter = File.AppendText(logfilePathName))
                        {
                            logData = $"{GetDateTime()}, {msg}";
                            logWriter.WriteLine(logData);
                            logWriter.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Logger.Write(e.Message);
            }
        }
    }

}
