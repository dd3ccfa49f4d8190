/*
 * Writes one flash parameter by sending a frame on the dongle control channel and waiting for a
 * reply that starts with 0x04 and carries the same parameter number in byte 2. Transmit is a
 * shortcut that builds and executes the command. A failed send is logged and returns without
 * throwing.
 */
using System;
using System.Management;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
	public class WriteParameterCommand : ProtocolCommandBase
	{
		private static readonly byte[] writeParameterRule = new byte[] { 0x04, 0x03, 0x00, 0x00 };

		private readonly FlashParameter _flashparameter;

		private readonly byte[] _value;

		/// <summary>
		/// Writes the specified flash parameter.
		/// </summary>
		/// <param name="flashParameter">Flash parameter.</param>
		/// <param name="value">Value.</param>
		public WriteParameterCommand(
			FlashParameter flashParameter,
			byte[] value)
		{
			_flashparameter = flashParameter;
			_value = value;
		}

		public WriteParameterCommand(
			FlashParameter flashParameter,
			byte value)
		{
			_flashparameter = flashParameter;
			_value = new byte[1];
			_value[0] = value;
		}

		public override void Execute()
		{
			IProtocol protocol = ProtocolDongle.Instance;

			writeParameterRule[2] = (byte)_flashparameter.NameNumber;

			// In the frame, byte 0 is 0x04, byte 1 is the value length plus 2, byte 2 is the
			// parameter number, byte 3 stays 0 and the value starts at byte 4. For a one-byte
			// value the frame is 5 bytes long and byte 1 is 3.
			byte[] msg = new byte[4 + _value.Length];
			msg[0] = 0x04;
			// The (byte) casts keep only the low 8 bits, so a 254-byte value puts 0 in byte 1.
			msg[1] = (byte)(_value.Length + 2);
			msg[2] = (byte)_flashparameter.NameNumber;
			Array.Copy(_value, 0, msg, 4, _value.Length);

			Console.WriteLine(""); // newline for better readability of console output
			protocol.SetPulseRule((byte[] received) =>
			{
				return received[0] == writeParameterRule[0] && received[2] == (byte)_flashparameter.NameNumber;
			});

			if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, msg, (byte)msg.Length))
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

		public static void Transmit(FlashParameter fp, byte[] value)
		{
			new WriteParameterCommand(fp, value).Execute();
		}

		public static void Transmit(FlashParameter fp, byte value)
		{
			new WriteParameterCommand(fp, value).Execute();
		}
	}
}
