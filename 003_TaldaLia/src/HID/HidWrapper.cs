/*
 * Wraps two HID driver links, one for the device and one for the tester, behind a single lazily
 * created shared instance. Connect and ConnectTester each open their link with fixed vendor,
 * product and usage-page values. On success, each starts a polling thread for that link. Each
 * thread reads reports, skips the leading report id byte and raises the shared DataReceived event,
 * so a handler must be subscribed before any report arrives. Close clears the connected flags and
 * stops both threads, while Write and WriteTester pass buffers to the matching driver.
 */
using System;
using System.Threading;
using log4net;
using HID_Driver_dot_NET;

namespace TaldaLia.HID
{
    class HidWrapper
    {
        /// <summary>
        /// Shared instance handed out by Instance(). It is created on the first call and returned
        /// on every later one.
        /// </summary>
        private static HidWrapper uniqueInstance = null;
        /// <summary>
        /// Polling thread for each link. It is null whenever that link's thread is not running,
        /// which lets the Start methods create a new one.
        /// </summary>
        private Thread receiveThread;
        private Thread receiveThreadTester;
        /// <summary>
        /// Loop conditions for the two threads. The Stop methods set them to true, and they are
        /// reset to false just before a thread starts.
        /// </summary>
        private bool receiveThreadAbort = false;
        private bool receiveThreadTesterAbort = false;

        private static readonly log4net.ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Handlers receive the raw report buffer plus the offset and length of the payload that
        /// follows the report id byte.
        /// </summary>
        public delegate void dataReceivedEvent(byte[] message, byte offset, byte length);

        /// <summary>
        /// Fires when data is received from the device or the tester.
        /// </summary>
        public event HidWrapper.dataReceivedEvent DataReceived;

        /// <summary>
        /// Set by Connect, ConnectTester and Close. Close reads them to decide which threads to
        /// stop.
        /// </summary>
        public bool DeviceConnected { get; set; }
        public bool TesterConnected { get; set; }

        private HIDDriver hidDriverInstance;
        public HIDDriver HidDriverInstance 
        {
            get
            {
                return hidDriverInstance;
            }
            set
            {
                hidDriverInstance = value; 
            }
        }
        private HIDDriver hidDriverInstanceTester;
        public HIDDriver HidDriverInstanceTester
        {
            get
            {
                return hidDriverInstanceTester;
            }
            set
            {
                hidDriverInstanceTester = value;
            }
        }

        /// <summary>
        /// Fetches the driver's device and tester instances once and keeps both for the wrapper's
        /// lifetime.
        /// </summary>
        public HidWrapper() 
        {
            this.HidDriverInstance = HIDDriver.Instance();
            this.HidDriverInstanceTester = HIDDriver.InstanceTester();
        }
        

        /// <summary>
        /// Opens the device link in non-exclusive mode. Any exception from the driver counts as a
        /// failed connect, and the receive thread is started only when the connect succeeded.
        /// </summary>
        public bool Connect()
        {
            ushort VendorID =8133 ;
            ushort ProductID = 5740 ;
            ushort usagePage = 1;
            bool openExclusive = false;
            try
            {
                this.DeviceConnected = HidDriverInstance.Connect(VendorID, ProductID, usagePage, openExclusive);
            }
            catch
            {
                this.DeviceConnected = false;
            }

            if (this.DeviceConnected)
            {
                this.StartReceiveThread();
            }

            return this.DeviceConnected;
        }

        /// <summary>
        /// Follows the same sequence as Connect for the tester link, with its own product id and
        /// usage page 0, and starts the tester thread on success.
        /// </summary>
        public bool ConnectTester()
        {
            ushort VendorID = 8133;
            ushort ProductID = 6;
            ushort usagePage = 0;
            bool openExclusive = false;
            try
            {
                this.TesterConnected = HidDriverInstanceTester.Connect(VendorID, ProductID, usagePage, openExclusive);
            }
            catch
            {
                this.TesterConnected = false;
            }

            if (this.TesterConnected)
            {
                this.StartReceiveThreadTester();
            }

            return this.TesterConnected;
        }

        public void Close()
        {
            // Only links marked as connected are shut down, so a second call to Close does
            // nothing.
            if (this.DeviceConnected)
            {
                this.DeviceConnected = false; // Prevent further send/receive operation
                this.StopReceiveThread();
            }
            if (this.TesterConnected)
            {
                this.TesterConnected = false; // Prevent further send/receive operation
                this.StopReceiveThreadTester();
            }
        }

        public void Write(byte[] buffer)
        {
            // Passes the buffer unchanged to the device driver.
            HidDriverInstance.Write(buffer);
        }

        public void WriteTester(byte[] buffer)
        {
            // Tester counterpart of Write, using the tester driver instance.
            HidDriverInstanceTester.Write(buffer);
        }

