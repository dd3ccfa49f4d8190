/*
 * HTTP status holder that every request here fills in HandleResponse; EmptyResponse adds nothing.
 */
using System.Net;

namespace NORLANIA.Server
{
    public class ResponseBase
    {
        public HttpStatusCode StatusCode { get; set; }
    }

    public class EmptyResponse : ResponseBase
    {
    }

}
