using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;

namespace NORLANIA.Server
{
}
