/*
 * Closes the windows whose captions are listed in the comma-separated ClosingWindow appSetting.
 * Each caption is looked up through User32.FindWindowByCaption, and a WM_CLOSE message is sent to
 * the handle found.
 */
namespace RemoteLibrary
{
    public class ManageWindows
    {
        /// <summary>
        /// WM_CLOSE only asks a window to close, so the owning application may prompt the user or
        /// refuse.
        /// </summary>
        private const uint WM_CLOSE = 0x0010;

        public static void CloseWindows()
        {
            var s = GetClosingWindow();

            if (!string.IsNullOrEmpty(s))
            {
                var WindowArray = s.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in WindowArray)
                    CloseWindow(item);
            }
        }

        private static string GetClosingWindow()
        {
            return AppConfiguration.GetAppConfig("ClosingWindow");
        }

        private static void CloseWindow(string sName)
        {
            // A zero handle means no window has that caption. A message is printed and that entry
            // is skipped.
            System.IntPtr hWnd = User32.FindWindowByCaption(System.IntPtr.Zero, sName);
            if (hWnd == System.IntPtr.Zero)
            {
                System.Console.WriteLine("can not found it");
                return;
            }

            // SendMessage waits until the target window has handled the message, so a window that
            // shows a dialog in response can hold up this call.
            User32.SendMessage(hWnd, WM_CLOSE, System.IntPtr.Zero, System.IntPtr.Zero);
        }
    }
}
