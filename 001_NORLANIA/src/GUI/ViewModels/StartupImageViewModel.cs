/*
 * Edits the pending startup image and owner entry on a MergedPrilano2Store that combines the
 * selected devices. The getters read Image and Owner in three states. Null means no pending
 * change. The shared SyvalixImageInfo.CLEAR_INSTANCE means an explicit clear, shown as a blank
 * bitmap. Any other instance carries a new file or text. Each command writes these fields and then
 * calls OnManualUpdateWhenChanged; the store's OnChanged event leads to UpdateAllProperties, which
 * re-raises the bindings. Restoring from disk reads a saved file for the merged serial number on a
 * worker thread.
 */
using NORLANIA.FileHandling;
using NORLANIA.GUI.Commands;
using NORLANIA.Stores;
using NORLANIA.Util;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace NORLANIA.GUI.ViewModels
{
	public class StartupImageViewModel : ViewModelBase
	{
		private MergedPrilano2Store _merged;
		private readonly ContextStore _contextStore;
		/// <summary>
		/// Set before each change to Image so that the next OnChanged refresh re-raises
		/// StartupImage. UpdateAllProperties clears it after that one use, so refreshes caused by
		/// other changes leave the image binding alone.
		/// </summary>
		private bool _startupImageChanged;
		public ICommand OpenFolderBrowserDialogCommand { get; }
		public ICommand ClearImageButtonCommand { get; }
		public ICommand UndoChangesCommand { get; }
		public ICommand RevertToDefaultImageCommand { get; }
		public ICommand RestoreDiskBackupButtonCommand { get; }

		public bool AreAllSelectedPrilanoReady
		{
			get
			{
				return _merged.AreAllPrilanoStatusIconReady();
			}
		}

		public bool IsClearChangesButtonVisible
		{
			get
			{
				// True while either field holds any pending value, including an explicit clear.
				return _merged.Image != null || _merged.Owner != null;
			}
		}

		public bool IsDeviceDescriptionVisible
		{
			get
			{
				return !_contextStore.Settings.hide_individual_device_descriptions;
			}
		}

		public BitmapSource StartupImage
		{
			get
			{
				if (_merged.Image == null)
				{
					return null;
				}
				else if (_merged.Image == SyvalixImageInfo.CLEAR_INSTANCE)
				{
					return BlankBitmapSource.Instance;
				}
				else
				{
					return _merged.Image.BitmapSource;
				}
			}
		}

		public string OwnerTextBox
		{
			get
			{
				if (_merged.Owner == null || _merged.Owner == SyvalixImageInfo.CLEAR_INSTANCE)
				{
					return "";
				}
				else
				{
					return _merged.Owner.Text;
				}
			}
			// Empty text stores CLEAR_INSTANCE instead of null, so clearing still counts as a
			// pending change. A fresh SyvalixImageInfo is created before writing, so the shared
			// CLEAR_INSTANCE is never modified.
			set
			{
				if (value != "")
				{
					if (_merged.Owner == null || _merged.Owner == SyvalixImageInfo.CLEAR_INSTANCE)
					{
						// A fresh instance replaces null or CLEAR_INSTANCE before any text is
						// written.
						_merged.Owner = new SyvalixImageInfo();
					}
					_merged.Owner.Text = value;
				}
				else
				{
					_merged.Owner = SyvalixImageInfo.CLEAR_INSTANCE;
				}
				_merged.OnManualUpdateWhenChanged();
			}
		}
		public BitmapSource OwnerImage
		{
			get
			{
				if (_merged.Owner == null)
				{
					return null;
				}
				else if (_merged.Owner == SyvalixImageInfo.CLEAR_INSTANCE)
				{
					return BlankBitmapSource.Instance;
				}
				else
				{
					return _merged.Owner.BitmapSource;
				}
			}
		}

		public StartupImageViewModel(MergedPrilano2Store merged, ContextStore contextStore)
		{
			_merged = merged;
			_contextStore = contextStore;

			OpenFolderBrowserDialogCommand = new ProxyCommand(OpenFolderBrowserDialogCommandCallback);
			ClearImageButtonCommand = new ProxyCommand(ClearImageButtonCommandCallback);
			UndoChangesCommand = new ProxyCommand(UndoChangesCommandCallback);
			RevertToDefaultImageCommand = new ProxyCommand(RevertToDefaultImageCommandCallback);
			RestoreDiskBackupButtonCommand = new ProxyCommand(RestoreDiskBackupButtonCommandCallback);

			OnPropertyChanged(nameof(StartupImage));

			_merged.OnChanged += _merged_OnChanged;
			_contextStore.CurrentSettingsChanged += _contextStore_CurrentSettingsChanged;
		}

		private void _contextStore_CurrentSettingsChanged()
		{
			OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
		}

		private void OpenFolderBrowserDialogCommandCallback(object parameter)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.DefaultExt = ".png";
			dialog.Filter = "Image Files(*.BMP; *.JPG; *.PNG)| *.BMP; *.JPG; *.PNG";

			//Determine if a file was selected
			bool? result = dialog.ShowDialog();
			if (result == true)
			{
				_startupImageChanged = true;
				//Get the path of the specified file
				string filePath = dialog.FileName;

				SyvalixImageInfo info = new SyvalixImageInfo();
				info.File = filePath;

				_merged.Image = info;
				_merged.OnManualUpdateWhenChanged();
			}
		}

		public void ClearImageButtonCommandCallback(object alksjd)
		{
			_startupImageChanged = true;

			_merged.Image = SyvalixImageInfo.CLEAR_INSTANCE;
			_merged.OnManualUpdateWhenChanged();
		}

		/// <summary>
		/// Setting both fields to null drops every pending change. The revert-to-default command
		/// instead stores explicit clears, which still count as pending.
		/// </summary>
		private void UndoChangesCommandCallback(object parameter)
		{
			_startupImageChanged = true;

			_merged.Image = null;
			_merged.Owner = null;
			_merged.OnManualUpdateWhenChanged();
		}

		private void RevertToDefaultImageCommandCallback(object parameter)
		{
			_startupImageChanged = true;

			_merged.Image = SyvalixImageInfo.CLEAR_INSTANCE;
			_merged.Owner = SyvalixImageInfo.CLEAR_INSTANCE;
			_merged.OnManualUpdateWhenChanged();
		}

		/// <summary>
		/// This is for when restoring backup from disk
		/// </summary>
		/// <param name="parameter"></param>
		private void RestoreDiskBackupButtonCommandCallback(object parameter)
		{
			_startupImageChanged = true;

			try_restore_last_state();
		}

		/// <summary>
		/// Does nothing unless the merged serial number is Defined. The file read runs in Task.Run
		/// so the dialog thread keeps responding, and the await returns before the store is
		/// written. Only the non-null parts of the file are applied, so a file holding just an
		/// owner leaves the pending image as it was. A null result shows an information message
		/// instead.
		/// </summary>
		private async void try_restore_last_state()
		{
			if (_merged.Merged.SerialNumber.Defined)
			{
				string serial = _merged.Merged.SerialNumber.Value;

				PrilanoStartupInfoFile startupInformation = await Task.Run(() =>
				{
					PrilanoStartupInfoFile result = PrilanoStartupInfoFile.read_full_automatic(serial);
					return result;
				});

				if (startupInformation != null)
				{
					if (startupInformation.Owner != null)
					{
						_merged.Owner = startupInformation.Owner;
						_merged.OnManualUpdateWhenChanged();
					}

					if (startupInformation.Image != null)
					{
						_merged.Image = startupInformation.Image;
						// Set again because the owner update above can raise OnChanged, and that
						// refresh clears the flag set by the button. Without this, StartupImage
						// would not be re-raised for the restored image.
						_startupImageChanged = true;
						_merged.OnManualUpdateWhenChanged();
					}
				}
				else
				{
					MessageBox.Show(TranslationSource.Instance["xd027_start_up_image_no_local_information"], TranslationSource.Instance["xd028_start_up_image_startup_images"], MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}
		}

		private void _merged_OnChanged()
		{
			UpdateAllProperties();
		}

		private void UpdateAllProperties()
		{
			OnPropertyChanged(nameof(AreAllSelectedPrilanoReady));
			OnPropertyChanged(nameof(OwnerImage));
			OnPropertyChanged(nameof(OwnerTextBox));
			
			// StartupImage is re-raised only after an image change. All other properties are
			// re-raised on every store change.
			if (_startupImageChanged)
			{
				OnPropertyChanged(nameof(StartupImage));
				_startupImageChanged = false;
			}

			OnPropertyChanged(nameof(IsClearChangesButtonVisible));
			OnPropertyChanged(nameof(IsDeviceDescriptionVisible));
		}

		public override void Dispose()
		{
			_merged.OnChanged -= _merged_OnChanged;
			_contextStore.CurrentSettingsChanged -= _contextStore_CurrentSettingsChanged;
			base.Dispose();
		}
	}
}
