/*
 * Frames outgoing data for the dongle link and reassembles its incoming reports. Send splits a
 * payload into chunks of at most 60 bytes behind a 4-byte header. Reports arriving through
 * Connection.DataReceived are gathered in a 1024-byte buffer and consumed as fixed 64-byte frames.
 * Each frame's payload is checked against a one-shot pulse rule, used to record scanned devices,
 * disconnects and shutdowns in the Prilano2Store, and logged. Callers set a rule, send, then block
 * in WaitForReceive until the receive thread pulses or the timeout passes, and no packet is
 * handled until init subscribes.
 */
using System;
using System.Linq;
using System.Text;
using NORLANIA.HID.Driver;
using NORLANIA.Models;
using NORLANIA.Stores;

namespace NORLANIA.HID
{
    class ProtocolDongle : IProtocol
    {
        /// <summary>
        /// Reused for every packet, so its contents change when the next packet arrives. LastResult
        /// returns a copy of the packet that last matched the pulse rule. Bytes past the current
        /// payload keep values from earlier packets.
        /// </summary>
        private byte[] mRecData = new byte[255];
        /// <summary>
        /// Holds the frame that last matched the pulse rule; it is what the WaitForReceive callback
        /// receives.
        /// </summary>
        private byte[] _pulsedResult = new byte[0];
        /// <summary>
        /// Set when a rule matches, so a WaitForReceive that begins after the match still succeeds.
        /// Cleared whenever the rule is set or reset.
        /// </summary>
        private bool _pulsed = false;

        public byte[] LastResult
        {
            get { return _pulsedResult; }
        }

        /// <summary>
        /// Unconsumed bytes of incoming reports; receiveBufferIndex counts the valid bytes from its
        /// start.
        /// </summary>
        private byte[] receiveBufferData;
        private int receiveBufferIndex = 0;
        /// <summary>
        /// Counts consecutive handler passes that found a partial or misaligned frame. More than 5
        /// closes the connection, and any complete frame resets the count.
        /// </summary>
        private int mErrorCount = 0;
        /// <summary>
        /// Target offset in mRecData for each payload copy; nothing in this class changes it from
        /// 0.
        /// </summary>
        private int mBytePosition = 0;
        private NORLANIA.Stores.TestStepStore _testStepStore;

        private const int USB_RECEIVE_BUFFER_SIZE = 1024;
        private const byte USB_SOH = 0xAA;
        private const byte USB_SOH_POSITION = 0;
        private const byte USB_HEADER_SIZE = 4;
        private const byte USB_SIZE_POSITION = 1;
        private const byte USB_PROTOCOL_POSTION = 2;
        private const byte USB_DATA_START_POSITION = 4;
        private const byte PACKET_COUNT_POSITION = 3;
        /// <summary>
        /// Minimum rssi byte for a scanned device to be recorded. It is compared as an unsigned
        /// byte, so 170 passes and 150 does not.
        /// </summary>
        private const byte RSSI_THRESHOLD = 160;


        /// <summary>
        /// Default rule that matches nothing, so no pulse is raised while no caller has set a rule.
        /// </summary>
        public readonly Func<byte[], bool> EmptyRule = (received) => false;
        private Func<byte[], bool> _PulseRule;

