/*
 * Reconnects to a device, plays a tone, switches maintenance mode off and sends the disconnect
 * frame twice. The device is removed from the Prilano2 store in the finally block, so it leaves
 * the store even when one of these steps throws, and the exception still reaches the caller.
 */
using System;
using System.Management;
using NORLANIA.Stores;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
	public class DisconnectBeaconInMaintenanceModeCommand : ProtocolCommandBase
	{
		private Prilano2 _prilano { get; set; }

		private readonly Prilano2Store _prilano2Store;

		public DisconnectBeaconInMaintenanceModeCommand(Prilano2 prilano, Prilano2Store prilano2Store)
		{
			_prilano = prilano;
			_prilano2Store = prilano2Store;
		}
		public override void Execute()
		{
			try
			{
				Console.WriteLine("SYVALIXCommands DisconnectBeaconInMaintenanceModeCommandMac: " + _prilano.Mac?.ToString());
				new ConnectToBeaconCommand(_prilano).Execute();
				new MakeToneCommand().Execute();
				new SetToMaintenanceModeCommand(false).Execute();
				new DisconnectBeaconCommand().Execute();
				new DisconnectBeaconCommand().Execute();
			}
			finally
			{
				_prilano2Store.RemoveDevice(_prilano);
			}
		}
	}
}
