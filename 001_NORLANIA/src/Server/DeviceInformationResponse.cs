/*
 * Device dates read from the device-information reply. All dates are nullable, so an absent value
 * yields null rather than 0. The JSON key created lands in RecordDate.
 */
using Newtonsoft.Json;

namespace NORLANIA.Server
{
    public class DeviceInformationResponse : ResponseBase
    {

        [JsonProperty(PropertyName = "serialnumber")]
        public string Serialnumber { get; set; }

        [JsonProperty(PropertyName = "created")]
        public long? RecordDate { get; set; }

        [JsonProperty(PropertyName = "warranty_date")]
        public long? WarrantyDate { get; set; }

        [JsonProperty(PropertyName = "last_service_date")]
        public long? LastServiceDate { get; set; }

        [JsonProperty(PropertyName = "next_service_date")]
        public long? NextServiceDate { get; set; }

        [JsonProperty(PropertyName = "manufacturing_date")]
        public long? ManufacturingDate { get; set; }
    }
}
