/*
 * Asks the delete-record endpoint to remove a device record. It posts the session token, the
 * record type string and the serial number as JSON and returns only the HTTP status.
 */
using NORLANIA.Server;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Text;

namespace NORLANIA.Server
{
    public class DeleteRecordRequest : HttpRequestBase<EmptyResponse>
    {
        string _session => SessionManager.SessionToken;
        string _type;
        string _serialnumber;
        string _uuid;

        /// <summary>
        /// The uuid is optional. When it is null the key is left out, so the body names only the
        /// type and the serial number.
        /// </summary>
        public DeleteRecordRequest(string type, string serialnumber, string uuid = null)
        {
            _type = type;
            _serialnumber = serialnumber;
            _uuid = uuid;
        }

        protected override string Url => ApiEndpoints.DeleteDeviceMaintenanceRecord;
        protected override System.TimeSpan RequestTimeout => base.RequestTimeout;

        protected override HttpMethod Method => base.Method;

        protected override HttpContent CreateContent()
        {
            var jsonConfigs = new JObject
            {
                { "session", _session},
                { "type", _type},
                { "serialnumber", _serialnumber},
            };
            if (_uuid != null) {jsonConfigs.Add("uuid", _uuid);} 


            return new StringContent(jsonConfigs.ToString(), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// The reply body is not read, so callers must judge success from StatusCode alone.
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
