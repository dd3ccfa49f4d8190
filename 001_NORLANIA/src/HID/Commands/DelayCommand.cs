/*
 * Blocks the calling thread for the given number of milliseconds, so a command sequence can pause
 * between steps.
 */
using System.Threading;
namespace NORLANIA.HID.Commands
{
    internal class DelayCommand : ProtocolCommandBase
    {
        private readonly int _milliseconds;
        
        public DelayCommand(int milliseconds)
        {
            _milliseconds = milliseconds;
        }

        public override void Execute()
        {
            Thread.Sleep(_milliseconds);            
        }

    }
}
