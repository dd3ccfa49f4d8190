/*
 * Sends changes to a device's maintenance record to the alter-record endpoint as a JSON POST
 * through HttpRequestBase.SendAsync and returns only the HTTP status. The constructor only stores
 * the values. CreateContent builds the body when SendAsync runs, which is after any session
 * refresh.
 */
using NORLANIA.Server;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Text;

namespace NORLANIA.Server
{
    public class AlterRecordRequest : HttpRequestBase<EmptyResponse>
    {
        /// <summary>
        /// Read on every access, so the body carries the token that is current when CreateContent
        /// runs, not the one from construction time.
        /// </summary>
        string _session => SessionManager.SessionToken;
        string _serialnumber;
        long _warranty_date;
        long _last_service_date;
        long _next_service_date;
        long _manufacturing_date;
        string _comment;

        public AlterRecordRequest(
            string serialnumber, 
            long warranty_date = 0,
            long last_service_date = 0,
            long next_service_date = 0,
            long manufacturing_date = 0,
            string comment = null)
        {
            _serialnumber = serialnumber;
            _warranty_date = warranty_date;
            _last_service_date = last_service_date;
            _next_service_date = next_service_date;
            _manufacturing_date = manufacturing_date;
            _comment = comment;
        }

        protected override string Url => ApiEndpoints.AlterDeviceMaintenanceRecord;
        protected override System.TimeSpan RequestTimeout => base.RequestTimeout;

        protected override HttpMethod Method => base.Method;

        protected override HttpContent CreateContent()
        {
            var jsonConfigs = new JObject
            {
                { "session", _session},
                { "serialnumber", _serialnumber},
            };
            // A date of 0, which is the default for every date parameter, leaves its key out of
            // the body. Only non-zero dates are sent, and 0 itself can never be sent.
            if (_warranty_date != 0) { jsonConfigs.Add("warranty_date", _warranty_date);}
            if (_last_service_date != 0) { jsonConfigs.Add("last_service_date", _last_service_date);}
            if (_next_service_date != 0) { jsonConfigs.Add("next_service_date", _next_service_date);}
            if (_manufacturing_date != 0) { jsonConfigs.Add("manufacturing_date", _manufacturing_date);}
            // Unlike the dates, the comment key is always present. When no comment is given it is
            // sent as JSON null.
            jsonConfigs.Add("comment", _comment);


            return new StringContent(jsonConfigs.ToString(), Encoding.UTF8, "application/json");
        }

        protected override EmptyResponse HandleResponse(HttpResponseMessage response, string responseBody)
        {
            return new EmptyResponse
            {
                StatusCode = response.StatusCode
            };
        }
    }
}
