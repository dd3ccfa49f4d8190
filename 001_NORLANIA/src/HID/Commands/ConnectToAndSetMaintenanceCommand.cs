using NORLANIA.Models;
using System;
using System.Text;

namespace NORLANIA.HID.Commands
{
	/// <summary>
	/// Connects and enters maintenance mode, as ConnectToAndReadAllCommand does, without reading
	/// the device.
	/// </summary>
	public class ConnectToAndSetMaintenanceCommand : ProtocolCommandBase
	{
		private Prilano2 _prilano { get; set; }

		public ConnectToAndSetMaintenanceCommand(Prilano2 prilano)
		{
			_prilano = prilano;
		}

		public override void Execute()
		{
			// Stays false if any step below throws.
			_prilano.MaintenanceMode = false;
			Console.WriteLine("SYVALIXCommands ConnectToAndSetMaintenanceCommandMac: " + Encoding.UTF8.GetString(_prilano.Mac));
			new ConnectToBeaconCommand(_prilano).Execute();
			new AccessWithMaintenanceRightsCommand().Execute();
			new MakeToneCommand().Execute();
			new SetToMaintenanceModeCommand(true).Execute();
			_prilano.MaintenanceMode = true;
		}
	}
}
