/*
 * Fetches one stored update report by uuid. It posts the session token and uuid as JSON and
 * deserializes the reply into FetchUpdateReportResponse.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text;

namespace NORLANIA.Server
{
    public class FetchUpdateReportRequest : HttpRequestBase<FetchUpdateReportResponse>
    {
        /// <summary>
        /// Evaluated when CreateContent runs. SendAsync calls CreateContent after any session
        /// refresh, so the refreshed token is the one sent.
        /// </summary>
        string _session => SessionManager.SessionToken;

        private string _uuid;
        public FetchUpdateReportRequest(string uuid)
        {
            _uuid = uuid;
        }

        protected override string Url => ApiEndpoints.FetchUpdateReport;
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

        protected override FetchUpdateReportResponse HandleResponse(HttpResponseMessage response, string responseBody)
        {
            // A body that does not parse as this type throws here, and SendAsync passes that
            // exception to the caller without another attempt.
            FetchUpdateReportResponse res = Newtonsoft.Json.JsonConvert.DeserializeObject<FetchUpdateReportResponse>(responseBody);
            res.StatusCode = response.StatusCode;

            return res;
        }
    }
}
