/*
 * Connects to a device that is listed in the Prilano2 store, switches it into maintenance mode,
 * copies its device info block and every parameter read into the Prilano2 model, and then starts
 * an optional server lookup for the warranty end. All reads run one after another on the calling
 * thread, so an exception from any step stops the rest. MaintenanceMode stays false during the
 * reads and becomes true, followed by a store Update, only after every read has finished.
 */
using NORLANIA.Models;
using NORLANIA.Server;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;

namespace NORLANIA.HID.Commands
{
	public class ConnectToAndReadAllCommand : ProtocolCommandBase
	{
		private Prilano2 _prilano { get; set; }
		private Prilano2Store _prilano2Store;
		private readonly ContextStore _contextStore;

		public ConnectToAndReadAllCommand(Prilano2 prilano)
		{
			_prilano = prilano;
			_prilano2Store = App.ServiceManager.RequestServiceOfType<Prilano2Store>();
			_contextStore = App.ServiceManager.RequestServiceOfType<ContextStore>();
		}
		public override void Execute()
		{
			_prilano.MaintenanceMode = false;
			try
			{
				// If the device is no longer in the store list, nothing is sent. An exception from
				// the membership check itself is swallowed, and the command carries on as though
				// the device were listed.
				if (!_prilano2Store.List.Contains(_prilano))
				{
					return;
				}
			}
			catch
			{ }
			// The MAC bytes are decoded as UTF-8 text only for this log line.
			Console.WriteLine("SYVALIXCommands ConnectToAndReadAllCommandMac: " + Encoding.UTF8.GetString(_prilano.Mac));
			// These four steps run before any read below, so the reads go to a connected device
			// that is already in maintenance mode.
			new ConnectToBeaconCommand(_prilano).Execute();
			new AccessWithMaintenanceRightsCommand().Execute();
			new MakeToneCommand().Execute();
			new SetToMaintenanceModeCommand(true).Execute();

			_prilano.SelfTest = new ReadSelfTestCommand().Read();

			ReadDeviceInfoCommand readDeviceInfoCommand = new ReadDeviceInfoCommand();
			readDeviceInfoCommand.Execute();
			byte[] infoResult = readDeviceInfoCommand.Result;

			# region read Versions, serial number and language
			// The info block is read at fixed offsets. Bytes 2 to 4 are single values, then come
			// four 6-byte versions at 5, 11, 17 and 23, two 2-byte versions at 29 and 31, and
			// single bytes at 33 and 34, so the block needs at least 35 bytes. For example, the
			// firmware version is bytes 5 to 10.
			_prilano.Family = infoResult[2];
			_prilano.DeviceType = infoResult[3];
			_prilano.HardwareIndex = infoResult[4];
			_prilano.FirmwareVersionWithSVN = new BarryVersion(infoResult.SubArray(5, 6));
			_prilano.BootloaderVersionWithSVN = new BarryVersion(infoResult.SubArray(11, 6));
			_prilano.FirmwareBLEVersionWithSVN = new BarryVersion(infoResult.SubArray(17, 6));
			_prilano.BootloaderBLEVersionWithSVN = new BarryVersion(infoResult.SubArray(23, 6));
			_prilano.GUIVersion = new BarryVersion(infoResult.SubArray(29, 2));
			_prilano.AudioVersion = new BarryVersion(infoResult.SubArray(31, 2));
			_prilano.AudioVoiceType = infoResult[33];
			_prilano.BatteryLevel = infoResult[34];
			_prilano.SerialNumber = ParameterCommandRead.ReadSerialNumber();
			_prilano.InventoryNumber = ParameterCommandRead.ReadInventoryNumber();
			_prilano.Language = ParameterCommandRead.ReadLanguage();
			_prilano.GroupCheckDistance = ParameterCommandRead.ReadGroupCheckMode();
			#endregion

			_prilano.Bluetooth = ParameterCommandRead.ReadBLEEnable();
			_prilano.ProSearch = ParameterCommandRead.ReadProsearchMode();
			_prilano.AudioGuidance = ParameterCommandRead.ReadToneMode();
			_prilano.FineSearchGuidance = ParameterCommandRead.ReadPinpointLook();
			_prilano.ProCheck = ParameterCommandRead.ReadGroupcheckPro();
			_prilano.AutoRevertSearchToSend = ParameterCommandRead.ReadAutoRevertSend();
			_prilano.AutoRevertSearchToSendTimeout = ParameterCommandRead.ReadRevertTimeout();
			_prilano.VitalData = ParameterCommandRead.ReadVitalInfo();
			_prilano.BatteryType = ParameterCommandRead.ReadBatteryType();
			_prilano.NextServiceDate = ParameterCommandRead.ReadNextServiceDate();
			_prilano.LastServiceDate = ParameterCommandRead.ReadLastServiceDate();
			_prilano.ManufacturingDate = ParameterCommandRead.ReadManufactureDate();
			_prilano.ShowGroupCheckMenuVisibility = ParameterCommandRead.ReadShowGroupCheck();
			_prilano.ShowSettingsMenuVisibility = ParameterCommandRead.ReadShowUserSettings();
			_prilano.ShowServiceInfoMenuVisibility = ParameterCommandRead.ReadShowMenuService();
			_prilano.VoiceGuidance = ParameterCommandRead.ReadVoiceEnable();
			_prilano.SilentMode = ParameterCommandRead.ReadSilentMode();
			_prilano.DarkMode = ParameterCommandRead.ReadDarkMode();
			_prilano.CtlShowMenus = ParameterCommandRead.ReadCtlShowMenus();
			_prilano.VoiceGuidanceUnlock = ParameterCommandRead.ReadVoiceGuidanceUnlock();
			_prilano.TotalOperatingDuration = ParameterCommandRead.ReadTotalOperatingDuration();
			_prilano.TotalTimeInSearchMode = ParameterCommandRead.ReadTotalTimeInSearchMode();
			_prilano.SerialSupply = ParameterCommandRead.ReadSerialSupply();

			// The method is async void, so control returns here at its first unfinished await.
			// MaintenanceMode and the store Update below therefore run before any server answer,
			// and that answer may write the warranty date onto the same object later.
			LoadDeviceInfoFromServer(_prilano);
			_prilano.MaintenanceMode = true;
			_prilano2Store.Update();
		}

