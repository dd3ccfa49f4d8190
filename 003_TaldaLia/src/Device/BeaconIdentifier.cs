/*
 * Holds the three values that can identify a beacon and turns them into one text id through
 * Beacon.BuildBeaconId.
 */
namespace TaldaLia.Device
{
    class BeaconIdentifier
    {
        /// <summary>
        /// Valid when at least one identifier is present: a nonzero MAC value, or a non-empty
        /// serial or inventory number. With all three unset it is false.
        /// </summary>
        public bool IsValid { get { return ((MacAddress != 0) || !string.IsNullOrEmpty(SerialNumber) || !string.IsNullOrEmpty(InventoryNumber)); } }
        public uint MacAddress { get; set; }
        public string SerialNumber { get; set; }
        public string InventoryNumber { get; set; }

        public BeaconIdentifier()
        {
        }

        public override string ToString()
        {
            return Beacon.BuildBeaconId(MacAddress, SerialNumber, InventoryNumber);
        }
   }
}
