/*
 * Marks the switch-off step when the active device's MAC appears in
 * Prilano2Store.MacShutdownHistoryList, comparing the MACs byte by byte.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Stores;
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    public class SwitchOffCommand : ProtocolCommandBase
    {
        private Prilano2Store _prilano2Store;
        private TestStepStore _testStepStore;
        private SwitchOffTestStep _switchOffTestStep;

        public SwitchOffCommand(SwitchOffTestStep switchOffTestStep)
        {
            _switchOffTestStep = switchOffTestStep;
            _prilano2Store =
                App.ServiceManager.RequestServiceOfType<Prilano2Store>();
            _testStepStore =
                App.ServiceManager.RequestServiceOfType<TestStepStore>();
        }

        public override void Execute()
        {
            // DeviceDisconnected is only ever set to true here; with an empty list or no match,
            // the step keeps its earlier value.
            if (_prilano2Store.MacShutdownHistoryList.Count > 0)
            {
                foreach (byte[] mac in _prilano2Store.MacShutdownHistoryList)
                {
                    // The loop keeps going after a match, and a repeated MAC just sets the same
                    // flag again.
                    if (mac.SequenceEqual(_testStepStore.ActiveTestedPrilano.Mac))
                    {
                        _switchOffTestStep.DeviceDisconnected = true;
                    }
                }
            }
        }
    }
}
