/*
 * Holds the main view model. Assigning a new one disposes the old one before storing it and
 * raising CurrentViewModelChanged, so a replaced view model must not be reused.
 */
using NORLANIA.GUI.Views.Service_Views;
using NORLANIA.GUI.ViewModels;
using System;

namespace NORLANIA.Stores
{
    public class NavigationStore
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

        private void OnCurrentViewModelChanged()
        {
            CurrentViewModelChanged?.Invoke();
        }
    }
}