        private static ProtocolDongle _instance;
        /// <summary>
        /// Created on first use from HIDManager.Dongle, which throws if HIDManager.initialize has
        /// not run.
        /// </summary>
        public static ProtocolDongle Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProtocolDongle(HIDManager.Dongle);
                }
                return _instance;
            }
        }

        Connection _connection;
        NORLANIA.Stores.Prilano2Store _prilanoStore;

        /// <summary>
        /// Resolves TestStepStore once, here, and keeps it for the scan filter.
        /// </summary>
        public ProtocolDongle(Connection connection)
        {
            _connection = connection;
            _PulseRule = EmptyRule;
            ResetReceiveBuffer();
            _testStepStore = App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.TestStepStore>();
        }

        /// <summary>
        /// Each further call adds another subscription, so every packet would then be handled once
        /// per call.
        /// </summary>
        public void init(NORLANIA.Stores.Prilano2Store prilanoStore)
        {
            _prilanoStore = prilanoStore;
            _connection.DataReceived += new Connection.dataReceivedEvent(OnReceiveHandler);
        }

        /// <summary>
        /// Returns false without writing when the link is down at the start, and stops at the first
        /// write that throws or finds the link closed. Example: 130 bytes give packetCount 3; the
        /// header's count byte reads 3, 2, 1 and the chunks carry 60, 60 and 10 bytes. A length of
        /// 0 still sends one 4-byte header with size 0.
        /// </summary>
        public bool Send(Protocol.USB_PROTOCOL protocol, byte[] upperLayerData, int upperLayerDataLength)
        {
            bool CanSend = true;
            byte[] usbSendData = new byte[USB_HEADER_SIZE + upperLayerDataLength];

            int offset = 0;
            if (_connection.Connected == false) return false;


            // Anything over 247 bytes throws before a single chunk is written.
            if (upperLayerDataLength > 247)
            { throw new Exception("Output report must not exceed 247 bytes"); }

            int packetCount = (int)Math.Ceiling((double)upperLayerDataLength / 60);

            do
            {
                int deltaBytes = 0;

                usbSendData[USB_SOH_POSITION] = USB_SOH;
                usbSendData[USB_PROTOCOL_POSTION] = (byte)protocol;
                usbSendData[PACKET_COUNT_POSITION] = (byte)packetCount;

                if (packetCount > 1)
                {
                    usbSendData[USB_SIZE_POSITION] = 60;
                    deltaBytes = 60;
                }
                else
                {
                    usbSendData[USB_SIZE_POSITION] = (byte)(upperLayerDataLength - offset);
                    deltaBytes = upperLayerDataLength - offset;
                }

                if (deltaBytes > 0)
                {
                    Array.Copy(upperLayerData, offset, usbSendData, USB_HEADER_SIZE, deltaBytes);
                    offset += deltaBytes;
                }

                if (_connection.Connected)
                {
                    try
                    {
                        // usbSendData is sized for the whole payload and reused for every chunk;
                        // only the header plus the current chunk is written.
                        _connection.Write(usbSendData, (deltaBytes + USB_HEADER_SIZE));
                    }
                    catch
                    {
                        CanSend = false;
                    }
                }
                else
                {
                    CanSend = false;
                }
                packetCount--;
            }
            while (packetCount > 0 && CanSend != false);
            return CanSend;
        }

        void ResetReceiveBuffer()
        {
            this.receiveBufferData = new byte[USB_RECEIVE_BUFFER_SIZE];
            this.receiveBufferIndex = 0;
        }

        /// <summary>
        /// Runs on the connection's receive thread under lock(this), which also serializes it with
        /// WaitForReceive. On overflow the buffered bytes are dropped, and the exception reaches
        /// the receive thread, which only logs it.
        /// </summary>
        void OnReceiveHandler(byte[] data, byte offset, int length)
        {
            lock (this)
            {
                bool addressBytesFound = false;
                // Dongle frames are taken as fixed 64-byte units whatever their size byte says.
                int mSizeOfUSBHeader = 64;

                if (this.receiveBufferIndex + length > this.receiveBufferData.Length)
                {
                    ResetReceiveBuffer();
                    throw new Exception("USB: Receive Buffer Overflow!");
                }

                Array.Copy(data, offset, this.receiveBufferData, this.receiveBufferIndex, length);
                this.receiveBufferIndex += length;


                // Consumes complete frames from the front until fewer than 64 bytes remain.
                // Example: with 130 bytes buffered and the start byte at 0, one frame is handled
                // and the remaining 66 bytes move to the front for the next pass.
                do
                {
                    addressBytesFound = false;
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
                                // A partial frame is kept for more data, but each call that still
                                // finds it partial counts toward the close limit.
                                mErrorCount++;
                                if (mErrorCount > 5)
                                {
                                    close();
                                }
                            }
                        }
                        else
                        {
                            // Without the start byte at position 0 the whole buffer is dropped,
                            // since nothing searches for the next start byte.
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
        /// Copies as many payload bytes as the size byte states, starting at frame offset 4. The
        /// pulse rule sees the payload before any store update below.
        /// </summary>
        void onReceiveNewPaket()
        {
            int num_bytes = this.receiveBufferData[USB_SIZE_POSITION];
            int protocol_type = this.receiveBufferData[USB_PROTOCOL_POSTION];

            Array.Copy(this.receiveBufferData, USB_DATA_START_POSITION, mRecData, mBytePosition, num_bytes);

            CheckRuleOnReceive(mRecData);

            // log status with rssi value if state is scanning
            int rssi = mRecData[8];
            byte[] mac = mRecData.SubArray(2, 6);
            int family = mRecData[11];
            // A scan result counts only for protocol 80, byte 0 equal to 41 and byte 9 equal to 1,
            // and only while the command handler reports scanning. Byte 8 is read as rssi and byte
            // 11 as family.
            if (protocol_type == 80 && mRecData[0] == 41 && mRecData[9] == 1 && SYVALIXCommandHandler.connection_state.is_scanning)
            {
                if (rssi >= RSSI_THRESHOLD && IsNotZero(mac))
                {
                    // An empty store accepts any family. Otherwise a new MAC must match the
                    // store's DeviceFamily unless a function test is running, and a MAC already
                    // listed is not added again.
                    if (IsStoreEmpty())
                    {
                        _prilanoStore.AddScannedDevice(mac, family);
                    }
                    else if (IsNotEqualsEntry(mac))
                    {
                        if (family == _prilanoStore.DeviceFamily || _testStepStore.IsFunctionTestRunning)
                        {
                            _prilanoStore.AddScannedDevice(mac, family);
                        }
                    }
                }
            }

            int clientState = mRecData[8];
            // Byte 0 equal to 42 with client state 3 puts the MAC in the disconnect history,
            // whatever the scanning state.
            if (protocol_type == 80 && mRecData[0] == 42 && clientState == 3)
            {
                Console.WriteLine("DISCONNECTED: Client State: " + clientState);
                byte[] disconnect_mac = mRecData.SubArray(2, 6);
                _prilanoStore.AddMacToDisconnectHistory(disconnect_mac);
            }
            // Byte 0 equal to 41 with byte 9 equal to 2 and byte 11 equal to 0x0F puts the MAC in
            // the shutdown history, whether or not scanning is active.
            if (protocol_type == 80 && mRecData[0] == 41 && mRecData[9] == 2 && mRecData[11] == 0x0F)
            {
                Console.WriteLine("Record device shutdown");
                byte[] disconnect_mac = mRecData.SubArray(2, 6);
                _prilanoStore.AddMacToShutdownHistory(disconnect_mac);
            }

            LogToConsole(protocol_type, mRecData);
        }

        /// <summary>
        /// Console output only. It prints client states 0 to 2 for opcode 42, and the parameter id
        /// in byte 2 for opcodes 3 and 4 under protocols 3 and 4.
        /// </summary>
        private void LogToConsole(int protocol, byte[] data)
        {
            // log to console
            int opcode = data[0];
            if (protocol == 80 && opcode == 42)
            {
                int clientState = data[8];
                if (clientState == 0)
                {
                    Console.WriteLine("CONNECTING: Client State: " + clientState);
                }
                if (clientState == 1)
                {
                    Console.WriteLine("SETUP: Client State: " + clientState);
                }
                if (clientState == 2)
                {
                    Console.WriteLine("CONNECTED: Client State: " + clientState);
                }
            }
            if (protocol == 0x04 || protocol == 0x03)
            {
                if (opcode == 0x03)
                {
                    Console.WriteLine("Read Parameter: " + data[2]);
                }
                if (opcode == 0x04)
                {
                    Console.WriteLine("Write Parameter: " + data[2]);
                }
            }
        }

        /// <summary>
        /// Writes up to max + 1 values, because the check follows the append: the default max of 20
        /// gives 21 numbers.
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

        /// <summary>
        /// Pulse wakes at most one thread already inside Monitor.Wait. A matching packet that
        /// arrives before the caller waits is recorded for the next wait.
        /// </summary>
        bool CheckRuleOnReceive(byte[] data)
        {
            // The rule runs on the receive thread while the handler already holds lock(this), so
            // this lock is re-entered rather than contended.
            if (_PulseRule.Invoke(data))
            {
                lock (this)
                {
                    _pulsedResult = (byte[])data.Clone();
                    _pulsed = true;
                    System.Threading.Monitor.Pulse(this);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closing the connection raises connectedChanged(false) through Connection. The buffer is
        /// cleared so stale bytes are not parsed after a reconnect.
        /// </summary>
        void close()
        {
            _connection.close();
            ResetReceiveBuffer();
        }

        /// <summary>
        /// True when no listed device has this MAC. Each entry is compared byte by byte.
        /// </summary>
        private bool IsNotEqualsEntry(byte[] mac2)
        {
            for (int i = 0; i < _prilanoStore.List.Count; i++)
            {
                if (_prilanoStore.List[i].Mac.SequenceEqual(mac2))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True as soon as any byte is non-zero.
        /// </summary>
        private bool IsNotZero(byte[] a)
        {
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != 0)
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsStoreEmpty()
        {
            return _prilanoStore.List.Count == 0;
        }

        /// <summary>
        /// Clears _pulsed, so a match seen under the previous rule cannot satisfy the next wait.
        /// The rule has to be in place before the reply arrives, or that reply is missed.
        /// </summary>
        public void SetPulseRule(Func<byte[], bool> value)
        {
            _PulseRule = value;
            _pulsed = false;
        }

        public void ResetPulseRule()
        {
            _PulseRule = EmptyRule;
            _pulsed = false;
        }

        /// <summary>
        /// Returns at once if a match was already recorded. Otherwise Monitor.Wait releases the
        /// lock, letting the receive handler run, and returns false after timeout milliseconds,
        /// which throws. The finally block resets the rule on both paths, so each SetPulseRule
        /// serves one wait.
        /// </summary>
        public void WaitForReceive(int timeout = 3000, Action<byte[]> callback = null)
        {
            lock (this)
            {
                try
                {
                    if (_pulsed || System.Threading.Monitor.Wait(this, timeout))
                    {
                        callback?.Invoke(_pulsedResult);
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
    }
}
