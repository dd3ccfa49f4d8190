/*
 * Sends a two-byte disconnect frame over the BLE channel and waits for the next received frame.
 * The recorded MAC is cleared whether or not the send succeeds, and a failed send is only logged.
 */
using System;
using System.Management;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
	public class DisconnectBeaconCommand : ProtocolCommandBase
	{
		public DisconnectBeaconCommand () { }

		private static readonly byte[] disconnectByteArray = new byte[] { 0x0B, 0x00 };

		private static readonly byte[] disconnectRule = new byte[] { 0x2A, 0x07, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x03 };

		public override void Execute()
		{
			IProtocol protocol = ProtocolDongle.Instance;
			Console.WriteLine("DisconnectBeaconCommand");

			// This rule accepts any frame, so the first frame received ends the wait.
			protocol.SetPulseRule((byte[] received) => { return true; });

			bool trySendRes = protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_BLE, disconnectByteArray, (byte)disconnectByteArray.Length);
			SYVALIXCommandHandler.connection_state.connected_mac = null;
			if (!trySendRes)
			{
				protocol.ResetPulseRule();
				Console.WriteLine("Command could not be send. - " + this.ToString());
				return;
			}
			else
			{
				// Wait
				protocol.WaitForReceive(3000);
			}
		}
	}
}