		/// <summary>
		/// Calls our server to get device information. Loaded information is stored in the recevied Prilano object.
		/// Only checks for warranty end at the moment.
		/// </summary>
		/// <param name="prilano"></param>
		private async void LoadDeviceInfoFromServer(Prilano2 prilano)
		{
			// Nothing is requested when the server is switched off in settings.
			if (!_contextStore.Settings.server_active)
				return;

			// only read device info if not already loaded, as this won't change while connected
			if (!prilano.DeviceInfoRequested)
			{
				// only request if serial number looks valid
				if (!string.IsNullOrWhiteSpace(prilano.SerialNumber) && prilano.SerialNumber.Length == 10)
				{
					// Only a serial number of exactly 10 characters is sent, and any exception
					// from the request is logged and dropped.
					try
					{
						DeviceInformationResponse deviceInformationResponse = new DeviceInformationResponse();
						// A license level of 100 or more selects SendAsync(true), and any lower
						// level selects SendAsync(false).
						if ((uint)license.NORLANIALicenseManager.Instance.ActiveLicense.Level >= 100)
						{
							deviceInformationResponse = await new DeviceInformationRequest(prilano.SerialNumber).SendAsync(true);
						}
						else
						{
							deviceInformationResponse = await new DeviceInformationRequest(prilano.SerialNumber).SendAsync(false);
						}

						if (deviceInformationResponse.StatusCode == System.Net.HttpStatusCode.OK)
						{
							// DeviceInfoRequested is set only on an OK status, so after any other
							// status the next connect asks again.
							prilano.DeviceInfoRequested = true;
							if (deviceInformationResponse.Serialnumber != null)
							{
								if (deviceInformationResponse.WarrantyDate != null)
								{
									// The warranty date arrives as Unix milliseconds and is
									// converted from UTC to local time. If the response has no
									// serial number or no date, the warranty field is left
									// unchanged.
									DateTime warrantyDate = UtcDateTime.ToLocal(UtcDateTime.FromUnixMillisecond((long)deviceInformationResponse.WarrantyDate));
									prilano.WarrantyExpires = new BarryDate(warrantyDate);
								}
							}
						}
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex.ToString());
					}
				}
			}
		}
	}
}
