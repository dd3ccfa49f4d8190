using System;
using NORLANIA.Util;

namespace NORLANIA.GUI.Commands
{
    /// <summary>
    /// Shows a folder dialog at the current path and hands the chosen folder to setPath. Nothing is
    /// set when the dialog is cancelled.
    /// </summary>
    public class SelectFolderCommand : UICommandBase
    {
        private readonly Action<string> _setPath;
        private readonly Func<string> _getCurrentPath;

        public SelectFolderCommand(Action<string> setPath, Func<string> getCurrentPath)
        {
            _setPath = setPath;
            _getCurrentPath = getCurrentPath;
        }

        public override void Execute(object parameter)
        {
            FolderPicker dialog = new FolderPicker();
            dialog.InputPath = _getCurrentPath();
            if (dialog.ShowDialog() == true)
            {
                _setPath(dialog.ResultPath);
            }
        }
    }
}
