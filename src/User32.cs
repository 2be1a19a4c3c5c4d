using System;
using System.Runtime.InteropServices;

namespace RemoteLibrary
{
    public class User32
    {
        /// <summary>
        /// FindWindow with no class name: finds a top-level window by its caption alone.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindowByCaption(IntPtr zeroOnly, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
    }
}
