/*
 * Holds one crash record reported by a beacon device, a 32-bit time value plus raw bytes, and
 * renders it as a single hex text line.
 */
using System;
using System.IO.Ports;
using System.Timers;


namespace TaldaLia.Device
{
    internal class BeaconCrashDump
    {
        private UInt32 time = 0;
        private byte[] data;
        public UInt32 Time//! maximum time for command response
        {
          get { return time; }
        }
        public byte[] Data//! data buffer
        {
            get { return data; }
        }
        /// <summary>
        /// Stores the caller's array reference as is, so later changes to that array show through
        /// Data and ToString.
        /// </summary>
        public BeaconCrashDump(UInt32 time, byte[] data)
        {
            this.time = time;
            this.data = data;
        }
        /// <summary>
        /// Prints the time as eight lowercase hex digits, then each byte as two hex digits after a
        /// space; time 26 with bytes 0x01, 0xFF gives "0000001a 01 ff".
        /// </summary>
        public override string ToString() 
        {
            string retString = string.Format("{0:x8}",this.Time);
            String dataString = "";
            foreach (byte dataByte in this.Data)
            {
                dataString = dataString + " " + string.Format("{0:x2}", dataByte);
            }
            retString = retString + dataString;

            return retString;
        }


    }
}
