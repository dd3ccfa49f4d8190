/*
 * Holds 32 flags and converts them to and from a 4-byte form, where byte i, bit k (least
 * significant first) maps to Data[i * 8 + k]. The byte constructor and ToRaw are exact inverses,
 * and JSON goes through the attached converter. The static ints name positions 0 to 6 of Data.
 */
using Newtonsoft.Json;
using System;

namespace NORLANIA.Models
{
    [JsonConverter(typeof(BarryBitFieldJSONSerializer))]
    public class BarryBitField
    {
        public bool[] Data = new bool[32];

        public static int LanguageMenuVisibility = 0;

        public static int VoiceGuidanceMenuVisibility = 1;

        public static int OwnerMenuVisibility = 2;

        public static int AdvancedSearchSettingsMenuVisibility = 3;

        public static int GroupCheckDistanceMenuVisibility = 4;

        public static int BluetoothMenuVisibility = 5;

        public static int ResetToFactorySettingsMenuVisibility = 6;


        public BarryBitField()
        {

        }

        public BarryBitField(byte[] raw)
        {
            if (raw.Length != 4)
            {
                throw new ArgumentException("Bit field length must be 4 byte.");
            }

            for (int i = 0; i < raw.Length; i++)
            {
                int single_bit = 1;
                for (int index_in_byte = 0; index_in_byte < 8; index_in_byte++)
                {
                    // Example: raw {0x05, 0x00, 0x00, 0x80} sets Data[0], Data[2] and Data[31],
                    // and leaves every other flag false.
                    Data[i * 8 + index_in_byte] = ((raw[i] & single_bit) > 0);
                    single_bit = single_bit << 1;
                }
            }
        }

        public BarryBitField(bool[] data)
        {
            // Copies the first 32 entries into this instance's own array; a shorter input throws
            // IndexOutOfRangeException and extra entries are ignored.
            for (int i = 0; i < Data.Length; i++)
            {
                Data[i] = data[i];
            }
        }

        public byte[] ToRaw()
        {
            int size = 4;

            byte[] raw = new byte[size];

            for (int i = 0; i < size; i++)
            {
                raw[i] = 0;
                for (int index_in_byte = 0; index_in_byte < 8; index_in_byte++)
                {
                    int val = Data[i * 8 + index_in_byte] ? 1 : 0;
                    raw[i] |= (byte)(val << index_in_byte);
                }
            }

            return raw;
        }

        public BarryBitField Clone()
        {
            // The constructor copies the values, so the clone's Data is independent of this one.
            return new BarryBitField(Data);
        }

    }
}
