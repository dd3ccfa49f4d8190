/*
 * Runs server commands one at a time on a single background thread. Enqueue gives a command a
 * fresh completion source and puts it on a blocking queue. The handler thread takes commands in
 * order, runs Execute against the current IServer handler, and completes or faults that command's
 * task. change_event is raised before and after each command and after apply replaces the handler,
 * so listeners can re-read StatusIcon.
 */
using NORLANIA.FileHandling;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace NORLANIA.Server
{
    public class ServerManager
    {
        public static ServerManager _global_inst = new ServerManager();
        private BlockingCollection<ServerCommandBase> _queue = new BlockingCollection<ServerCommandBase>();
        private Thread _thread;
        private bool _executing;
        private IServer _handler = new ServerMockup();

        public event Action change_event;

        public ServerManager()
        {
            start_thread();
        }

        public IServer Handler
        {
            get => _handler;
        }

        public static ServerManager Instance
        {
            get => _global_inst;
        }

        public string StatusIcon
        {
            get
            {
                // The server setting is checked first, so with the server off the icon is
                // cloud_off even while commands are queued or running.
                if (!App.ServiceManager.RequestServiceOfType<Stores.ContextStore>().Settings.server_active) { return "cloud_off"; }
                if (_executing || _queue.Count > 0) { return "cloud"; }
                return "cloud_done";
            }
        }

        public void apply()
        {
            Settings settings = App.ServiceManager.RequestServiceOfType<Stores.ContextStore>().Settings;
            _handler = new ServerMockup();
            change_event?.Invoke();
        }

        private void start_thread()
        {
            if (_thread == null)
            {
                _thread = new Thread(task_handler);
                _thread.Name = "Command handler thread";
                _thread.Priority = ThreadPriority.Normal;
                // As a background thread it does not keep the process alive when the application
                // exits.
                _thread.IsBackground = true;
                _thread.Start();
                Console.WriteLine("Command handler thread started");
            }
        }

        private void stop_thread()
        {
            if (_thread != null)
            {
                _thread.Abort();
                _thread = null;
                Console.WriteLine("Command handler thread stopped");
            }
        }

        public void shutdown()
        {
            stop_thread();
        }

        public Task Enqueue(ServerCommandBase command)
        {
            // ReStart must come before Add, because once a command is queued the handler thread
            // may complete its Tcs at any moment.
            command.ReStart();
            _queue.Add(command);
            return command.Tcs.Task;
        }

        private void task_handler()
        {
            while (true)
            {
                Console.WriteLine("Server Command Handler Waiting");
                // Take blocks until a command arrives, so the loop idles without spinning.
                var command = _queue.Take();
                try
                {
                    _executing = true;
                    // change_event is raised on this handler thread, not on the thread that
                    // enqueued the command.
                    change_event?.Invoke();
                    command.Execute();
                    command.Tcs.SetResult(null);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    // An exception from Execute faults the returned task instead of ending the
                    // loop, so later commands still run.
                    command.Tcs.SetException(ex);
                }
                _executing = false;
                change_event?.Invoke();
            }
        }
    }
}
