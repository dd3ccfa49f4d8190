/*
 * Brings up a BLE link to a device's MAC through the dongle, sharing the connected MAC in
 * SYVALIXCommandHandler.connection_state. When that MAC is already recorded, nothing is sent.
 * Otherwise the stick is disabled, the scan helper waits for the device's advertisement, and the
 * connect helper sends the connect request and waits for the confirming event.
 */
using System;
using System.Linq;
using System.Threading;
using NORLANIA.Commands;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
	public class ConnectToBeaconCommand : ProtocolCommandBase
	{
		private readonly Prilano2 _prilano;
		private readonly byte[] _mac;

		public ConnectToBeaconCommand(Prilano2 prilano)
		{
			_prilano = prilano;
			_mac = prilano.Mac;
		}

		public override void Execute()
		{
			_prilano.Activity = true;
			if (SYVALIXCommandHandler.connection_state.isMac(_mac))
			{
				return;
			}

			// The MAC is recorded before the link exists. A failed send, a timeout or a refusal clears it.
			SYVALIXCommandHandler.connection_state.connected_mac = _mac;

			new EnableBLEStickCommand(false).Execute();

			// Without a connected dongle neither helper runs, the MAC stays recorded and
			// SyncProblem is left as it was.
			if (HIDManager.Dongle.Connected)
			{
				new ScanWaitForCommandHelper(_mac).Execute();
				new ConnectToBeaconCommandHelper(_mac).Execute();

				_prilano.SyncProblem = false;
			}
		}
	}

	internal class ScanWaitForCommandHelper : ProtocolCommandBase
	{
		private byte[] _mac;

		public ScanWaitForCommandHelper(byte[] mac)
		{
			this._mac = mac;
		}

		public override void Execute()
		{
			IProtocol protocol = ProtocolDongle.Instance;

			Func<byte[], bool> advRule = (received) =>
			{
				// Matches frames whose first byte is 41 and whose bytes 2 to 7 equal the MAC.
				return received[0] == 41 && received.SubArray(2, 6).SequenceEqual(_mac);
			};

			// The same rule is registered before each of the two waits; the first wait is given
			// 10000 and the second 2000.
			protocol.SetPulseRule(advRule);
			protocol.WaitForReceive(10000);
			protocol.SetPulseRule(advRule);
			protocol.WaitForReceive(2000);
		}
	}

	internal class ConnectToBeaconCommandHelper : ProtocolCommandBase
	{
		private byte[] _mac;

		public ConnectToBeaconCommandHelper(byte[] mac)
		{
			this._mac = mac;
		}

		/// <summary>
		/// Bytes 2 to 7 of both static arrays are overwritten with the MAC on each Execute, so
		/// every instance shares them.
		/// </summary>
		private static byte[] connectToByteArray = new byte[] { 0x0A, 0x06, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

		private static readonly byte[] connectToRule = new byte[]{ 0x2A, 0x07, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x02 };

		public override void Execute()
		{
			IProtocol p = ProtocolDongle.Instance;

			Array.Copy(_mac, 0, connectToRule, 2, 6);
			Array.Copy(_mac, 0, connectToByteArray, 2, 6);
			Console.WriteLine("SYVALIXCommands connectToBeacon");
			// Wait for Success answer from dongle
			p.SetPulseRule((byte[] received) =>
			{
				// A frame is accepted only when byte 0 is 42, bytes 2 to 7 hold this MAC and the
				// state in byte 8 is 2 or 3.
				if (received[0] == 42)
				{
					byte state = received[8];

					// Not correct mac no connect
					if (!received.SubArray(2, 6).SequenceEqual(_mac))
					{
						return false;
					}

					if (state == 2 ||
						state == 3)
					{
						return true;
					}
				}

				return false;
			});

			// A failed send resets the rule, clears the recorded MAC and throws.
			if (!p.Send(Protocol.USB_PROTOCOL.PROTOCOL_BLE, connectToByteArray, (byte)connectToByteArray.Length))
			{
				p.ResetPulseRule();
				Console.WriteLine("Command could not be send. - " + this.ToString());
				SYVALIXCommandHandler.connection_state.connected_mac = null;
				throw new Exception("Command could not be send. - " + this.ToString());
			}
			else
			{
				ReceivePulse(p);
			}
		}

		private void ReceivePulse(IProtocol protocol)
		{
			// Wait until the resulting CONNECT EVENT is received
			lock (protocol)
			{
				try
				{
					// Monitor.Wait releases the lock while waiting and returns false if no pulse
					// arrives within 15000 ms.
					if (Monitor.Wait(protocol, 15000))
					{
						// State 3 also wakes the wait, but only state 2 counts as connected.
						if (protocol.LastResult[8] != 2)
						{
							SYVALIXCommandHandler.connection_state.connected_mac = null;
							throw new Exception("Client closed connection.");
						}

						SYVALIXCommandHandler.connection_state.connected_mac = _mac;

						System.Threading.Thread.Sleep(500);
					}
					else
					{
						SYVALIXCommandHandler.connection_state.connected_mac = null;
						throw new Exception("Timeout exception - " + this.ToString());
					}
				}
				finally
				{
					// The rule is reset on success, refusal and timeout alike.
					protocol.ResetPulseRule();
				}
			}
		}
	}
}
