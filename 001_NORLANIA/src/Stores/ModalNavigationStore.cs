/*
 * Holds the view model shown in the modal area. Each assignment disposes the previous view model
 * before storing the new one and notifying, and Close does this with null. IsOpen excludes the two
 * service-history view models, which IsServiceHistoryOpen reports separately.
 */
using System;
using NORLANIA.GUI.ViewModels;

namespace NORLANIA.Stores
{
    public class ModalNavigationStore
    {
        private ViewModelBase _currentViewModel;

        public event Action CurrentViewModelChanged;

        public ViewModelBase CurrentViewModel
        {
            get => _currentViewModel;
            set
            {
                _currentViewModel?.Dispose();

                _currentViewModel = value;
                OnCurrentViewModelChanged();
            }
        }

        public bool IsOpen => CurrentViewModel != null && !IsServiceHistoryOpen;
        public bool IsServiceHistoryOpen => CurrentViewModel is AddDeviceRecordViewModel || CurrentViewModel is LatestDeviceInfoViewModel;

        public void Close()
        {
            CurrentViewModel = null;
        }

        private void OnCurrentViewModelChanged()
        {
            CurrentViewModelChanged?.Invoke();
        }
    }
}
