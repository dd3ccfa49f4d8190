/*
 * Raises property change notifications, either at once or after a delay; each debounced name holds
 * one pending timer in a shared dictionary, and Dispose cancels all pending ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Timers;

namespace NORLANIA.GUI.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each call restarts the wait, so calls 100 ms apart with time 300 raise one event 300 ms
        /// after the last; propertyName must not be null because it is a dictionary key.
        /// </summary>
        protected void OnPropertyChangedDebounce(string propertyName = null, int time = 300)
        {
            lock (debounceTimers)
            {
                if(debounceTimers.ContainsKey(propertyName))
                {
                    debounceTimers[propertyName].Stop();
                    debounceTimers[propertyName].Dispose();
                }

                Timer timer = new Timer(time);
                timer.Elapsed += (sender, args) => 
                {
                    lock (debounceTimers)
                    {
                        timer.Stop();
                        timer.Dispose();

                        debounceTimers.Remove(propertyName);
                    }

                    // Raised on a timer thread and outside the lock, so handlers never run while
                    // the dictionary is held.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); 
                };
                debounceTimers[propertyName] = timer;
                timer.Start();
            }
        }

        /// <summary>
        /// Also serves as the lock for every access from callers, timers and Dispose.
        /// </summary>
        private Dictionary<string, Timer> debounceTimers = new Dictionary<string, Timer>();

        public virtual void Dispose()
        {
            lock (debounceTimers)
            {
                foreach(var v in debounceTimers.Values)
                {
                    v.Stop();
                    v.Dispose();
                }
                debounceTimers.Clear();
            }
        }
    }
}
