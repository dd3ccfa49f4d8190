/*
 * Feeds the status bar with device counts, the command queue length and a server state icon with
 * its tooltip. Each value is read live in its getter from a store or singleton. The constructor
 * subscribes to five change sources, and each handler re-raises only the properties that depend on
 * that source. Dispose detaches handlers before the base cleanup.
 */
using NORLANIA.HID;
using NORLANIA.Stores;
using NORLANIA.Util;

namespace NORLANIA.GUI.ViewModels
{
	public class StatusbarViewModel : ViewModelBase
	{
		public int TotalDevices
		{
			get
			{
				// Counts every device in the store, while SelectedDevices counts only those in the
				// merged selection.
				return _prilanoStore.List.Count;
			}
		}

		public int SelectedDevices
		{
			get
			{
				return _selectedPrilanoStore.Merged.List.Count;
			}
		}

		public string StateMessage
		{
			get
			{
				// The translated queue text, a space and the current queue count, for example
				// "<text> 3".
				return TranslationSource.Instance["xm052_queue"] + " " + SYVALIXCommandHandler.Instance.Count.ToString();
			}
		}

		public string ServerStateIcon
		{
			// Compares ServerStatus against each known state in turn and returns a view icon name.
			// Any state not listed returns "error".
			get
			{
				if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.OFF)
				{
					return "cloud_off";
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.ON)
				{
					return "cloud_queue";
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.READY)
				{
					return "cloud_done";
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.SYNC)
				{
					return "cloud";
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.TIMEOUT)
				{
					return "pause";
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.UPLOAD)
				{
					return "cloud_upload";
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.DOWNLOAD)
				{
					return "cloud_download";
				}
				else
				{
					return "error";
				}
			}
		}

		public string ServerStateIconTooltip
		{
			// Follows the same state order as the icon but returns translated text. The fallback
			// "error" is returned untranslated.
			get
			{
				if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.OFF)
				{
					return TranslationSource.Instance["xm170_server_state_tooltip_off"];
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.ON)
				{
					return TranslationSource.Instance["xm171_server_state_tooltip_on"];
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.READY)
				{
					return TranslationSource.Instance["xm172_server_state_tooltip_ready"];
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.SYNC)
				{
					return TranslationSource.Instance["xm173_server_state_tooltip_sync"];
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.TIMEOUT)
				{
					return TranslationSource.Instance["xm174_server_state_tooltip_timeout"];
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.UPLOAD)
				{
					return TranslationSource.Instance["xm175_server_state_tooltip_upload"];
				}
				else if (_norlaniaConfigurationsStore.CurrentNORLANIAConfigurations.ServerStatus == Models.ServerState.DOWNLOAD)
				{
					return TranslationSource.Instance["xm176_server_state_tooltip_download"];
				}
				else
				{
					return "error";
				}
			}
		}

		private readonly Prilano2Store _prilanoStore;
		private readonly MergedPrilano2Store _selectedPrilanoStore;
		private readonly NORLANIAConfigurationsStore _norlaniaConfigurationsStore;

		public StatusbarViewModel(Prilano2Store prilanoStore, MergedPrilano2Store selectedPrilanoStore, NORLANIAConfigurationsStore norlaniaConfigurationsStore)
		{
			_prilanoStore = prilanoStore;
			_selectedPrilanoStore = selectedPrilanoStore;
			_norlaniaConfigurationsStore = norlaniaConfigurationsStore;
			_prilanoStore.CurrentPrilano2Changed += _prilanoStore_CurrentPrilano2Changed;
			_selectedPrilanoStore.OnChanged += _selectedPrilanoStore_OnChanged;
			_norlaniaConfigurationsStore.CurrentNORLANIAConfigurationsChanged += _norlaniaConfigurationsStore_CurrentNORLANIAConfigurationsChanged;
			SYVALIXCommandHandler.Instance.amount_change += OnMessageChanged;
			TranslationSource.Instance.PropertyChanged += OnCurrentTranslationSourceChanged;
		}

		/// <summary>
		/// Both values depend on the same ServerStatus, so both are re-raised together.
		/// </summary>
		private void _norlaniaConfigurationsStore_CurrentNORLANIAConfigurationsChanged()
		{
			OnPropertyChanged(nameof(ServerStateIcon));
			OnPropertyChanged(nameof(ServerStateIconTooltip));
		}

		private void _prilanoStore_CurrentPrilano2Changed()
		{
			OnPropertyChanged(nameof(TotalDevices));
		}

		private void _selectedPrilanoStore_OnChanged()
		{
			OnPropertyChanged(nameof(SelectedDevices));
		}

		private void OnMessageChanged()
		{
			OnPropertyChanged(nameof(StateMessage));
		}

		private void OnCloudChanged()
		{
			OnPropertyChanged(nameof(ServerStateIcon));
		}

		/// <summary>
		/// Any property change on the translation source re-raises StateMessage, since its prefix
		/// is translated text.
		/// </summary>
		private void OnCurrentTranslationSourceChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(StateMessage));
		}

		public override void Dispose()
		{
			_prilanoStore.CurrentPrilano2Changed -= _prilanoStore_CurrentPrilano2Changed;
			_selectedPrilanoStore.OnChanged -= _selectedPrilanoStore_OnChanged;
			SYVALIXCommandHandler.Instance.amount_change -= OnMessageChanged;
			TranslationSource.Instance.PropertyChanged -= OnCurrentTranslationSourceChanged;
			base.Dispose();
		}
	}
}
