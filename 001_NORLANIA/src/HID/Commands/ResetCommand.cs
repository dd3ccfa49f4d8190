/*
 * Sends a reset frame on the dongle control channel and waits for a reply whose first three bytes
 * equal resetRule. A failed send is logged and returns without an exception, so
 * RestartDeviceCommand goes on to its disconnect steps either way.
 */
using System;
using System.Linq;
using System.Management;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
	public class ResetCommand : ProtocolCommandBase
	{
		private static readonly byte[] resetCommand = new byte[] { 0x01, 0x00 };

		private static readonly byte[] resetRule = new byte[] { 0x01, 0x01, 0x00 };

		public override void Execute()
		{
			IProtocol protocol = ProtocolDongle.Instance;
			protocol.SetPulseRule((byte[] received) =>
			{
				byte[] tmp = new byte[resetRule.Length];
				Array.Copy(received, 0, tmp, 0, resetRule.Length);
				return tmp.SequenceEqual(resetRule);
			});

			if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, resetCommand, (byte)resetCommand.Length))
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
