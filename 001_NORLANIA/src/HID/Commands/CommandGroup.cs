using System;
using System.Collections.Generic;

namespace NORLANIA.HID.Commands
{
	/// <summary>
	/// Runs the commands in order as one queued unit. After a failure, the whole list starts over
	/// from the first command.
	/// </summary>
	public class CommandGroup : ProtocolCommandBase
	{
		private List<ProtocolCommandBase> _commands;
		private int _numberOfRetrys = 1;
		private Action<bool> _callback;

		/// <summary>
		/// Create a group of commands, execute them one after another. All commands are bundled into one command, so it's one ticket in the que.
		/// </summary>
		/// <param name="commands">List of commands to be exectuted</param>
		/// <param name="numberOfRetrys">Number of retrys until failed. If 0 or less, the commands run once.</param>
		public CommandGroup(List<ProtocolCommandBase> commands, int numberOfRetrys = 0)
		{
			_commands = commands;
			_numberOfRetrys = numberOfRetrys;
		}

		/// <summary>
		/// For one command, no need to create a list
		/// </summary>
		/// <param name="command">Single command</param>
		/// <param name="numberOfRetrys">Number of retrys until failed. If 0 or less, the command runs once.</param>
		public CommandGroup(ProtocolCommandBase command, int numberOfRetrys = 0)
		{
			_commands = new List<ProtocolCommandBase> { command };
			_numberOfRetrys = numberOfRetrys;
		}

		/// <summary>
		/// To fill with commands from ServiceTests
		/// </summary>
		public CommandGroup(int numberOfRetrys = 0)
		{
			_commands = new List<ProtocolCommandBase>();
			_numberOfRetrys = numberOfRetrys;
		}

		/// <summary>
		/// Retry n times if fail
		/// </summary>
		/// <param name="numberOfRetrys"></param>
		/// <returns></returns>
		public CommandGroup Retrys(int numberOfRetrys)
		{
			_numberOfRetrys = numberOfRetrys;
			return this;
		}

		/// <summary>
		/// Add an additional command to the que
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		public CommandGroup Add(ProtocolCommandBase command)
		{
			_commands.Add(command);
			return this;
		}

		/// <summary>
		/// Callback with success or failed
		/// </summary>
		/// <param name="callback">Action<bool> return true if success and false if failed</param>
		/// <returns></returns>
		public CommandGroup Callback(Action<bool> callback)
		{
			_callback = callback;
			return this;
		}

		public override void Execute()
		{
			Exception lastException = null;
			// The retry count is the total number of attempts: 0 or less gives one try, 3 gives up
			// to three.
			if (_numberOfRetrys <= 0)
				_numberOfRetrys = 1;

			for (int i = 0; i < _numberOfRetrys; i++)
			{
				try
				{
					foreach (ProtocolCommandBase command in _commands)
					{
						command.Execute();
					}
					// true is reported after the first pass in which no command throws.
					_callback?.Invoke(true);
					return;
				}
				catch (Exception e)
				{
					Console.WriteLine($"[CommandGroup] Attempt {i + 1} failed: {e}");
					lastException = e;
				}
			}

			// false is reported only after every attempt threw; the callback runs before the last
			// exception is rethrown.
			_callback?.Invoke(false);
			throw lastException;
		}
	}
}
