/*
 * Requests the device info block over BLE and stores the data handed to the WaitForReceive
 * callback in Result. The rule accepts only frames whose first two bytes are 0x05 and 0x21. When
 * the send fails, the command logs and returns without throwing, and Result is left unset.
 */
using System;
using System.Linq;
using System.Management;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
	public class ReadDeviceInfoCommand : ProtocolCommandBase
	{
		public byte[] Result { get; set; }

		private static readonly byte[] deviceInfoByteArray = new byte[] { 0x05, 0x00 };

		private static readonly byte[] deviceInfoRule = new byte[] { 0x05, 0x21 };

		public override void Execute()
		{
			IProtocol protocol = ProtocolDongle.Instance;
			Console.WriteLine("SYVALIXCommand ReadDeviceInfo");
			protocol.SetPulseRule((byte[] received) =>
			{
				// Only the first two bytes of a received frame are compared.
				byte[] tmp = new byte[deviceInfoRule.Length];
				Array.Copy(received, 0, tmp, 0, deviceInfoRule.Length);
				if (tmp.SequenceEqual(deviceInfoRule))
				{
					return true;
				}

				return false;
			});

			if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_BLE, deviceInfoByteArray, (byte)deviceInfoByteArray.Length))
			{
				protocol.ResetPulseRule();
				Console.WriteLine("Command could not be send. - " + this.ToString());
				return;
			}
			else
			{
				protocol.WaitForReceive(3000, ((byte[] data) =>
				{
					// Set Result
					Result = data;
					return;
				}));
			}
		}
	}
}
