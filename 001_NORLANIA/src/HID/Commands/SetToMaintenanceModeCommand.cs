/*
 * Switches a device's maintenance mode on or off by sending a three-byte frame on the dongle
 * control channel and waiting for a reply that begins with 0x2F, 0x01.
 */
using System;
using System.Linq;
using System.Management;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
	public class SetToMaintenanceModeCommand : ProtocolCommandBase
	{
		private static readonly byte[] setMaintenanceByteArray = new byte[] { 0x2F, 0x01, 0x00 };

		private static readonly byte[] setMaintenanceRule = new byte[] { 0x2F, 0x01 };

		private readonly bool _setToMaintenanceMode;

		public SetToMaintenanceModeCommand (bool setToMaintenanceMode)
		{
			_setToMaintenanceMode = setToMaintenanceMode;
		}

		public override void Execute()
		{
			IProtocol protocol = ProtocolDongle.Instance;

			// The frame array is static and shared, so its last byte is rewritten on every
			// Execute: 1 switches the mode on and 0 switches it off.
			if (_setToMaintenanceMode)
				setMaintenanceByteArray[2] = 0x01;
			else
				setMaintenanceByteArray[2] = 0x00;
			Console.WriteLine("SYVALIXCommands SetToMaintenanceMode");
			protocol.SetPulseRule((byte[] received)=>
			{
				byte[] tmp = new byte[setMaintenanceRule.Length];
				Array.Copy(received, 0, tmp, 0, setMaintenanceRule.Length);
				return tmp.SequenceEqual(setMaintenanceRule);
			});

			// A failed send only logs, so callers such as ConnectToAndReadAllCommand carry on with
			// their reads.
			if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, setMaintenanceByteArray, (byte)setMaintenanceByteArray.Length))
			{
				protocol.ResetPulseRule();
				Console.WriteLine("Command could not be send. - " + this.ToString());
				return;
			}
			else
			{
				protocol.WaitForReceive(3000);
			}
		}
	}
}
