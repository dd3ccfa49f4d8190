using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
	/// <summary>
	/// Sets the parameters of the connected device to factory defaults; the reply must start with
	/// the command, length 1 and status 0.
	/// </summary>
	public class ResetUserDataCommand : ProtocolCommandBase
	{
		private static readonly byte[] resetUserDataCommand = new byte[] { (byte)Protocol.SYVALIX_CONTROL_CMD.RESET_USER_DATA, 0x00 };

		private static readonly byte[] resetUserDataRule = new byte[] { (byte)Protocol.SYVALIX_CONTROL_CMD.RESET_USER_DATA, 0x01, 0x00 };

		public override void Execute()
		{
			IProtocol protocol = ProtocolDongle.Instance;
			protocol.SetPulseRule((byte[] received) =>
			{
				byte[] tmp = new byte[resetUserDataRule.Length];
				Array.Copy(received, 0, tmp, 0, resetUserDataRule.Length);
				return tmp.SequenceEqual(resetUserDataRule);
			});

			if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, resetUserDataCommand, (byte)resetUserDataCommand.Length))
			{
				protocol.ResetPulseRule();
				Console.WriteLine("Command could not be send. - " + this.ToString());
			}
			else
			{
				protocol.WaitForReceive(3000);
			}
		}
	}
}
