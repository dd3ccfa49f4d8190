/*
 * Sends a control command to the dongle or the tester and waits for its acknowledgement. When a
 * blob is given, it then streams the blob in chunks and waits for a stream result. The command
 * byte from command[0] is used both to match replies and to tag each chunk. The device's
 * Downloading flag is set during the transfer and cleared again in Execute's finally block, even
 * when an exception is thrown.
 */
using System;
using System.Runtime.CompilerServices;
using static NORLANIA.HID.Protocol;
using System.Threading;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
    public class WriteStreamCommand : ProtocolCommandBase
    {
        readonly SYVALIX_CONTROL_CMD _cmd;
        readonly byte[] _blob;
        readonly byte[] _command;
        readonly USB_PROTOCOL _characteristic;
        readonly USB_SOURCE_DEST _sourcedest;
        readonly Prilano2 _barry = null;
        bool _no_stream_response = false;

        public WriteStreamCommand(Prilano2 barry, byte[] command, byte[] stream_blob = null,  USB_PROTOCOL characteristic = USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, USB_SOURCE_DEST sourcedest = USB_SOURCE_DEST.DONGLE)
        {
            _command = command;
            _blob = stream_blob;
            _cmd = (SYVALIX_CONTROL_CMD)command[0];
            _characteristic = characteristic;
            _sourcedest = sourcedest;
            _barry = barry;
        }

        /// <summary>
        /// Chainable: after the last chunk, write_stream sleeps two seconds instead of waiting for
        /// a stream result.
        /// </summary>
        public WriteStreamCommand no_stream_response()
        {
            _no_stream_response = true;
            return this;
        }

        public override void Execute()
        {
            try {
                ExecuteException();
            } finally {
                if (_barry != null) {
                    _barry.Downloading = false;
                }
            }
        }

        private void ExecuteException() {
            IProtocol protocol;
             
            // Any value other than DONGLE selects the tester protocol.
            if (_sourcedest == USB_SOURCE_DEST.DONGLE)
            {
                protocol = ProtocolDongle.Instance;                
            }
            else {
                protocol = ProtocolTester.Instance;
            }
            
            // The acknowledgement must echo the command byte, followed by 1 and 0.
            protocol.SetPulseRule(received => received[0] == (byte)_cmd && received[1] == 1 && received[2] == 0);

            if (_barry != null)
            {
                _barry.Downloading = true;
            }

            // A failed send only logs and returns without raising an exception, and Execute still
            // clears Downloading.
            if (!protocol.Send(_characteristic, _command, (byte)_command.Length))
            {
                //unlock handle and thereby the pulse rule
                protocol.ResetPulseRule();
                
                Console.WriteLine("Command could not be send. - " + ToString());

                return;
            }

            protocol.WaitForReceive(25000);

                        
            if (_blob != null)
            {
                // For the streamed data the rule changes: a reply from this command with third
                // byte 3, or any report with third byte 4, wakes the waiter. ReceivePulseNoLock
                // then accepts only 3 and throws on 4.
                protocol.SetPulseRule(received => (received[0] == (byte)_cmd && received[1] == 1 && received[2] == (0x03)) ||
                                                 (received[2] == (0x04))
                                    );

                write_stream(protocol);
            }

            Thread.Sleep(300);
          

            if (_barry != null)
            {
                _barry.Downloading = false;
            }
        }

        /// <summary>
        /// Must be called while holding the lock on protocol, as write_stream does; Monitor.Wait
        /// releases that lock while waiting and returns false if no pulse arrives within 25
        /// seconds.
        /// </summary>
        private void ReceivePulseNoLock(IProtocol protocol)
        {
            try
            {
                //25s timeout, the command (program flash) will take a while
                if (System.Threading.Monitor.Wait(protocol, 25000))
                 {
                    if(protocol.LastResult[2] == 3)
                        return; //stream answer is 3 for success (only the actual command has 1)
                    
                    throw new Exception("Invalid result.");
                }
                else{
                    throw new Exception("Timeout exception - " + ToString());
                }
            }
            finally
            {
                // The rule is reset on success, on an invalid result and on a timeout.
                protocol.ResetPulseRule();
            }
        }

        private void write_stream(IProtocol protocol) {

            // The lock is held for the whole transfer, so the final wait can call Monitor.Wait on
            // the same object.
            lock (protocol) {
                int offset = 0;
                while (offset < _blob.Length) {
                    int tx_size = _blob.Length - offset;

                    // Each chunk carries at most 235 payload bytes, so a 500-byte blob goes out as
                    // 235, 235 and 30.
                    if (tx_size > 235) { tx_size = 235; }
                    var tx_data = new byte[tx_size + 2];

                    Array.Copy(_blob, offset, tx_data, 2, tx_size);

                    // The first byte counts the command byte plus the payload, so a full chunk is
                    // a 237-byte report that starts with 236 and then the command byte.
                    tx_data[0] = (byte)(tx_size + 1);
                    tx_data[1] = (byte)_cmd;
                    protocol.Send(USB_PROTOCOL.PROTOCOL_DONGLE_STREAM_IN, tx_data, (byte)(tx_data.Length));

                    offset+= tx_size;
                    Thread.Sleep(10);
                }
                Console.WriteLine("stream written.");

                if (!_no_stream_response) {
                    ReceivePulseNoLock(protocol);
                }else{
                    Thread.Sleep(2000);
                }
            }
        }

    }
}
