/*
 * Drives the software update dialog. Version, changelog, mandatory and admin-rights data come from
 * the static UpdateChecker, and the installed version comes from the context store. Two commands
 * start a download that reports progress. The start command downloads to the default location and
 * installs on success, while the manual command downloads into a folder the user picks and then
 * marks the update as downloaded. A failed download shows the check-connection hint and clears the
 * updating flag. The later command closes the modal, and the exit command ends the application.
 */
using NORLANIA.GUI.Commands;
using NORLANIA.GUI.Services;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Update;
using NORLANIA.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace NORLANIA.GUI.ViewModels
{
    public class SoftwareUpdateViewModel : ViewModelBase
    {
        private readonly ContextStore _contextStore;
        private INavigationService _closeModalNavigationService;
        private double _downloadProgress;
        public ICommand StartUpdateCommand { get; }
        public ICommand ManualDownloadCommand { get; }
        public ICommand LaterCommand { get; }
        public ICommand ExitAppCommand { get; }
        /// <summary>
        /// The pair lets bindings show or hide parts without a converter; both read
        /// UpdateChecker.Mandatory on every get.
        /// </summary>
        public bool IsMandatoryUpdate
        {
            get
            {
                return UpdateChecker.Mandatory;
            }
        }
        public bool IsNotMandatoryUpdate
        {
            get
            {
                return !UpdateChecker.Mandatory;
            }
        }
        /// <summary>
        /// An auto-property without notification, so every place that sets it raises IsUpdating and
        /// IsNotUpdating by hand.
        /// </summary>
        public bool IsUpdating
        {
            get;
            private set;
        }
        public bool IsNotUpdating
        {
            get
            {
                return !IsUpdating;
            }
        }

        /// <summary>
        /// Set only after a successful manual download and never cleared in this class.
        /// </summary>
        public bool IsAlreadyDownloaded
        {
            get;
            private set;
        }
        public bool IsNotAlreadyDownloaded
        {
            get
            {
                return !IsAlreadyDownloaded;
            }
        }
        public bool IsCheckConnectionVisible
        {
            get; private set;
        }
        public bool RequiresAdminRights
        {
            get
            {
                return UpdateChecker.RequiresAdminRights;
            }
        }
        public string ServerVersion
        {
            get
            {
                return UpdateChecker.ServerVersionString;
            }
        }
        public string MaintenanceSoftwareVersion
        {
            get
            {
                return _contextStore.SwVersion;
            }
        }
        public List<string> Changelog
        {
            get
            {
                return UpdateChecker.SummaryChangelog;
            }
        }
        public double DownloadProgress
        {
            get
            {
                return _downloadProgress;
            }
            set
            {
                // Notifies only on a real change, so repeated reports of the same progress value
                // raise nothing.
                if(_downloadProgress != value)
                {
                    _downloadProgress = value;
                    OnPropertyChanged(nameof(DownloadProgress));
                }
            }
        }
        public SoftwareUpdateViewModel(ContextStore contextStore, INavigationService closeModalNavigationService)
        {
            _contextStore = contextStore;
            _closeModalNavigationService = closeModalNavigationService;

            StartUpdateCommand = new ProxyCommand(StartUpdateCommandCallback);
            ManualDownloadCommand = new ProxyCommand(ManualDownloadCommandCallback);
            LaterCommand = new ProxyCommand(LaterCommandCallback);
            ExitAppCommand = new ProxyCommand(ExitAppCommandCallback);
        }

        private async void ManualDownloadCommandCallback(object obj)
        {
            FolderPicker dialog = new FolderPicker();
            dialog.Title = "Select Folder";
            dialog.InputPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            dialog.ShowDialog(null, false);
            // A null ResultPath ends the method without changing any state.
            if (dialog.ResultPath != null)
            {
                // The hint is hidden and the updating flag set before the download starts, so the
                // view shows progress instead of an earlier error.
                IsCheckConnectionVisible = false;
                IsUpdating = true;
                OnPropertyChanged(nameof(IsUpdating));
                OnPropertyChanged(nameof(IsNotUpdating));
                OnPropertyChanged(nameof(IsCheckConnectionVisible));
                
                // Progress<double> captures the synchronization context at construction, here the
                // UI thread, so the callback that sets DownloadProgress runs there.
                Progress<double> downloadProgress = new Progress<double>((p) => { DownloadProgress = p; });
                if (await UpdateChecker.DownloadUpdate(dialog.ResultPath, downloadProgress))
                {
                    // A manual download installs nothing; IsAlreadyDownloaded switches the view to
                    // its downloaded state.
                    IsAlreadyDownloaded = true;
                    IsUpdating = false;
                    OnPropertyChanged(nameof(IsUpdating));
                    OnPropertyChanged(nameof(IsNotUpdating));
                    OnPropertyChanged(nameof(IsAlreadyDownloaded));
                    OnPropertyChanged(nameof(IsNotAlreadyDownloaded));
                }
                else
                {
                    IsCheckConnectionVisible = true;
                    IsUpdating = false;
                    OnPropertyChanged(nameof(IsUpdating));
                    OnPropertyChanged(nameof(IsNotUpdating));
                    OnPropertyChanged(nameof(IsCheckConnectionVisible));
                }
            }
        }

        private void ExitAppCommandCallback(object obj)
        {
            // Shuts down the whole WPF application, not only this dialog.
            Application.Current.Shutdown();
        }

        private async void StartUpdateCommandCallback(object obj)
        {
            IsCheckConnectionVisible = false;
            IsUpdating = true;
            OnPropertyChanged(nameof(IsUpdating));
            OnPropertyChanged(nameof(IsNotUpdating));
            OnPropertyChanged(nameof(IsCheckConnectionVisible));
                
            Progress<double> downloadProgress = new Progress<double>((p) => { DownloadProgress = p; });

            // A null path leaves the choice of download location to UpdateChecker.
            if (await UpdateChecker.DownloadUpdate(null, downloadProgress))
            {
                // On success IsUpdating stays true, because nothing here resets it once
                // installation starts.
                UpdateChecker.InstallUpdate();
            }
            else
            {
                IsCheckConnectionVisible = true;
                IsUpdating = false;
                OnPropertyChanged(nameof(IsUpdating));
                OnPropertyChanged(nameof(IsNotUpdating));
                OnPropertyChanged(nameof(IsCheckConnectionVisible));
            }
        }

        private void LaterCommandCallback(object obj)
        {
            // The injected close-modal service performs the navigation, and no update state is
            // touched.
            _closeModalNavigationService.Navigate();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