        /// <summary>
        /// Creates a new instance if none exists.
        /// Returns requested hidWrapper.
        /// </summary>
        public static HidWrapper Instance()
        {
            // The first call builds the wrapper, whose constructor fetches both driver instances.
            // Later calls return that same object.
            if (uniqueInstance == null)
            {
                uniqueInstance = new HidWrapper();
            }
            return uniqueInstance;
        }

        /// <summary>
        /// Starts the receivethread.
        /// </summary>
        private void StartReceiveThread()
        {
            // Does nothing if a thread already exists, so a repeated Connect does not start a
            // second reader.
            if (this.receiveThread == null)
            {
                this.receiveThread = new Thread(this.ReceiveThread);
                this.receiveThread.Name = "BeaconCommDriver - ReceiveThread HID";
                this.receiveThread.Priority = ThreadPriority.AboveNormal;
                // Reset before Start because a previous Stop left the flag true, which would make
                // the loop exit at once.
                this.receiveThreadAbort = false;
                this.receiveThread.Start();
            }
        }
        private void StartReceiveThreadTester()
        {
            if (this.receiveThreadTester == null)
            {
                this.receiveThreadTester = new Thread(this.ReceiveThreadTester);
                this.receiveThreadTester.Name = "BeaconCommDriver - ReceiveThread HID";
                this.receiveThreadTester.Priority = ThreadPriority.AboveNormal;
                this.receiveThreadTesterAbort = false;
                this.receiveThreadTester.Start();
            }
        }

        /// <summary>
        /// Stops the receivethread.
        /// </summary>
        private void StopReceiveThread()
        {
            if (this.receiveThread != null)
            {
                // Sets the loop flag and aborts the thread, then nulls the field so a later
                // connect can create a fresh thread.
                this.receiveThreadAbort = true;
                this.receiveThread.Abort();
                this.receiveThread = null;
            }
        }
        private void StopReceiveThreadTester()
        {
            if (this.receiveThreadTester != null)
            {
                this.receiveThreadTesterAbort = true;
                this.receiveThreadTester.Abort();
                this.receiveThreadTester = null;
            }
        }

        /// <summary>
        /// This is the receive threadmethod.
        /// </summary>
        private void ReceiveThread()
        {
            // Polls the device driver until aborted. Byte 0 of each read is the report id, so
            // handlers get offset 1 and the length minus one. For example, a 9-byte read gives
            // offset 1 and length 8.
            byte[] commandbuffer = new byte[255];
            UInt32 commandbufferLength = 0;

            while (!this.receiveThreadAbort)
            {
                //read data from interface here , first byte is report id
                commandbuffer = HIDDriver.Instance().Read(out commandbufferLength);

                // A zero-length read means nothing arrived, so the loop only sleeps and polls
                // again.
                if(commandbufferLength>0)
                {
                    if (DataReceived != null)
                    {
                        // Exceptions thrown by a handler are logged as fatal and swallowed, so
                        // polling continues with the next read.
                        try
                        {
                            DataReceived((byte[])commandbuffer, 1, (byte)(commandbufferLength-1));
                        }
                        catch(Exception e)
                        {
                            log.Fatal("Exception in Receivethread", e);
                        }
                    }
                    else
                    {
                        // With no subscriber, this throws out of the thread method instead of
                        // dropping the report.
                        throw new Exception("No Event receiver registered, ReceiveEvent FtdiDriver.receiveThread()");
                    }
                }

                // A one-millisecond pause between polls keeps the loop from spinning.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Tester version of the polling loop. It calls Read only while the tester driver reports a
        /// connection and otherwise just sleeps. Tester reports go to the same DataReceived event
        /// as device reports, so the event arguments do not show which link sent them.
        /// </summary>
        private void ReceiveThreadTester()
        {
            byte[] commandbuffer = new byte[255];
            UInt32 commandbufferLength = 0;

            while (!this.receiveThreadTesterAbort)
            {
                //read data from interface here , first byte is report id
                if (HidDriverInstanceTester.DeviceConnected)
                {
                    commandbuffer = HIDDriver.InstanceTester().Read(out commandbufferLength);

                    if (commandbufferLength > 0)
                    {
                        if (DataReceived != null)
                        {
                            try
                            {
                                DataReceived((byte[])commandbuffer, 1, (byte)(commandbufferLength - 1));
                            }
                            catch (Exception e)
                            {
                                log.Fatal("Exception in Receivethread", e);
                            }
                        }
                        else
                        {
                            throw new Exception("No Event receiver registered, ReceiveEvent FtdiDriver.receiveThread()");
                        }
                    }
                }

                Thread.Sleep(1);
            }
        }

    }
}
