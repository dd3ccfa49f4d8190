using System;
using System.Windows;
using System.Windows.Interop;

namespace NORLANIA.Util
{
    /// <summary>
    /// Lets the user choose a folder, starting at InputPath. ResultPath stays null when the dialog
    /// is cancelled.
    /// </summary>
    public class FolderPicker
    {
        public string Title { get; set; }
        public string InputPath { get; set; }
        public string ResultPath { get; private set; }

        /// <summary>
        /// Unless throwOnError is set, a dialog that cannot be shown gives null.
        /// </summary>
        public bool? ShowDialog(Window owner = null, bool throwOnError = false)
        {
            ResultPath = null;
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = Title ?? string.Empty, SelectedPath = InputPath ?? string.Empty })
            {
                var ownerWindow = new System.Windows.Forms.NativeWindow();
                try
                {
                    if (owner != null)
                        ownerWindow.AssignHandle(new WindowInteropHelper(owner).Handle);
                    if (dialog.ShowDialog(owner == null ? null : ownerWindow) != System.Windows.Forms.DialogResult.OK)
                        return false;
                }
                catch (Exception) when (!throwOnError)
                {
                    return null;
                }
                finally
                {
                    ownerWindow.ReleaseHandle();
                }
                ResultPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
