/*
 * Writes the step's NewMaintenanceDate to the device under test as eight ASCII digits, then
 * refreshes Prilano2Store on the UI thread.
 */
using System;
using NORLANIA.Stores;
using System.Windows;
using NORLANIA.FunctionTest;

namespace NORLANIA.HID.Commands
{
    public class NextMaintenanceDateCommand : ProtocolCommandBase
    {
        NextMaintenanceDateTestStep  _nextMaintenanceDateTestStep;
        private TestStepStore _testStepStore;
		private Prilano2Store _prilano2Store;

		public NextMaintenanceDateCommand(NextMaintenanceDateTestStep nextMaintenanceDateTestStep) 
        {
			_nextMaintenanceDateTestStep = nextMaintenanceDateTestStep;
			_testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
			_prilano2Store = App.ServiceManager.RequestServiceOfType<Prilano2Store>();
		}

		public override void Execute()
        {
			Console.WriteLine("Next maintenance date...");

			// The layout is DDMMYYYY, with each digit offset by 0x30 (ASCII '0'); for example, 5
			// March 2031 gives the text 05032031.
			byte[] data = new byte[8];
            data[0] = (byte)(((_nextMaintenanceDateTestStep.NewMaintenanceDate.Day / 10) % 10) + 0x30);
            data[1] = (byte)((_nextMaintenanceDateTestStep.NewMaintenanceDate.Day % 10) + 0x30);
            data[2] = (byte)(((_nextMaintenanceDateTestStep.NewMaintenanceDate.Month / 10) % 10) + 0x30);
            data[3] = (byte)((_nextMaintenanceDateTestStep.NewMaintenanceDate.Month % 10) + 0x30);
            // Only the last four year digits are used, each taken through / and % 10, so every
            // byte stays a single digit character.
            data[4] = (byte)(((_nextMaintenanceDateTestStep.NewMaintenanceDate.Year / 1000) % 10) + 0x30);
            data[5] = (byte)(((_nextMaintenanceDateTestStep.NewMaintenanceDate.Year / 100) % 10) + 0x30);
            data[6] = (byte)(((_nextMaintenanceDateTestStep.NewMaintenanceDate.Year / 10) % 10) + 0x30);
            data[7] = (byte)((_nextMaintenanceDateTestStep.NewMaintenanceDate.Year % 10) + 0x30);

		    // The date bytes are passed together with the active device under test.
		    new WriteAndReadNewServiceDateCommand(_testStepStore.ActiveTestedPrilano, data).Execute();

            // Invoke blocks until Update has run on the dispatcher thread, so the end message is
            // logged only after the store is refreshed.
            Application.Current.Dispatcher.Invoke(
            new Action(() =>
           {
               _prilano2Store.Update();
           }));

		  
			Console.WriteLine("Next maintenance date... - end");
		}
    }

}
