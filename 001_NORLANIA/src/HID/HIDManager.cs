/*
 * Keeps two USB HID device links, one per connector. Each link owns a driver and a background
 * thread that reads reports and raises DataReceived with the first byte of each report dropped.
 * HIDManager.initialize builds both Connection objects and starts an AutoConnectorThread for each,
 * and the static accessors throw until it has run. The Connected setter raises connectedChanged on
 * every assignment, including from the receive thread when the device is lost. A receive thread
 * keeps looping only while it is still the one stored in _receive_thread and the abort flag is
 * clear.
 */
using NORLANIA.HID.Driver;
using System;

namespace NORLANIA.HID
{
    public class Connection
    {
        public delegate void dataReceivedEvent(byte[] message, byte offset, int length);

        public event Action<bool> connectedChanged;

        IConnector _connector;
        HIDDriver _driver;

        bool _connected = false;
        /// <summary>
        /// Raises connectedChanged on every assignment, even when the value does not change, on
        /// whichever thread assigns it: connect, close or the receive thread.
        /// </summary>
        public bool Connected
        {
            get { return _connected; }
            private set {
                _connected = value;
                if (connectedChanged != null)
                    connectedChanged(_connected);
            }
        }

        public Connection(IConnector connector)
        {
            _driver = new HIDDriver();
            _connector = connector;
        }

        /// <summary>
        /// Any exception from the connector counts as a failed connect. On success a reader is
        /// started. On failure the abort flag is set, so a thread left from an earlier connection
        /// ends.
        /// </summary>
        public void connect()
        {
            try
            {
                Connected = _connector.connect(_driver);
            }
            catch (Exception) { Connected = false; }
            if (Connected)
                start_receive_thread();
            else
                stop_receive_thread();
        }

        /// <summary>
        /// Does nothing when not connected. The receive thread is only flagged to stop. It leaves
        /// its loop after its current Read returns, which can be after the driver has been closed.
        /// </summary>
        public void close()
        {
            if (Connected)
            {
                stop_receive_thread();
                _driver.Close();
                Connected = false;
            }
        }

        System.Threading.Thread _receive_thread = null;
        bool _receive_thread_abort_flag = false;

        /// <summary>
        /// A new thread is created only when none is stored or the stored one was flagged to stop.
        /// Storing the new thread makes an older thread still blocked in Read exit at its next loop
        /// check, because it is no longer the current one.
        /// </summary>
        void start_receive_thread()
        {
            if (_receive_thread == null || _receive_thread_abort_flag)
            {
                _receive_thread = new System.Threading.Thread(new System.Threading.ThreadStart(receive_thread_function));
                _receive_thread.Name = "BeaconCommDriver - ReceiveThread HID 1";
                _receive_thread.Priority = System.Threading.ThreadPriority.AboveNormal;
                _receive_thread.IsBackground = true;
                _receive_thread_abort_flag = false;

                _receive_thread.Start();
            }
        }

        void stop_receive_thread()
        {
            _receive_thread_abort_flag = true;
        }

        public event dataReceivedEvent DataReceived;

        /// <summary>
        /// Each report is passed on with offset 1 and length size - 1, so subscribers never see its
        /// first byte, and a 1-byte report gives length 0. Handler exceptions are only written to
        /// the console. If data arrives with no subscriber, the connection is marked closed and the
        /// loop stops.
        /// </summary>
        void receive_thread_function()
        {
            while (_receive_thread_abort_flag == false && _receive_thread == System.Threading.Thread.CurrentThread)
            {
                int size = 0;
                byte[] data = _driver.Read(out size);
                if (size > 0)
                {
                    if (DataReceived != null)
                    {
                        try
                        {
                            DataReceived(data, 1, (size - 1));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.ToString());
                        }
                    }
                    else
                    {
                        Connected = false;
                        _receive_thread_abort_flag = true;
                    }
                }
                else if (!_driver.DeviceConnected)
                {
                    // The driver lost the device (unplugged): the connection ends, so the
                    // auto-connector connects again once it is back.
                    if (_receive_thread == System.Threading.Thread.CurrentThread)
                    {
                        _receive_thread = null;
                        if (!_receive_thread_abort_flag)
                            Connected = false;
                    }
                    return;
                }
            }
            // Clears the reference only if no newer thread has replaced this one, which lets
            // start_receive_thread create the next thread.
            if (_receive_thread == System.Threading.Thread.CurrentThread)
                _receive_thread = null;
        }

        public void Write(byte[] buffer, int datasize)
        {
            _driver.Write(buffer, datasize);
        }
    }

    public class HIDManager
    {
        /// <summary>
        /// Both connections and their auto-connectors are process-wide and are created together by
        /// initialize.
        /// </summary>
        static Connection _dongle = null;
        static Connection _tester = null;
        static AutoConnectorThread _dongle_connector = null;
        static AutoConnectorThread _tester_connector = null;
        static bool _init_done = false;

        public static Connection Dongle
        {
            get { assert_check(_dongle); return _dongle; }
        }

        public static Connection Tester
        {
            get { assert_check(_tester); return _tester; }
        }

        public static AutoConnectorThread DongleAutoConnector
        {
            get { return _dongle_connector; }
        }

        public static AutoConnectorThread TesterAutoConnector
        {
            get { return _tester_connector; }
        }


        /// <summary>
        /// A second call before dispose throws. The dongle's connector thread is started before the
        /// tester objects are built, so the dongle can already be connecting while that happens.
        /// </summary>
        public static void initialize()
        {
            if (_init_done)
                throw new Exception("You must only initialize once.");
            _dongle = new Connection(new ConnectorDongle());
            _dongle_connector = new AutoConnectorThread(_dongle);
            _dongle_connector.start();

            _tester = new Connection(new ConnectorTester());
            _tester_connector = new AutoConnectorThread(_tester);
            _tester_connector.start();
            _init_done = true;
        }

        static void assert_check(Connection instance)
        {
            if(instance == null)
                throw new Exception("You must init before using the instances!");
        }

        /// <summary>
        /// _init_done is cleared first, so a second dispose does nothing and initialize may run
        /// again, building new objects. Each auto-connector is stopped before its Connection is
        /// closed.
        /// </summary>
        public static void dispose()
        {
            if(_init_done)
            {
                _init_done = false;
                _dongle_connector.stop();
                _dongle.close();
                _tester_connector.stop();
                _tester.close();
            }
        }
    }

    /// <summary>
    /// Both connectors pass the same vendor ID to HIDDriver.Connect and differ only in product ID
    /// and page. The bool result becomes Connection.Connected.
    /// </summary>
    public class ConnectorTester : NORLANIA.HID.IConnector
    {
        public bool connect(NORLANIA.HID.Driver.HIDDriver driver)
        {
            ushort VENDOR_ID = (ushort)0x1FC5;
            ushort PRODUCT_ID = (ushort)0x0006;
            ushort PAGE = (ushort)0x0;
            return driver.Connect(VENDOR_ID, PRODUCT_ID, PAGE);
        }
    }

    public class ConnectorDongle : NORLANIA.HID.IConnector
    {
        public bool connect(NORLANIA.HID.Driver.HIDDriver driver)
        {
            ushort VENDOR_ID = (ushort)0x1FC5;
            ushort PRODUCT_ID = (ushort)0x166E;
            ushort PAGE = (ushort)0x0001;
            return driver.Connect(VENDOR_ID, PRODUCT_ID, PAGE);
        }
    }
}
