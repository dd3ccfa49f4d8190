/*
 * Holds the view model shown in a window, disposes the one it replaces, and raises
 * CurrentViewModelChanged. Close sets it to null, which makes IsOpen false.
 */
using NORLANIA.GUI.ViewModels;
using System;

namespace NORLANIA.Stores
{
    public class WindowNavigationStore
    {
        private ViewModelBase _currentViewModel;
        public event Action CurrentViewModelChanged;

        public ViewModelBase CurrentViewModel
        {
            get
            {
                return _currentViewModel;
            }
            set
            {
                // The old view model is disposed before the new one is stored, even when the same
                // instance is assigned again, and the event is raised every time.
                _currentViewModel?.Dispose();
                _currentViewModel = value;
                OnCurrentViewModelChanged();
            }
        }

        public bool IsOpen => CurrentViewModel != null;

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
