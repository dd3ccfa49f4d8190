/*
 * Re-publishes property changes of its items as OnContentChanged, passing the changed item. It
 * attaches a PropertyChanged handler to each item added and detaches it when the item leaves, so
 * only current members report.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace NORLANIA.Models
{
    public class ContentObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public event Action<T>? OnContentChanged;

        public ContentObservableCollection()
        {
            CollectionChanged += DeviceCollection_CollectionChanged;
        }

        private void DeviceCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (T newItem in e.NewItems)
                {
                    ((INotifyPropertyChanged)newItem).PropertyChanged += Device_PropertyChanged;
                }
            }

            // Replace events carry both lists, so the outgoing item is detached and the incoming
            // one attached.
            if (e.OldItems != null)
            {
                foreach (T oldItem in e.OldItems)
                {
                    ((INotifyPropertyChanged)oldItem).PropertyChanged -= Device_PropertyChanged;
                }
            }
        }

        protected override void ClearItems()
        {
            // Clear raises a Reset event with no OldItems, so handlers must be detached here
            // before the base empties the list.
            foreach (T item in this)
            {
                ((INotifyPropertyChanged)item).PropertyChanged -= Device_PropertyChanged;
            }
            base.ClearItems();
        }

        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            T changedDevice = (T)sender;
            OnContentChanged?.Invoke(changedDevice);
        }
    }
}
