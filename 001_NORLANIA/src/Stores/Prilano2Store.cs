/*
 * Keeps the list of scanned devices plus two lists of MAC addresses recorded at disconnect and at
 * shutdown, and notifies listeners through CurrentPrilano2Changed. AddScannedDevice is the main
 * path. It records the device family of the first device, adds the device and, unless a function
 * test is running, queues a command group that either rescue-connects it or connects and reads it.
 * AddTestStepStore must be called before the first scanned device arrives, since that path reads
 * the test step store.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using NORLANIA.Commands;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using NORLANIA.Models;

namespace NORLANIA.Stores
{
    public class Prilano2Store
    {
        private TestStepStore _testStepStore;
        private bool _rescueMode = false;
        /// <summary>
        /// Static, so every instance shares one lock object for the collection synchronization set
        /// up in the constructor.
        /// </summary>
        private static object _lock = new object();
        
        private ObservableCollection<Prilano2> list;
        private ObservableCollection<byte[]> macDisconnectHistoryList;
        private ObservableCollection<byte[]> macShutdownHistoryList;

        public event Action CurrentPrilano2Changed;

        /// <summary>
        /// Stays -1 while no device is listed. It is set from the first scanned device and reset to
        /// -1 when RemoveDevice empties the list.
        /// </summary>
        public int DeviceFamily { get; private set; } = -1;

        public bool RescueMode
        {
            get => _rescueMode;
            set
            {
                // Raises the event only on an actual change, so setting the same value twice
                // notifies once.
                if (value != _rescueMode)
                {
                    _rescueMode = value;
                    CurrentPrilano2Changed?.Invoke();
                }
            }
        }

        public ObservableCollection<Prilano2> List
        {
            get => list;
            set
            {
                if (value != list)
                {
                    list = value;
                    CurrentPrilano2Changed?.Invoke();
                }
            }
        }

        public ObservableCollection<byte[]> MacDisconnectHistoryList
        {
            get => macDisconnectHistoryList;
            set
            {
                // The MAC list setters raise no event, unlike List.
                if (value != macDisconnectHistoryList)
                {
                    macDisconnectHistoryList = value;
                }
            }
        }

        public ObservableCollection<byte[]> MacShutdownHistoryList
        {
            get => macShutdownHistoryList;
            set
            {
                if (value != macShutdownHistoryList)
                {
                    macShutdownHistoryList = value;
                }
            }
        }

        public Prilano2Store()
        {
            List = new ObservableCollection<Prilano2>();
            MacDisconnectHistoryList = new ObservableCollection<byte[]>();
            MacShutdownHistoryList = new ObservableCollection<byte[]>();
            // Registers the lock so WPF bindings can read this list while devices are added from
            // other threads. It covers only the collection assigned here, not a later List
            // replacement or the MAC lists.
            BindingOperations.EnableCollectionSynchronization(List, _lock);
        }

        public void AddTestStepStore(TestStepStore testStepStore)
        {
            _testStepStore = testStepStore;
        }

        public void AddScannedDevice(byte[] mac, int family)
        {
            // Only the first device sets the family; later devices of any family do not change it.
            if (List.Count == 0)
            {
                DeviceFamily = family;
            }

            var prilano = new Prilano2(mac);

            List.Add(prilano);

            if (!_testStepStore.IsFunctionTestRunning)
            {
                // Rescue mode is consumed by one device: it is switched off, which raises the
                // event, and scanning is disabled before the rescue connect.
                if (RescueMode)
                {
                    RescueMode = false;

                    var cmdGroupConnectAndReadAll = new CommandGroup(0).Retrys(3); 
                    cmdGroupConnectAndReadAll.Add(new ScanningDisableCommand());
                    cmdGroupConnectAndReadAll.Add(new RescueConnectDeviceCommand(prilano));

                    SYVALIXCommandHandler.Instance.Enqueue(cmdGroupConnectAndReadAll);
                }
                else if (!prilano.MaintenanceMode)
                {
                    // Reached only for a device not in maintenance mode, which otherwise gets no
                    // command. It connects and reads all, then turns scanning back on; both groups
                    // ask for 3 retries.
                    var cmdGroupConnectAndReadAll = new CommandGroup(0).Retrys(3);
                    cmdGroupConnectAndReadAll.Add(new ConnectToAndReadAllCommand(prilano));
                    cmdGroupConnectAndReadAll.Add(new ScanningEnableCommand());

                    SYVALIXCommandHandler.Instance.Enqueue(cmdGroupConnectAndReadAll);
                }
            }

            Console.WriteLine("Devices in list: " + List.Count.ToString());
            CurrentPrilano2Changed?.Invoke();
        }

        /// <summary>
        /// Emptying the list resets DeviceFamily, so the next scanned device sets it anew.
        /// </summary>
        public void RemoveDevice(Prilano2 prilano)
        {
            List.Remove(prilano);
            if (List.Count == 0)
            {
                DeviceFamily = -1;
            }
            CurrentPrilano2Changed?.Invoke();
        }

        public void AddMacToDisconnectHistory(byte[] mac)
        {
            MacDisconnectHistoryList.Add(mac);
            CurrentPrilano2Changed?.Invoke();
        }

        public void AddMacToShutdownHistory(byte[] mac)
        {
            MacShutdownHistoryList.Add(mac);
            CurrentPrilano2Changed?.Invoke();
        }

        public void AddDevice(Prilano2 prilano)
        {
            List.Add(prilano);
            CurrentPrilano2Changed?.Invoke();
        }

        /// <summary>
        /// The two clear methods raise no event on their own; ClearDevices raises it once after all
        /// three clears.
        /// </summary>
        public void ClearMacDisconnectHistory()
        {
            MacDisconnectHistoryList.Clear();
        }

        public void ClearMacShutdownHistory()
        {
            MacShutdownHistoryList.Clear();
        }

        public void ClearDevices()
        {
            List.Clear();
            ClearMacDisconnectHistory();
            ClearMacShutdownHistory();
            CurrentPrilano2Changed?.Invoke();
        }

        private bool IsMacEquals(byte[] mac1, byte[] mac2)
        {
            // Compares byte contents; == on two arrays would compare references only.
            return mac1.SequenceEqual(mac2);
        }

        public void Update()
        {
            // Lets callers notify after changing a device in place, which raises no event by
            // itself.
            CurrentPrilano2Changed?.Invoke();
        }
    }
}
