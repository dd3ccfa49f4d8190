/*
 * Frames commands for the tester link and reassembles its replies. Send builds one fixed 25-byte
 * frame: a start byte, a length byte, the payload and an XOR check byte. Reports from
 * Connection.DataReceived are collected in a 1024-byte buffer and split into frames of 8 plus
 * their size byte. From each frame, the bytes starting at offset 2 are copied into a shared array,
 * logged, exposed as LastResult and checked against the pulse rule. As with the dongle, callers
 * set a rule, send, then wait in WaitForReceive until the receive thread pulses or the timeout
 * passes, after which the rule is reset.
 */
using System;
using System.Text;
using NORLANIA.HID.Driver;
using NORLANIA.Models;
using NORLANIA.Stores;

namespace NORLANIA.HID
{
    public class ProtocolTester : IProtocol
    {
        private byte[] mRecData = new byte[255];
        /// <summary>
        /// Refers to mRecData itself, not a copy, so its contents change when the next frame
        /// arrives, even while a callback is reading it.
        /// </summary>
        public byte[] _last_result = new byte[0];

        private byte[] receiveBufferData;
        private int receiveBufferIndex = 0;
        private int mErrorCount = 0;
        /// <summary>
        /// Target offset in mRecData; this class never changes it from 0.
        /// </summary>
        private int mBytePosition = 0;

        public readonly Func<byte[], bool> EmptyRule = (received) => false;

        public byte[] LastResult
        {
            get { return _last_result; }
        }

        private const int USB_RECEIVE_BUFFER_SIZE = 1024;
        private const int USB_SIZE_POSITION = 0x1;
        private const int USB_SOH = 0x01;
        private const int USB_SOH_POSITION = 0x0;
        private const int USB_HEADER_SIZE = 0x8;
        private const int USB_PROTOCOL_POSTION = 0x02;
        /// <summary>
        /// Passed as max to the log formatter, which then prints 21 values.
        /// </summary>
        private const int DATA_SIZE = 20;

