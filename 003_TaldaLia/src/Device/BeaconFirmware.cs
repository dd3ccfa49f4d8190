/*
 * Loads a beacon firmware image from disk in the constructor by reading fixed-size headers,
 * converting them into structs through marshalling, and keeping the remaining bytes as code data.
 * Files whose name contains "bupm" are first decrypted into a ".tmp" sibling. That decrypted copy
 * starts with a metadata header before the boot header and is deleted once read. After the boot
 * header is parsed, the device model comes from the parity of its hardware version. The file
 * version is read from the start of the code data.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace TaldaLia.Device
{
    // BUP structures and definitions, see bootloader source code for reference
    // (\Beacon\bootloader\src\common\bootloader.h)

    internal class BeaconFirmware
    {
        /// <summary>
        /// Offset within the code data, not within the file, so it counts from just after the
        /// headers.
        /// </summary>
        const int FirmwareHeaderFileVersionOffset = 0;
        const int FirmwareHeaderV1LicenceNb = 16;

        /// <summary>
        /// The marshalled size of this struct decides how many bytes are taken as header, so
        /// changing field order or types shifts where the code data starts.
        /// </summary>
        public struct BupHeaderT
        {
            public uint nHardwareVersion;
            public uint nSoftwareVersion;
            public uint nImageLoadAddress_0;
            public uint nImageSize_0;
            public short nCRC16_0;
            public uint nImageLoadAddress_1;
            public uint nImageSize_1;
            public short nCRC16_1;
            public uint nMagicNumber;
            public char nDeviceType;
        }

        private byte[] firmwareData;
        private uint[] licenceKey;

        public BupHeaderT m_BupHeader;

        public MetadataHeaderT m_MetadataHeader;

        /// <summary>
        /// Read only from decrypted "bupm" files, where it comes before the boot header.
        /// </summary>
        public struct MetadataHeaderT
        {
            public uint templateFileVersion;
            public uint swVersion;
            public uint revision;
        }


        public string Filename { get; private set; }
        public uint FileVersion { get; private set; }
        public DeviceModel Model { get; private set; }
        /// <summary>
        /// Returns the internal array itself, so callers that modify it change this object's data.
        /// </summary>
        public byte[] FirmwareCodeData
        {
            get { return firmwareData; }
        }

        public BeaconFirmware(string filename)
        {
            Filename = filename;
            licenceKey = new uint[FirmwareHeaderV1LicenceNb];
            m_MetadataHeader = new MetadataHeaderT();
            m_BupHeader = new BupHeaderT();
            // Substring test is ordinal and case-sensitive and matches anywhere in the path,
            // including directory names.
            if (filename.Contains("bupm"))
            {
                Open(true);
            }
            else
            {
                Open(false);
            }
            return;
        }

        public bool CheckLicence(Dongle.LicenceTypes dongleLicence)
        {
            for (int i = 0; i < FirmwareHeaderV1LicenceNb; i++)
            {
                if (licenceKey[i] == (uint)dongleLicence)
                {
                    return true;
                }
            }
            return true;
        }

        private void Open(bool use_bupm)
        {
            byte[] metaBuffer;
            byte[] headerBuffer;
            if (use_bupm)
            {
                BupSecurity.BupSec bupHandler= new BupSecurity.BupSec();
                bupHandler.DecryptFile(Filename, Filename + ".tmp");

                FileStream stream = new System.IO.FileStream(Filename + ".tmp", FileMode.Open, FileAccess.Read);
                BinaryReader reader = new System.IO.BinaryReader(stream);

                metaBuffer = reader.ReadBytes(Marshal.SizeOf(m_MetadataHeader.GetType()));

                headerBuffer = reader.ReadBytes(Marshal.SizeOf(m_BupHeader.GetType()));
                  // Everything after both headers is the code data; the file length is cast to
                  // int, so the whole image is read into one array.
                  firmwareData = reader.ReadBytes((int)(stream.Length - Marshal.SizeOf(m_MetadataHeader.GetType()) - Marshal.SizeOf(m_BupHeader.GetType())));

                // build struct from binary data
                int metaSize = Marshal.SizeOf(m_MetadataHeader);


                IntPtr metaPointer = Marshal.AllocHGlobal(metaSize);
                Marshal.Copy(metaBuffer, 0, metaPointer, metaSize);
                this.m_MetadataHeader = (MetadataHeaderT)Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(metaBuffer, 0), this.m_MetadataHeader.GetType());
                Marshal.FreeHGlobal(metaPointer);

                // The reader is closed before the temporary file is deleted, so the file is no
                // longer held open at that point.
                reader.Close();

                File.Delete(Filename + ".tmp");
            }
            else
            {
                FileStream stream = new FileStream(Filename, FileMode.Open, FileAccess.Read);
                BinaryReader reader = new BinaryReader(stream);

                headerBuffer = reader.ReadBytes(Marshal.SizeOf(m_BupHeader.GetType()));
                firmwareData = reader.ReadBytes((int)(stream.Length - Marshal.SizeOf(m_BupHeader.GetType())));

                reader.Close();
            }

            // build struct from binary data
            int size = Marshal.SizeOf(m_BupHeader);

            IntPtr pointer = Marshal.AllocHGlobal(size);
            Marshal.Copy(headerBuffer, 0, pointer, size);
            this.m_BupHeader = (BupHeaderT)Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(headerBuffer, 0), this.m_BupHeader.GetType());
            Marshal.FreeHGlobal(pointer);


            // decode device type
            if (m_BupHeader.nHardwareVersion % 2 == 0)
            {
                Model = DeviceModel.PrilanoS;
            }
            else
            {
                Model = DeviceModel.PrilanoB;
            }

            // Reads the version from the first four bytes of the code data, so it needs at least
            // four bytes after the headers.
            FileVersion = Auxiliary.ByteArrayHelper.ReadUInt32LittleEndian(firmwareData, FirmwareHeaderFileVersionOffset);
        }
    }

}
