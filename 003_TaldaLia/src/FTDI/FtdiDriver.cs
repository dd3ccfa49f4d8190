/*
 * Wraps an FTDI dongle so callers can open it, send packets and receive incoming bytes through
 * events. Receiving is done by a background thread that polls the device status and reads whatever
 * is queued. Send works only after OpenDongle succeeds. CloseDongle, which Dispose also calls,
 * stops that thread before closing the device. Read, write and status failures are logged and
 * reported through FtdiErrorEvent.
 */
using System;
using System.Linq;
using System.Threading;
using System.Reflection;
using log4net;

namespace TaldaLia.FTDI
{
    class FtdiDriver : IDisposable
    {
        /// <summary>Logger object to write logs</summary>
        private static readonly ILog log
            = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            
        /// <summary>
        /// Set only after a successful open and cleared on close; it gates Send and CloseDongle, so
        /// closing twice does nothing the second time.
        /// </summary>
        private bool open;

        private FtdiDongle ftdiDongle;

        // Receive thread objects
        private Thread receiveThread;
        /// <summary>
        /// Read by ReceiveThread on every loop pass and set by StopReceiveThread to end the loop.
        /// </summary>
        private bool receiveThreadAbort;

        private static FtdiDriver uniqueInstance = null;

        internal enum Errors
        {
            ReadError,
            WriteError,
            StatusError
        }

        // Delegates
        public delegate void FtdiErrorDelegate(Errors error);
        /// <summary>
        /// ReceiveThread always passes offset 0 and a byte-sized length, which its 255-byte buffer
        /// keeps in range.
        /// </summary>
        public delegate void ReceiveDelegate(byte[] data, byte offset, byte length);

        // Events
        public event FtdiErrorDelegate FtdiErrorEvent;
        public event ReceiveDelegate ReceiveEvent;

        public static FtdiDriver Instance()
        {
            // Creates the shared instance on the first call; every later call returns that same
            // object.
            if (uniqueInstance == null)
            {
                uniqueInstance = new FtdiDriver();
            }

            return (uniqueInstance);
        }

        /// <summary>
        /// set everything ready
        /// </summary>
        public FtdiDriver()
        {

            ftdiDongle = new FtdiDongle();
            receiveThread = null;
            open = false;
        }

        //open dongle
        public bool OpenDongle()
        {
            FtdiWrapper.FT_STATUS status;

            // The receive thread starts only on FT_OK, so a failed open leaves no thread running
            // and open stays false.
            status = ftdiDongle.Open();
            if (status == FtdiWrapper.FT_STATUS.FT_OK)
            {
                // FTDI device found and opened
                StartReceiveThread();
                log.Info("FTDI device opened");
                open = true;
                return (true);
            }
            else
            {
                // FTDI device not found or couldn't be opened
                log.Error("FTDI device couldn't be opened (Error: " + status.ToString() + ")");
                return (false);
            }
        }

        //close dongle
        public void CloseDongle()
        {

            if (open)
            {
                // Stop receive thread

                StopReceiveThread();

                // Close FTDI device

                ftdiDongle.Close();

                open = false;

                log.Info("FTDI device closed");
            }
        }

        // send packet
        public bool Send(Byte[] packetBuffer, UInt32 packetLength)
        {
            if (open)
            {
                FtdiWrapper.FT_STATUS status = FtdiWrapper.FT_STATUS.FT_OTHER_ERROR;

                // The FT_OTHER_ERROR starting value is always replaced by this result.
                status = ftdiDongle.Write(packetBuffer, packetLength);
                if (status == FtdiWrapper.FT_STATUS.FT_OK)
                {
                    return (true);
                }
                else
                {
                    log.Info("FTDI device write error (Error: " + status.ToString() + ")");
                    // A failed write logs, raises WriteError and falls through to return false.
                    // When the dongle is not open, false is returned with no error event.
                    ErrorTrigger(Errors.WriteError);
                }
            }

            return (false);
        }

        // Receive thread

        private void StartReceiveThread()
        {

            // Skips creation if a thread already exists, so a second start does not run two
            // readers.
            if (receiveThread == null)
            {
                receiveThread = new Thread(this.ReceiveThread);
                receiveThread.Name = "BeaconCommDriver - ReceiveThread";
                receiveThread.Priority = ThreadPriority.AboveNormal;

                receiveThreadAbort = false;

                receiveThread.Start();
            }
        }

        private void StopReceiveThread()
        {

            if (receiveThread != null)
            {
                receiveThreadAbort = true;
                // The flag is set first so the loop condition also ends the thread. Nulling the
                // field lets a later StartReceiveThread create a new one.
                receiveThread.Abort();
                receiveThread = null;
            }
        }

        private void ReceiveThread()
        {
            UInt32 numberOfBytesInRxQueue;
            UInt32 eventStatus;

            // Kept to 255 bytes so the count read always fits the byte length passed to
            // ReceiveEvent.
            Byte[] readBuffer = new Byte[255];
            UInt32 numberOfBytesRead = 0;

            while (!receiveThreadAbort)
            {
                FtdiWrapper.FT_STATUS status = ftdiDongle.GetStatus(out numberOfBytesInRxQueue, out eventStatus);

                if (status == FtdiWrapper.FT_STATUS.FT_OK)
                {
                    if (numberOfBytesInRxQueue > 0)
                    {
                        // Reads the smaller of the queued count and the buffer size. With 300
                        // bytes queued, 255 are read now and the other 45 on a later pass.
                        status = ftdiDongle.Read(readBuffer, Math.Min(numberOfBytesInRxQueue, (UInt32)readBuffer.Length), out numberOfBytesRead);
                        if (status == FtdiWrapper.FT_STATUS.FT_OK)
                        {
                            if (numberOfBytesRead > 0)
                            {
                                if (ReceiveEvent != null)
                                {
                                    try
                                    {
                                        // The same buffer is reused on every pass, so a handler
                                        // that keeps the data must copy it before returning.
                                        ReceiveEvent(readBuffer, 0, (byte)numberOfBytesRead);
                                    }
                                    catch (Exception _e)
                                    {
                                        // Handler exceptions are logged and the loop goes on
                                        // polling.
                                        log.Fatal("Exception in Receivethread", _e);
                                    }
                                }
                                else
                                {
                                    // This exception is outside the try, so it leaves
                                    // ReceiveThread when data arrives and no handler is
                                    // subscribed.
                                    throw new Exception("No Event receiver registered, ReceiveEvent FtdiDriver.receiveThread()");
                                }
                            }
                        }
                        else
                        {
                            log.Info("FTDI device read error (Error: " + status.ToString() + ")");
                            ErrorTrigger(Errors.ReadError);
                        }
                    }
                }
                else
                {
                    log.Info("FTDI device status error (Error: " + status.ToString() + ")");
                    ErrorTrigger(Errors.StatusError);
                }

                // Runs after every pass, errors included, so a lasting status error raises
                // StatusError about once per pass.
                Thread.Sleep(1);
            }
        }

        private void ErrorTrigger(Errors error)
        {
            // With no subscriber, errors are only logged by the caller.
            if (FtdiErrorEvent != null)
            {
                FtdiErrorEvent(error);
            }
        }

        public void Dispose()
        {
            CloseDongle();
        }

    }
}
