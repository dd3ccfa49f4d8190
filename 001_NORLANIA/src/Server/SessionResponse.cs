/*
 * Maps the JSON fields "session" and "expiration"; SessionManager treats expiration as a Unix time
 * in milliseconds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NORLANIA.Server
{
    public class SessionResponse : ResponseBase
    {
        [JsonProperty(PropertyName = "session")]
        public string? SessionId { get; set; }

        [JsonProperty(PropertyName = "expiration")]
        public long ValidUntilUnixMs { get; set; }
    }
}
