/*
 * Looks up a device by serial number and deserializes the dates the server returns into
 * DeviceInformationResponse. The session token is added only for licenses at Organization level or
 * higher, so lower levels send just the serial number.
 */
using NORLANIA.license;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Text;

namespace NORLANIA.Server
{
    public class DeviceInformationRequest : HttpRequestBase<DeviceInformationResponse>
    {
        string _session => SessionManager.SessionToken;

        private string _serialnumber;

        public DeviceInformationRequest(string serialnumber)
        {
            _serialnumber = serialnumber;
        }

        protected override string Url => ApiEndpoints.DeviceInformation;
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

            // Added after the optional session. The body is therefore either session then
            // serialnumber, or serialnumber alone.
            jsonConfigs.Add("serialnumber", _serialnumber);

            return new StringContent(jsonConfigs.ToString(), Encoding.UTF8, "application/json");
        }

        protected override DeviceInformationResponse HandleResponse(HttpResponseMessage response, string responseBody)
        {
            // Malformed JSON throws here and reaches the caller without a retry, because SendAsync
            // has already marked parsing.
            DeviceInformationResponse res = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceInformationResponse>(responseBody);
            res.StatusCode = response.StatusCode;

            return res;
        }
    }
}
