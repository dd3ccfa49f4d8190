using System.Threading.Tasks;

namespace NORLANIA.Server
{
    public abstract class ServerCommandBase
    {
        /// <summary>
        /// Main execution method.
        /// </summary>
        /// <remarks>
        /// Called by command handler thread.
        /// If a communication error occurs, it should throw an exception.
        /// </remarks>
        public abstract void Execute();
        
        /// <summary>
        /// Null until ReStart, which Enqueue calls before queueing.
        /// </summary>
        public TaskCompletionSource<object> Tcs { get; private set; }
        
        /// <summary>
        /// A fresh source per enqueue lets the same command object be queued again; each Enqueue
        /// returns a new task.
        /// </summary>
        public void ReStart()
        {
            Tcs = new TaskCompletionSource<object>();
        }
    }
}
