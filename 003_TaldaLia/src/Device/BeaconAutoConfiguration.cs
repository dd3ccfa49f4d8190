/*
 * Bundles a beacon's identifier, information, configuration and picture. The constructor creates
 * only the identifier, so the other three stay null until they are assigned.
 */
namespace TaldaLia.Device
{
    class BeaconAutoConfiguration
    {
        public BeaconIdentifier Identifier { get; private set; }
        public BeaconInformation Information { get; set; }
        public BeaconConfig Configuration { get; set; }
        public BeaconPicture Picture { get; set; }

        public BeaconAutoConfiguration()
        {
            Identifier = new BeaconIdentifier();
        }
   }
}
