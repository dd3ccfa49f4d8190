/*
 * Keeps a Connection open in the background. start launches one background thread that checks the
 * connection every 700 ms and calls connect whenever it reports not Connected. stop signals that
 * thread to leave its loop, and a call to start while a thread exists does nothing.
 */
using System.Threading;
using System.Windows;

namespace NORLANIA.HID
{
    //handles the auto_connect when enabled
    public class AutoConnectorThread
    {
        private static readonly int AUTO_CONNECT_REFRESH_INTERVAL = 700;
        private Thread _thread;
        private bool _thread_abort;
        private Connection _connection;

        public AutoConnectorThread( Connection connection )
        {
            _connection = connection;
        }

        public void start()
        {
            if (_thread == null)
            {
                // A background thread does not keep the process alive, so the loop needs no
                // explicit stop at application exit.
                _thread = new Thread(() => thread_task_function()) { IsBackground = true };
                _thread_abort = false;
                _thread.Start();
            }
        }

        public void stop()
        {
            if (_thread != null)
            {
                _thread_abort = true;
                try
                {
                    _thread = null;
                }
                catch
                {

                }
                _thread = null;
            }
        }

        private void thread_task_function()
        {
            // The identity check lets a thread that was started earlier exit on its next pass,
            // even if stop and start have run since and reset the abort flag to false.
            while (!_thread_abort && _thread == Thread.CurrentThread)
            {
                if (!_connection.Connected)
                {
                    _connection.connect();
                }

                Thread.Sleep(AUTO_CONNECT_REFRESH_INTERVAL);
            }
        }
    }
}
