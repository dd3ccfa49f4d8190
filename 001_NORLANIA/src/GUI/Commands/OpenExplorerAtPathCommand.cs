/*
 * Opens Windows Explorer with the stored path as its argument. The parameter is ignored, and start
 * errors are not caught here.
 */
using System.Diagnostics;

namespace NORLANIA.GUI.Commands
{
    public class OpenExplorerAtPathCommand : UICommandBase
    {
        private string _path;

        public OpenExplorerAtPathCommand ( string path )
        {
            _path = path;
        }

        public override void Execute( object parameter )
        {
            Process.Start ("explorer.exe", _path);
        }
    }
}
