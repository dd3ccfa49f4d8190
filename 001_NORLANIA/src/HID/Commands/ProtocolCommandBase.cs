/*
 * Base class for commands: subclasses implement Execute, and ReStart replaces Tcs with a new
 * TaskCompletionSource, so Tcs stays null until ReStart is first called.
 */
using System;
using System.Threading.Tasks;

namespace NORLANIA.HID.Commands
{
	public abstract class ProtocolCommandBase
	{
		public abstract void Execute();

		public TaskCompletionSource<Object> Tcs { get; private set; }

		public void ReStart()
		{
			Tcs = new TaskCompletionSource<object>();
		}
	}
}
