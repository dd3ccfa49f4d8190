/*
 * Updates the tester firmware from a fixed file under the program base path. The auto-connector is
 * stopped, the tester is closed, and UpdateTesterService runs until its finish callback reports
 * the result, with the calling thread blocked on the event and no timeout. Execute_ex restarts the
 * auto-connector itself and Execute starts it again in finally, so after a successful update start
 * runs twice.
 */
using TaldaLia.UserInterface;
using System;
using System.IO;
using System.Threading;
using System.Management;
using NORLANIA.Stores;

namespace NORLANIA.HID.Commands.Tester
{
	public class TesterUpdateCommand : ProtocolCommandBase
	{
		private readonly ContextStore _contextStore;

		public TesterUpdateCommand ()
		{
			_contextStore = App.ServiceManager.RequestServiceOfType<ContextStore>();
		}

		/// <summary>
		/// The auto-connector is restarted in finally, even when the update throws. A failed update
		/// is rethrown to the caller.
		/// </summary>
		public override void Execute()
		{
			try
			{
				Execute_ex();
			}
			catch(Exception e)
			{
				Console.WriteLine(e.ToString());
				throw;
			}
			finally
			{
				HIDManager.TesterAutoConnector.start();
			}
		}

		public void Execute_ex()
		{
			HIDManager.TesterAutoConnector.stop();

			Thread.Sleep(1000);

			HIDManager.Tester.close();

			string file = System.IO.Path.Combine(_contextStore.program_base_path, "Prilano_Tester_Release_1_40.tup");

			ManualResetEventSlim finish_event = new ManualResetEventSlim(false);
			bool result = false;

			UpdateTesterService updateService = new UpdateTesterService(file);
			updateService.start_update();

			updateService.finish = (bool success) =>
			{
				result = success;
				finish_event.Set();
			};

			finish_event.Wait();
			updateService.close();

			Thread.Sleep(1000);

			HIDManager.TesterAutoConnector.start();

			Console.WriteLine("tester update success state: " + result.ToString());
			// A false result throws only after the auto-connector has been restarted.
			if (!result)
				throw new Exception("Tester update failed.");
		}
	}
}
