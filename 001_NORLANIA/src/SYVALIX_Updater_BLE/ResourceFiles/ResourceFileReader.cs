/*
 * Reads a resource file made of two length-prefixed blocks: a command block and a stream block.
 * getFullCommand then rebuilds the whole command block from the fields. Each length is a four-byte
 * unsigned value that includes the header bytes that follow it.
 */
using System;
using System.IO;

namespace SYVALIX_Updater_BLE.ResourceFiles
{
    /************************************************************************/
    /** simple class to read a .resources file with a command and data blob
     * 
     *
     */
    public class ResourceFileReader
    {
        public int commandBlockLen;
        public byte commandId;
        public byte len;
        public byte[] command;
        public int streamBlockLen;
        public byte streamTarget;
        public byte[] stream;
        public ResourceFileReader(string filename)
        {
            BinaryReader r = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read));
            read(r);
        }
        public ResourceFileReader(byte[] bytes)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(bytes));
            read(r);
        }
        public void read(BinaryReader r)
        {
            commandBlockLen = (int)r.ReadUInt32();
            commandId = r.ReadByte();
            len = r.ReadByte();
            // The command length counts the commandId and len bytes, so a commandBlockLen of 6
            // leaves 4 payload bytes. A value below 2 makes ReadBytes throw.
            command = r.ReadBytes(commandBlockLen - 2);
            streamBlockLen = (int)r.ReadUInt32();
            streamTarget = r.ReadByte();
            // The stream length counts the target byte, so only streamBlockLen - 1 data bytes
            // follow.
            stream = r.ReadBytes(streamBlockLen - 1);
        }
        public byte[] getFullCommand()
        {
            // If the file ended early, command is shorter than commandBlockLen - 2 and the tail of
            // c stays zero.
            byte[] c = new byte[commandBlockLen];
            c[0] = commandId;
            c[1] = len;
            Array.Copy(command, 0, c, 2, command.Length);
            return c;
        }
    }
}
