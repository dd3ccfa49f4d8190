/*
 * Fetches one stored test report by uuid. It posts the session token and uuid as JSON and
 * deserializes the reply into FetchTestReportResponse, whose Report field keeps the report body as
 * raw JSON.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text;

namespace NORLANIA.Server
{
    public class FetchTestReportRequest : HttpRequestBase<FetchTestReportResponse>
    {
        string _session => SessionManager.SessionToken;

        string _uuid;

        public FetchTestReportRequest(string uuid)
        {
            // The uuid is not checked here. A null uuid is sent as JSON null.
            _uuid = uuid;
        }

        protected override string Url => ApiEndpoints.FetchTestReport;
        protected override System.TimeSpan RequestTimeout => base.RequestTimeout;

        protected override HttpMethod Method => base.Method;

        protected override HttpContent CreateContent()
        {
            var jsonConfigs = new JObject
            {
                { "session", _session },
                { "uuid", _uuid},
            };

            return new StringContent(jsonConfigs.ToString(), Encoding.UTF8, "application/json");
        }

        protected override FetchTestReportResponse HandleResponse(HttpResponseMessage response, string responseBody)
        {
            // A parse failure here reaches the caller directly instead of being retried.
            FetchTestReportResponse res = Newtonsoft.Json.JsonConvert.DeserializeObject<FetchTestReportResponse>(responseBody);
            res.StatusCode = response.StatusCode;

            return res;
        }
    }
}
