/*
 * Reads a named value under a fixed key in HKEY_LOCAL_MACHINE and returns it as text.
 * GetInstallPath tries one path and falls back to a second when the first gives null. Both paths
 * are the same string here, so the fallback repeats the same read.
 */
using Microsoft.Win32;
using System;

namespace RemoteLibrary
{
    public class InstalledApps
    {
        /// <summary>
        /// 프로그램의 설치경로를 얻는 메소드
        /// </summary>
        /// <param name="keyName">설치되어 있는 프로그램 명</param>
        /// <returns></returns>
        public static string GetInstallPath(string keyName)
        {
            string regPath = @"SYSTEM\CurrentControlSet\Control\Print\Monitors";
            string pregPath = @"SYSTEM\CurrentControlSet\Control\Print\Monitors";
            // The detail method returns an empty string, not null, when the key exists but the
            // value does not. The fallback therefore runs only when the key is missing or an
            // exception occurred.
            string installPath = InstalledApps.GetInstallPathDetail(regPath, keyName);

            if (installPath == null)
            {
                installPath = InstalledApps.GetInstallPathDetail(pregPath, keyName);
            }

            return installPath;
        }

        private static string GetInstallPathDetail(string regPath, string keyName)
        {
            try
            {
                string sPath = string.Empty;
                RegistryKey keyHklm = Registry.LocalMachine;
                RegistryKey key = keyHklm.OpenSubKey(regPath, false);

                if (key == null)
                {
                    return null;
                }

                // string.Format turns a null value into an empty string. A non-string value, such
                // as a DWORD, comes back as its ToString text.
                sPath = string.Format(@"{0}", key.GetValue(keyName));
                key.Close();

                return sPath;
            }
            catch (Exception)
            {
                // Any exception, such as being denied access to the key, is reported to the caller
                // as null.
                return null;
            }
        }
    }

}
