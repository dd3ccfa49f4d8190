/*
 * A test report read from the fetch-test-report reply: record metadata plus the report itself. The
 * report is kept as a JObject so its fields can be read without a fixed schema. Result is a string
 * here, whereas history test items read it as a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NORLANIA.Server
{
    public class FetchTestReportResponse : ResponseBase
    {

        [JsonProperty(PropertyName = "created")]
        public long Created { get; set; }

        [JsonProperty(PropertyName = "user")]
        public string User { get; set; }

        [JsonProperty(PropertyName = "uuid")]
        public string UUID { get; set; }

        [JsonProperty(PropertyName = "date")]
        public long? Date { get; set; }

        [JsonProperty(PropertyName = "result")]
        public string Result { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "report")]
        public JObject Report { get; set; }
    }
}
