using System.Runtime.InteropServices;

namespace updater
{
    public static class TaskbarHelper
    {
        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)] string AppID);

        /// <summary>
        /// Groups this process's taskbar entry under the given ID. The returned HRESULT is ignored.
        /// </summary>
        public static void SetAppUserModelID(string appId) {
            SetCurrentProcessExplicitAppUserModelID(appId);
        }
    }
}
