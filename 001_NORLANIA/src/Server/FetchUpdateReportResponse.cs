/*
 * An update report from the fetch-update-report reply, with the same fields as the test report
 * minus the result. The report body is kept as an untyped JObject. Date is nullable, while Created
 * defaults to 0 if absent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NORLANIA.Server
{
    public class FetchUpdateReportResponse : ResponseBase
    {

        [JsonProperty(PropertyName = "created")]
        public long Created { get; set; }

        [JsonProperty(PropertyName = "user")]
        public string User { get; set; }

        [JsonProperty(PropertyName = "uuid")]
        public string UUID { get; set; }

        [JsonProperty(PropertyName = "date")]
        public long? Date { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "report")]
        public JObject Report { get; set; }
    }
}
