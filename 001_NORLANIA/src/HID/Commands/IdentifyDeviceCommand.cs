/*
 * Connects to the given device unless it is already connected, then sends a tone command; an
 * exception while connecting skips the tone.
 */
using System.Management;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
	public class IdentifyDeviceCommand : ProtocolCommandBase
	{
		private readonly Prilano2 _barry;

		public IdentifyDeviceCommand(Prilano2 barry)
		{
			_barry = barry;
		}
		public override void Execute()
		{
			new ConnectToBeaconCommand(_barry).Execute();
			new MakeToneCommand().Execute();
		}
	}
}