        private static ProtocolTester _instance;
        /// <summary>
        /// Created on first use from HIDManager.Tester, which throws before HIDManager.initialize.
        /// </summary>
        public static ProtocolTester Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProtocolTester(HIDManager.Tester);
                }
                return _instance;
            }
        }

        public void ResetPulseRule()
        {
            _PulseRule = EmptyRule;
            _pulsed = false;
        }

        private const int LENGTH_POSITION = 1;
        private const int COMMAND_POSITION = 2;

        private const int LRC_START = 1;
        private const int LRC_POSITION = 23;
        private const int COMMAND_LENGTH = 0x01;

        private Func<byte[], bool> _PulseRule;
        private bool _pulsed = false;

        Connection _connection;

        public ProtocolTester(Connection connection)
        {
            _connection = connection;
            _PulseRule = EmptyRule;
            ResetReceiveBuffer();
        }

        /// <summary>
        /// A 3-byte payload sets byte 1 to 2, fills bytes 2 to 4 and leaves bytes 5 to 22 zero. The
        /// check byte at 23 is the XOR of bytes 1 to 22 (2 ^ 0x10 ^ 0x20 ^ 0x30 = 0x02 for payload
        /// 10 20 30 hex), and byte 24 stays zero. CopyTo copies the whole array whatever
        /// upperLayerDataLength says, and throws if the array has more than 23 bytes. Exceptions
        /// from Write reach the caller; otherwise the result is true.
        /// </summary>
        public bool Send(Protocol.USB_PROTOCOL protocol, byte[] upperLayerData, int upperLayerDataLength)
        {
            bool CanSend = true;

            byte[] usbSendData = new byte[25];

            usbSendData[0] = USB_SOH;
            usbSendData[1] = (byte)(upperLayerDataLength - 1);
            upperLayerData.CopyTo(usbSendData, 2);

            byte lrc = 0;

            // Calculate new LRC
            for (int i = LRC_START; i < LRC_POSITION; i++)
            {
                lrc ^= usbSendData[i];
            }

            // Add LRC
            usbSendData[LRC_POSITION] = lrc;

            _connection.Write(usbSendData, usbSendData.Length);

            return CanSend;
        }

        public void SetPulseRule(Func<byte[], bool> value)
        {
            _PulseRule = value;
            _pulsed = false;
        }

        /// <summary>
        /// No reply is seen before this runs, and each extra call makes every frame be handled once
        /// more.
        /// </summary>
        public void init()
        {
            _connection.DataReceived += new Connection.dataReceivedEvent(OnReceiveHandler);
        }

        void ResetReceiveBuffer()
        {
            this.receiveBufferData = new byte[USB_RECEIVE_BUFFER_SIZE];
            this.receiveBufferIndex = 0;
        }

        /// <summary>
        /// Runs on the receive thread under lock(this), shared with WaitForReceive. On overflow the
        /// buffer is dropped and the exception goes to the receive thread, which logs it.
        /// </summary>
        void OnReceiveHandler(byte[] data, byte offset, int length)
        {
            lock (this)
            {
                if (this.receiveBufferIndex + length > this.receiveBufferData.Length)
                {
                    ResetReceiveBuffer();
                    throw new Exception("USB: Receive Buffer Overflow!");
                }

                Array.Copy(data, offset, this.receiveBufferData, this.receiveBufferIndex, length);
                this.receiveBufferIndex += length;

                // Computed for each frame at the front of the buffer. Example: size byte 20 gives
                // a 28-byte frame.
                int mSizeOfUSBHeader;

                bool addressBytesFound;
                // Handles frames from the front until a partial one or nothing is left. Leftover
                // bytes move to index 0, so the next frame's size byte is again at index 1.
                do
                {
                    addressBytesFound = false;
                    mSizeOfUSBHeader = USB_HEADER_SIZE + receiveBufferData[USB_SIZE_POSITION];
                    if (receiveBufferIndex >= USB_HEADER_SIZE)
                    {
                        if (this.receiveBufferData[USB_SOH_POSITION] == USB_SOH)
                        {
                            if (receiveBufferIndex >= mSizeOfUSBHeader)
                            {
                                onReceiveNewPaket();
                                mErrorCount = 0;

                                if (this.receiveBufferIndex > mSizeOfUSBHeader)
                                {
                                    this.receiveBufferIndex -= mSizeOfUSBHeader;
                                    Array.Copy(this.receiveBufferData, mSizeOfUSBHeader, this.receiveBufferData, 0, this.receiveBufferIndex);
                                    addressBytesFound = true;
                                }
                                else
                                {
                                    ResetReceiveBuffer();
                                }
                            }
                            else
                            {
                                // A partial frame is kept, but every call that still finds it
                                // partial counts toward the limit of 5.
                                mErrorCount++;
                                if (mErrorCount > 5)
                                {
                                    close();
                                }
                            }
                        }
                        else
                        {
                            // A wrong start byte drops everything buffered.
                            ResetReceiveBuffer();
                            mErrorCount++;
                            if (mErrorCount > 5)
                            {
                                close();
                            }
                        }
                    }
                }
                while (addressBytesFound);
            }
        }

        /// <summary>
        /// Copies size + 1 bytes from frame offset 2, so mRecData[0] holds the frame's byte 2.
        /// Example: size byte 20 copies 21 bytes, frame bytes 2 to 22.
        /// </summary>
        void onReceiveNewPaket()
        {
            int num_bytes = this.receiveBufferData[USB_SIZE_POSITION] + 1;

            Array.Copy(this.receiveBufferData, USB_PROTOCOL_POSTION, mRecData, mBytePosition, num_bytes);
            Console.WriteLine("rx tester: " + convert_to_decimal_str(mRecData, DATA_SIZE));

            _last_result = mRecData;
            CheckRuleOnReceive(mRecData);
        }

        bool CheckRuleOnReceive(byte[] data)
        {
            // No copy is taken, so the waiter's callback receives mRecData through LastResult.
            if (_PulseRule.Invoke(data))
            {
                lock (this)
                {
                    // Pulse wakes at most one thread already waiting, so an earlier match is
                    // recorded for the next wait.
                    _pulsed = true;
                    System.Threading.Monitor.Pulse(this);
                }
                Console.WriteLine("pulse monitor tester");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes the link but keeps whatever is in the receive buffer.
        /// </summary>
        void close()
        {
            _connection.close();
        }

        /// <summary>
        /// Returns at once if a match was recorded since the rule was set. Otherwise it waits up to
        /// timeout milliseconds with the lock released, and a timeout throws. Either way the rule
        /// is reset, so each SetPulseRule serves one wait.
        /// </summary>
        public void WaitForReceive(int timeout = 3000, Action<byte[]> callback = null)
        {
            lock (this)
            {
                try
                {
                    if (_pulsed || System.Threading.Monitor.Wait(this, timeout))
                    {
                        if (callback != null) 
                            callback(LastResult);
                        return;
                    }
                    throw new Exception("Timeout exception - " + ToString());
                }
                finally
                {
                    ResetPulseRule();
                }
            }
        }
        /// <summary>
        /// Uses 1000 ms instead of the 3000 ms default of the other overload.
        /// </summary>
        public void WaitForReceive(Action<byte[]> callback = null)
        {
            WaitForReceive(1000, callback);
        }

        /// <summary>
        /// Prints max + 1 values, because the count is checked after each append.
        /// </summary>
        string convert_to_decimal_str(byte[] data, int max = 20)
        {
            if (data == null || data.Length == 0)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            int counter = 0;
            foreach (var item in data)
            {
                counter++;
                sb.Append(item.ToString() + " ");
                if (counter > max)
                {
                    break;
                }
            }
            sb.Remove(sb.Length - 1, 1); //remove last whitespace char
            return sb.ToString();
        }
    }
}
