/*
 * Uploads an update report with its date as JSON, in the same shape as the test report upload but
 * to the put-update-report endpoint. The session token is included only for licenses at
 * Organization level or higher.
 */
using NORLANIA.license;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Text;

namespace NORLANIA.Server
{
    public class PutUpdateReportRequest : HttpRequestBase<EmptyResponse>
    {
        /// <summary>
        /// Read at body-building time, which SendAsync reaches after any session refresh. For lower
        /// license levels it is not read at all.
        /// </summary>
        string _session => SessionManager.SessionToken;

        JObject _report;
        long _date;

        public PutUpdateReportRequest(JObject report, long date)
        {
            _report = report;
            _date = date;
        }

        protected override string Url => ApiEndpoints.PutUpdateReport;
        protected override System.TimeSpan RequestTimeout => base.RequestTimeout;

        protected override HttpMethod Method => base.Method;

        protected override HttpContent CreateContent()
        {
            var jsonConfigs = new JObject();
            
            // only if authenticated the session is present
            if (NORLANIALicenseManager.Instance.ActiveLicense.Level >= LicenceLevel.Organization)
            {
                jsonConfigs.Add("session", _session);
            }
            
            jsonConfigs.Add("report", _report);
            jsonConfigs.Add("date", _date);

            return new StringContent(jsonConfigs.ToString(), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Only the HTTP status is returned; the reply body is discarded.
        /// </summary>
        protected override EmptyResponse HandleResponse(HttpResponseMessage response, string responseBody)
        {
            return new EmptyResponse
            {
                StatusCode = response.StatusCode
            };
        }
    }
}
