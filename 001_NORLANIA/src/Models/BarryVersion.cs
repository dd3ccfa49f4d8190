using Newtonsoft.Json;
using System;
using System.IO;

namespace NORLANIA.Models
{
    /// <summary>
    /// An immutable major.minor version with an optional revision. Svnref 0 means no revision, and
    /// EMPTY is 0.0.
    /// </summary>
    [JsonConverter(typeof(BarryVersionJSONConverter))]
    public class BarryVersion
    {
        public static readonly BarryVersion EMPTY = new BarryVersion("empty");

        public readonly int Major;

        public readonly int Minor;

        public readonly int Svnref;

        public BarryVersion(int major, int minor, int svnref)
        {
            Major = major;
            Minor = minor;
            Svnref = svnref;
        }

        /// <summary>
        /// Gerätestatus 0x0043
        /// </summary>
        /// <param name="data"></param>
        /// <exception cref="ArgumentException"></exception>
        public BarryVersion(byte[] data)
        {
            int[] version;

            // The length picks the format: 12 is dongle Bluetooth info, 8 is ASCII tester digits,
            // otherwise a 2- or 6-byte binary form. Any other length throws ArgumentException.
            if (data.Length == 12)
            {
                version = parse_dongle_bluetooth_version_info(data);
            }
            else if (data.Length == 8)
            {
                version = parse_tester_version_info(data);
            }
            else
            {
                version = parse_2or6_byte_structure(data);
            }

            Major = version[0];
            Minor = version[1];
            Svnref = version[2];
        }

        /// <summary>
        ///  Gerätestatus 0x0014: Bluetooth info,
        /// 
                    // Position	Type	Content
                    // 0	uint8_t	New version major
                    // 1	uint8_t	New version minor
                    // 2	uint16_t	Unused
                    // 4	uint32_t	CRC ok firmware svnversion
                    // 8	uint32_t	Build timestamp
                    // 12	uint8_t[]	Data Array containing the hash. count is based on Additional data length-12

        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private int[] parse_dongle_bluetooth_version_info(byte[] data)
        {
            if (data.Length != 12)
            {
                throw new Exception("This must have exactly length 12");
            }

            // BinaryReader reads little-endian.
            BinaryReader br = new BinaryReader(new MemoryStream(data));

            int new_major = (int)br.ReadByte();
            int new_Minor = (int)br.ReadByte();
            var unused = br.ReadUInt16();
            // return as svn revision
            int svn_ref = (int)br.ReadUInt32();

            return new int[] { new_major, new_Minor, svn_ref };

        }

        /// <summary>
        /// Gerätestatus 0x0043
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private int[] parse_tester_version_info(byte[] data)
        {
            if (data.Length != 8)
            {
                throw new Exception("This must have exactly length 8");
            }

            // The eight ASCII digits are major (2), minor (2) and revision (4). For example
            // "01230456" gives major 1, minor 23 and revision 456.
            int new_major = (data[0] - (byte)'0') * 10 + (data[1] - (byte)'0');

            int new_Minor = (data[2] - (byte)'0') * 10 + (data[3] - (byte)'0');

            int svn_ref = (data[4] - (byte)'0') * 1000 + (data[5] - (byte)'0') * 100 + (data[6] - (byte)'0') * 10 + (data[7] - (byte)'0');

            return new int[] { new_major, new_Minor, svn_ref };
        }

        /// <summary>
        /// Gerätestatus 0x0014, 0x0072 ,0x005F
        /// 
        // Position	Type	Content
        // 0	uint8_t	New version major
        // 1	uint8_t	New version minor
        // 2	uint32_t	CRC ok firmware svnversion

        /// </summary>
        /// <param name="data"></param>
        /// <exception cref="ArgumentException"></exception>
        private int[] parse_2or6_byte_structure(byte[] data)
        {
            if (data.Length != 6 && data.Length != 2)
            {
                throw new ArgumentException("Length of version must be 6 or 2.");
            }

            BinaryReader br = new BinaryReader(new MemoryStream(data));
            int new_major = br.ReadByte();
            int new_Minor = br.ReadByte();
            int svn_ref = 0;
            // The 2-byte form has no revision, so Svnref stays 0.
            if (data.Length == 6)
            {
                svn_ref = (int)br.ReadUInt32();
            }

            return new int[] { new_major, new_Minor, svn_ref };
        }

        private BarryVersion(string empty)
        {
            // The guard keeps this private constructor usable only for EMPTY.
            if (empty != "empty")
            {
                throw new ArgumentException("only empty allowed");
            }
            Major = 0;
            Minor = 0;
            Svnref = 0;
        }

        /// <summary>
        /// Creates a new Barryversion
        /// </summary>
        /// <param name="major">Software/Hardware major version e.g. 01 for version 01.23</param>
        /// <param name="minor">Software/Hardware minor version e.g. 23 for version 01.23</param>
        public BarryVersion(int major, int minor)
        {
            Major = major;
            Minor = minor;
            Svnref = 0;
        }

        public BarryVersion(int sw_version)
        {
            // Packed form major*100+minor. For example 123 gives v1.23, with Svnref left at 0.
            Major = sw_version / 100;
            Minor = sw_version % 100;
        }

        public override string ToString()
        {
            // A zero revision is left out of the text, so v1.23 (r456) becomes v1.23.
            if (Svnref != 0)
            {
                return $"v{Major}.{Minor} (r{Svnref})";
            }
            else
            {
                return $"v{Major}.{Minor}";
            }
        }

        public string ToCompressedString()
        {
            if (Svnref != 0)
            {
                return $"{Major}.{Minor}r{Svnref}";
            }
            else
            {
                return $"{Major}.{Minor}";
            }
        }

        public BarryVersion Clone()
        {
            // All fields are readonly, so returning the same instance is equivalent to a copy.
            return this;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj is BarryVersion bv)
            {
                // Return true if the fields match:
                return Major == bv.Major && Minor == bv.Minor && Svnref == bv.Svnref;
            }
            return false;
        }

        public int get_int_expression()
        {
            // The inverse of the int constructor. For example 1.23 gives 123, which only
            // round-trips while Minor is below 100.
            return Major * 100 + Minor;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        internal bool isGreaterOrEqualThan(int major, int minor)
        {
            // Major is weighted by 10000 so that minors up to 9999 do not spill into it. For
            // example (1,5) against 1.23 compares 10005 with 10023 and gives true.
            long other = major * 10000 + minor;
            long our = Major * 10000 + Minor;
            return (other <= our);
        }
    }
}
