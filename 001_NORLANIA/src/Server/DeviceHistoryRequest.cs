/*
 * Fetches a device's history by serial number. It posts the session token and serial number as
 * JSON and deserializes the reply into DeviceHistoryResponse, which holds service entries, tests,
 * updates and metadata.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text;

namespace NORLANIA.Server
{
    public class DeviceHistoryRequest : HttpRequestBase<DeviceHistoryResponse>
    {
        string _session => SessionManager.SessionToken;

        private string _serialnumber;
        public DeviceHistoryRequest(string serialnumber)
        {
            _serialnumber = serialnumber;
        }
            
        protected override string Url => ApiEndpoints.DeviceHistory;
        protected override System.TimeSpan RequestTimeout => base.RequestTimeout;

        protected override HttpMethod Method => base.Method;

        protected override HttpContent CreateContent()
        {
            var jsonConfigs = new JObject
            {
                { "session", _session },
                { "serialnumber", _serialnumber}
            };

            return new StringContent(jsonConfigs.ToString(), Encoding.UTF8, "application/json");
        }

        protected override DeviceHistoryResponse HandleResponse(HttpResponseMessage response, string responseBody)
        {
            // Malformed JSON throws here. Because SendAsync has already marked parsing, that
            // exception reaches the caller without another attempt.
            DeviceHistoryResponse res = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceHistoryResponse>(responseBody);
            // Copied from the HTTP reply so callers can detect error replies. SendAsync returns
            // those replies instead of retrying them.
            res.StatusCode = response.StatusCode;

            return res;
        }
    }
}
