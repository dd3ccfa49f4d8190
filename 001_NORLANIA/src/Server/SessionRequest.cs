/*
 * Builds the body for the session endpoint from a license file and turns the JSON reply into a
 * SessionResponse. RequiresSession is false because SessionManager sends this request to obtain a
 * session in the first place; method and timeout stay as the base defines them.
 */
using NORLANIA.Stores;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net.Http;
using System.Text;
using System;

namespace NORLANIA.Server
{
    public class SessionRequest : HttpRequestBase<SessionResponse>
    {
        //-------------------------------------------------------------------------
        protected override string Url => ApiEndpoints.Session;

        //-------------------------------------------------------------------------
        protected override HttpMethod Method => base.Method;

        //-------------------------------------------------------------------------
        protected override TimeSpan RequestTimeout => base.RequestTimeout;

        //-------------------------------------------------------------------------
        protected override bool RequiresSession => false;

        //-------------------------------------------------------------------------
        protected override HttpContent CreateContent()
        {
            var contextStore = App.ServiceManager.RequestServiceOfType<ContextStore>();
            var basePath = contextStore.user_base_path;

            // A missing or empty base path throws DirectoryNotFoundException instead of producing
            // a body.
            if (string.IsNullOrEmpty(basePath) || !Directory.Exists(basePath))
            {
                throw new DirectoryNotFoundException($"Base path '{basePath}' does not exist.");
            }

            // Only the top level of the base path is searched; zero or several .lic files both
            // fall through to the empty body below.
            var licFiles = Directory.GetFiles(basePath, "*.lic");
            if (licFiles.Length == 1)
            {
                try
                {
                    string licFileContent = File.ReadAllText(licFiles[0]);
                    JObject content = new JObject();
                    content.Add("license", licFileContent);

                    // The body is a JSON object whose single "license" field holds the whole file
                    // text.
                    return new StringContent(content.ToString(), Encoding.UTF8, "application/json");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error reading lic file: " + ex.ToString());
                }
            }
            else
            {
                Console.WriteLine("No valid license file .lic found.");
            }

            // Read errors and a missing license end here, sending an empty body with the default
            // text/plain media type.
            return new StringContent(string.Empty);
        }

        //-------------------------------------------------------------------------
        protected override SessionResponse? HandleResponse(HttpResponseMessage response, string responseBody)
        {
            var result = Newtonsoft.Json.JsonConvert.DeserializeObject<SessionResponse>(responseBody)!;
            // The HTTP status is copied onto the parsed object so callers can inspect it beside
            // SessionId and ValidUntilUnixMs.
            result.StatusCode = response.StatusCode;
            return result;
        }
    }
}
