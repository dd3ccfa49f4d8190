/*
 * Builds JSON requests for a remote HTTP API, posts them synchronously and turns the replies into
 * model objects. Most public methods start from get_raw_command, which stamps the client uuid and
 * secret from the shared Settings onto a JObject. They then add their own fields and hand the
 * object to request_execute with a scope name that becomes the last URL segment. request_execute
 * logs redacted copies of both request and reply, and assert_success throws unless the reply's
 * status is the integer 0, so callers only receive replies that report success. register_client
 * sends a global secret instead of client credentials, so it can run before a client uuid is
 * known.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using NORLANIA.FileHandling;
using NORLANIA.Server.Models;

namespace NORLANIA.Server
{
    // IServer interface
    internal class ServerImplementation : IServer
    {
        /// <summary>
        /// Read on every authenticated request, so uuid or secret changes made through this
        /// Settings object apply from the next call on.
        /// </summary>
        private Settings _settings;
        private ServerImplementation( Settings settings )
        {
            _settings = settings;
        }

        private static readonly String GLOBAL_SECRET = "<GLOBAL_SECRET>";
        private static String host_url = "http://localhost:8080/"; 
        private static String api_url = "api/v0/";

        /// <summary>
        /// Adds credentials to json_base when one is given, mutating and returning that same
        /// object, or else to a new one; it throws before any network work if no uuid is set, while
        /// client_secret is not checked.
        /// </summary>
        private JObject get_raw_command(JObject json_base = null)
        {
            if (_settings.client_uuid == null)
                throw new Exception("Cannot execute a command when no client uuid is known.");

            JObject j;
            if(json_base == null) { j = new JObject(); }
            else { j = json_base; }
            

            // all requests have a client uuid and secret
            j["uuid"] = _settings.client_uuid;
            // Indexer assignment overwrites any "uuid" or "secret" keys already present in
            // json_base, such as ones produced by serializing a model.
            j["secret"] = _settings.client_secret;

            return j;
        }

        /// <summary>
        /// Masks a deep clone, so the object that is sent or returned is never changed; only the
        /// three listed top-level keys become "***", and values under any other key are logged
        /// unchanged.
        /// </summary>
        private static string redact_secrets(JObject json)
        {
            var copy = (JObject)json.DeepClone();
            foreach (var key in new[] { "secret", "global_secret", "credentials" })
            {
                if (copy[key] != null) { copy[key] = "***"; }
            }
            return copy.ToString(Formatting.None);
        }

        private JObject request_execute(JObject request, String scope)
        {
            using (HttpClient client = new HttpClient())
            {
                var url = host_url + api_url + scope;

                var request_body = request.ToString(Formatting.None);
                Console.WriteLine("server req: " + redact_secrets(request) );
                var content = new StringContent(request_body, Encoding.UTF8, "application/json");
                // Blocks the calling thread until the reply arrives; the HTTP status code is not
                // checked, so failure is detected only through the JSON "status" field or a parse
                // exception if the body is not JSON.
                var result = client.PostAsync(url, content).GetAwaiter().GetResult();

                string response_body = result.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                JObject response = JObject.Parse( response_body );
                Console.WriteLine("server res: " + redact_secrets(response));

                // Runs after logging, so failed replies still show up in the console output.
                assert_success(response);

                return response;
            }
        }

        /// <summary>
        /// Only an integer 0 passes: status 3 throws the generic message, status "bad uuid" throws
        /// "Error: 'bad uuid'", and any other token type throws as well.
        /// </summary>
        private void assert_success(JObject response)
        {
            var status_json_token = response["status"];

            if(status_json_token.Type == JTokenType.Integer)
            {
                int status_code = status_json_token.ToObject<int>();
                if(status_code != 0) { throw new Exception("Expected status as a int with value 0."); }
            }
            else if(status_json_token.Type == JTokenType.String)
            {
                string status_string = ((JValue)status_json_token).ToString();
                throw new Exception("Error: '" + status_string + "'");
            }
            else { throw new Exception("Status must be int=0 or and error string, anything else cant be deciphered."); }
        }

        /// <summary>
        /// Both overloads read the token through its reader with a default serializer, so property
        /// mapping follows Newtonsoft's default rules.
        /// </summary>
        private T deserialize_json< T >( JObject jobject )
        {
            var json_serializer = new Newtonsoft.Json.JsonSerializer();
            
            return json_serializer.Deserialize<T>(jobject.CreateReader());
        }

        private T deserialize_json< T >( JArray jarray )
        {
            var json_serializer = new Newtonsoft.Json.JsonSerializer();
            
            return json_serializer.Deserialize<T>(jarray.CreateReader());
        }

        public void client_access(string client_uuid, int access_level)
        {
            JObject j = get_raw_command();
            j.Add("client", client_uuid );
            j.Add("access_level", access_level );

            request_execute(j, "client_access" );
        }

        // push client information
        public void client_append(Client client)
        {
            // Runs before the fields are read, so the request carries whatever values sanitize
            // leaves on the client.
            client.sanitize();

            JObject j = get_raw_command();
            j.Add("name", client.name );
            j.Add("address", client.address );
            j.Add("phone", client.phone );
            j.Add("email", client.email );

            request_execute( j, "client_append" );
        }

        // Get records for a device by the serial number
        public DeviceRecord device_get(string serial)
        {
            JObject j = get_raw_command();
            j.Add("serial", serial );
            var response = request_execute(j, "device_get");
            var device_json = (JObject)response["device"];

            return deserialize_json< DeviceRecord >( device_json );
        }

        // delete the maintenance with the given id
        public Boolean maintenance_delete_entry( int maintenance_id )
        {
            JObject j = get_raw_command();
            j.Add("id", maintenance_id );
            // The server's "success" flag is returned, so a false result comes back as a value
            // rather than an exception, unlike a non-zero status.
            return request_execute( j, "maintenance_delete_entry" )["success"].ToObject< Boolean >();
        }

        public Boolean report_delete_entry( String report_id )
        {
            JObject j = get_raw_command();
            j.Add("id", report_id );
            return request_execute( j, "report_delete_entry" )["success"].ToObject< Boolean >();
        }

        // Push device maintenance up to the server
        public void device_maintenance_push( MaintenancePush maintenance )
        {
            // The model is serialized first and the credentials added afterwards, so the settings'
            // uuid and secret win over any same-named model properties.
            JObject j = JObject.FromObject( maintenance );
            j = get_raw_command( j );
            
            request_execute(j, "device_maintenance_push");
        }

        public void device_push_client(DevicePush device)
        {
            JObject j = JObject.FromObject( device );
            j = get_raw_command( j );

            request_execute(j, "device_push_client");
        }

        // Get the client info by uuid
        public ClientInfo get_client_info(string client_uuid)
        {
            JObject j = get_raw_command();
            j.Add("client", client_uuid );

            var response = request_execute(j, "client_get");
            var client_info_json = (JObject)response["client"];

            return deserialize_json< ClientInfo >(client_info_json);
        }

        // Get the client info list for an access level
        public List< ClientInfo > get_client_info_list(int access_level, int max_results = 0)
        {
            JObject j = get_raw_command();
            j.Add("access_level", access_level );
            // A max_results of 0 is sent as is; its meaning is left to the server.
            j.Add("max_results", max_results );

            var response = request_execute(j, "client_get_list");
            var client_array = (JArray)response["clients"];

            return deserialize_json< List< ClientInfo > >(client_array);
        }

        // Register a new client
        public Credentials register_client(  )
        {
            // Built without get_raw_command, so this works with no client uuid set; the
            // credentials in the reply are read field by field.
            JObject j = new JObject();
            j.Add("global_secret", GLOBAL_SECRET);

            var result = request_execute(j, "register_client");

            Credentials c = new Credentials();
            var credential_object = (JObject)result["credentials"];

            c.uuid = (string)credential_object["uuid"];
            c.secret = (string)credential_object["secret"];

            return c;
        }

        public string report_get(string identifier)
        {
            JObject j = get_raw_command();
            j.Add("identifier", identifier );

            var response = request_execute(j, "report_get");
            return (string)response["report"];
        }

        public List< ReportInfo > report_list_get(string serial)
        {
            JObject j = get_raw_command();
            j.Add("device_serial", serial );

            var response = request_execute(j, "report_list_get");

            var infos = (JArray)response["reports"];

            var list = new List<ReportInfo>();
            // Each element is cast to JObject and deserialized on its own, unlike
            // get_client_info_list, which deserializes the whole array in one call.
            foreach(var info in infos)
            {
                var r = deserialize_json< ReportInfo >( (JObject)info );
                list.Add(r);
            }   

            return list;
        }

        // client_uploads new test report for the device
        public void upload_test_report(ReportUpload upload)
        {
            JObject j = JObject.FromObject( upload );
            j = get_raw_command( j );
            
            request_execute(j, "upload_test_report");
        }

        // client_uploads new update report for the device
        public void upload_update_report(ReportUpload upload)
        {
            JObject j = JObject.FromObject( upload );
            j = get_raw_command( j );
            
            request_execute(j, "upload_update_report");
        }

        /// <summary>
        /// Expose the fixed URL parts that request_execute joins with a scope.
        /// </summary>
        public string GetHostUrl() { return host_url; }

        public string GetApiUrl() { return api_url; }
    }
}
