/*
 * Resets a connected device and reads it again: connect, reset, two disconnect frames, an
 * advertisement wait while the dongle is present, and then a full ConnectToAndReadAllCommand.
 * Restarting is cleared only after the wait, so an exception before that point leaves it true.
 */
using System.Management;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
	public class RestartDeviceCommand : ProtocolCommandBase
	{
		private readonly Prilano2 _barry;
		public RestartDeviceCommand(Prilano2 barry)
		{
			_barry = barry;
		}
		public override void Execute()
		{
			_barry.MaintenanceMode = false;
			_barry.Restarting = true;
			new ConnectToBeaconCommand(_barry).Execute();
			new ResetCommand().Execute();
			new DisconnectBeaconCommand().Execute();
			new DisconnectBeaconCommand().Execute();
			if (HIDManager.Dongle.Connected) //fix for device removal
				new WaitForAdvertisementCommand(_barry.Mac).Execute();
			_barry.Restarting = false;
			new ConnectToAndReadAllCommand(_barry).Execute();
		}
	}
}
