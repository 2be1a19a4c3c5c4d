using System;
using System.IO;

namespace RemoteLibrary
{
    /// <summary>
    /// Error log that the catch blocks write to: one line a message, in ErrorLog.txt under the Log
    /// folder. It never throws and never calls LogFile.Log, which calls it back when it fails.
    /// </summary>
    public class ErrorLog
    {
        public static readonly ErrorLog Logger = new ErrorLog();

        public void Write(string message)
        {
            try
            {
                Directory.CreateDirectory(LogFile.DirPath + "\\Log");
                File.AppendAllText(LogFile.DirPath + "\\Log\\ErrorLog.txt", LogFile.GetDateTime() + "," + message + Environment.NewLine);
            }
            catch { }
        }
    }
}
