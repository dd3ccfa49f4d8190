/*
 * Connects to a device and writes only the parameters whose merged entry is marked Changed, taking
 * each value from the data model while the device model supplies the connection and family. Writes
 * run one at a time in the listed order, so an exception stops the remaining ones.
 */
using NORLANIA.Models;
using System;

namespace NORLANIA.HID.Commands
{
	public class WriteAllChangesCommand : ProtocolCommandBase
	{
		private readonly Prilano2 _device;
		private readonly Prilano2 _data;
		private readonly MergedPrilano2 _merged;

		public WriteAllChangesCommand(Prilano2 device, Prilano2 data, MergedPrilano2 merged)
		{
			_device = device;
			_data = data;
			_merged = merged;
		}
		public override void Execute()
		{
			Console.WriteLine("SYVALIXCommands WriteAllChangesCommandMac: " + _device.Mac?.ToString());
			new ConnectToBeaconCommand(_device).Execute();
			// Only family 1 devices get these six parameters; for example, a family 2 device with
			// only Language changed gets a connect and no write.
			if (_device.Family == 1)
			{
				if (_merged.Language.Changed)
					ParameterCommandWrite.writeLanguage(_data);
				if (_merged.ProSearch.Changed)
					ParameterCommandWrite.writeProsearchMode(_data);
				if (_merged.AudioGuidance.Changed)
					ParameterCommandWrite.writeToneMode(_data);
				if (_merged.FineSearchGuidance.Changed)
					ParameterCommandWrite.writePinpointLook(_data);
				if (_merged.ProCheck.Changed)
					ParameterCommandWrite.writeGroupcheckPro(_data);
				if (_merged.GroupCheckDistance.Changed)
					ParameterCommandWrite.writeGroupCheckMode(_data);
			}
			// These five parameters are written for every family.
			if (_merged.AutoRevertSearchToSend.Changed)
				ParameterCommandWrite.writeAutoRevertSend(_data);
			if (_merged.AutoRevertSearchToSendTimeout.Changed)
				ParameterCommandWrite.writeRevertTimeout(_data);
			if (_merged.VitalData.Changed)
				ParameterCommandWrite.writeVitalInfo(_data);
			if (_merged.VoiceGuidance.Changed)
				ParameterCommandWrite.writeVoiceEnable(_data);
			if (_merged.VoiceGuidanceUnlock.Changed)
				ParameterCommandWrite.writeVoiceGuidanceUnlock(_data);

			// The inventory number and the display settings are written only with a VALID license
			// status, so a changed DarkMode on an unlicensed install is skipped.
			if (license.NORLANIALicenseManager.Instance.LicenseStatus == license.LicenseStatus.VALID)
			{
				if (_merged.InventoryNumber.Changed)
					ParameterCommandWrite.writeInventoryNumber(_data);
				if (_device.Family == 1)
				{
					if (_merged.DarkMode.Changed)
						ParameterCommandWrite.writeDarkMode(_data);
					if (_merged.SilentMode.Changed)
						ParameterCommandWrite.writeSilentMode(_data);
					// The menu bits are written together: a change to any one of the seven listed
					// bits sends the whole CtlShowMenus value once.
					if (_merged.CtlShowMenus.Data[BarryBitField.OwnerMenuVisibility].Changed
					|| _merged.CtlShowMenus.Data[BarryBitField.LanguageMenuVisibility].Changed
					|| _merged.CtlShowMenus.Data[BarryBitField.VoiceGuidanceMenuVisibility].Changed
					|| _merged.CtlShowMenus.Data[BarryBitField.AdvancedSearchSettingsMenuVisibility].Changed
					|| _merged.CtlShowMenus.Data[BarryBitField.GroupCheckDistanceMenuVisibility].Changed
					|| _merged.CtlShowMenus.Data[BarryBitField.BluetoothMenuVisibility].Changed
					|| _merged.CtlShowMenus.Data[BarryBitField.ResetToFactorySettingsMenuVisibility].Changed)
						ParameterCommandWrite.writeCtlShowMenus(_data);
					if (_merged.ShowGroupCheckMenuVisibility.Changed)
						ParameterCommandWrite.writeShowGroupCheck(_data);
					if (_merged.ShowSettingsMenuVisibility.Changed)
						ParameterCommandWrite.writeShowUserSettings(_data);
					if (_merged.ShowServiceInfoMenuVisibility.Changed)
						ParameterCommandWrite.writeShowMenuService(_data);
				}
			}
		}
	}
}
