/*
 * Represents a two-part bootloader version that can be built from two integers or from one packed
 * byte. It can be printed and ordered against other versions.
 */
using System;

namespace TaldaLia.Device
{
    class BootloaderVersion: IComparable
    {
        public int Major { get; private set; }
        public int Minor { get; private set; }

        public BootloaderVersion(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        /// <summary>
        /// Splits the byte into its high and low nibble. For example, 35 (0x23) gives Major 2 and
        /// Minor 3.
        /// </summary>
        public BootloaderVersion(byte version)
        {
            Major = version / 16;
            Minor = version % 16;
        }

        public override string ToString()
        {
            // Minor is zero-padded to two digits, so Major 2 and Minor 3 print as "2.03".
            return Major.ToString() + "." + Minor.ToString("D2");
        }

        /// <summary>
        /// Orders by Major first, then by Minor. Any argument that is not a BootloaderVersion,
        /// including null, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is BootloaderVersion)
            {
                BootloaderVersion version = (BootloaderVersion) obj;

                if (Major > version.Major) return 1;
                else if (Major < version.Major) return -1;
                else if (Minor > version.Minor) return 1;
                else if (Minor < version.Minor) return -1;
                return 0;
            }

            throw new System.ArgumentException("object is not a BootloaderVersion");
        }
   }
}
