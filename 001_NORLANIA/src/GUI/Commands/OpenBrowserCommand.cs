/*
 * Opens a stored URL with Process.Start, which leaves the choice of program to the shell, and
 * shows failures in a message box.
 */
using System;
using System.Windows;

namespace NORLANIA.GUI.Commands
{
    public class OpenBrowserCommand : UICommandBase
    {
        private readonly string _url;
        public OpenBrowserCommand ( string url )
        {
            _url = url;
        }

        public override void Execute ( object parameter )
        {
            try
            {
                System.Diagnostics.Process.Start ( _url );
            }
            catch( System.ComponentModel.Win32Exception noBrowser )
            {
                // Only this error code shows a message; a Win32Exception with any other code
                // passes without notice.
                if( noBrowser.ErrorCode == -2147467259 )
                    MessageBox.Show ( noBrowser.Message );
            }
            catch( System.Exception other )
            {
                MessageBox.Show ( other.Message );
            }
        }
    }
}
