using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NORLANIA.Server;
using NORLANIA.Update;
using Xunit;

namespace Tests.Norlania
{
    // 001's server job against the stand-in started here: addresses from ApiEndpoints with BaseUrl as
    // the settings set it, the bodies that the request classes build, and the replies parsed into the
    // response classes as their HandleResponse does (the request classes wait for App to compile).
    public class ServerTests : IDisposable
    {
        private const string Serial = "1234567890";
        private static readonly HttpClient Client = new HttpClient();
        private readonly string _updateFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly MaintenanceServer.Server _server;

        public ServerTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Directory.CreateDirectory(_updateFolder);
            _server = new MaintenanceServer.Server(port, _updateFolder);
            _server.Start();
            ApiEndpoints.BaseUrl = _server.BaseUrl;
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_updateFolder, true);
        }

        private static async Task<T> Post<T>(string url, JObject body) where T : ResponseBase, new()
        {
            var response = await Client.PostAsync(url, new StringContent(body.ToString(), Encoding.UTF8, "application/json"));
            T result = typeof(T) == typeof(EmptyResponse) ? new T() : JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            result.StatusCode = response.StatusCode;
            return result;
        }

        private static async Task<string> OpenSession()
        {
            var response = await Post<SessionResponse>(ApiEndpoints.Session, new JObject { { "license", "<License><Level>Service</Level></License>" } });
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.True(response.ValidUntilUnixMs > DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            return response.SessionId;
        }

        private static Task<DeviceHistoryResponse> History(string session) =>
            Post<DeviceHistoryResponse>(ApiEndpoints.DeviceHistory, new JObject { { "session", session }, { "serialnumber", Serial } });

        [Fact]
        public async Task SessionThenTwoRecordsGiveADeviceHistoryWithTwoEntries()
        {
            string session = await OpenSession();
            await Post<EmptyResponse>(ApiEndpoints.AlterDeviceMaintenanceRecord, new JObject { { "session", session }, { "serialnumber", Serial }, { "warranty_date", 1704067200000 }, { "comment", "first" } });
            await Post<EmptyResponse>(ApiEndpoints.AlterDeviceMaintenanceRecord, new JObject { { "session", session }, { "serialnumber", Serial }, { "next_service_date", 1800000000000 }, { "comment", null } });

            DeviceHistoryResponse history = await History(session);
            Assert.Equal(HttpStatusCode.OK, history.StatusCode);
            Assert.Equal(Serial, history.Serialnumber);
            Assert.Equal(2, history.History.Count);
            Assert.Equal("first", history.History[0].Comment);
            Assert.Equal(200u, history.History[1].License);
            Assert.Equal(1704067200000, history.Metadata.WarrantyDate);
            Assert.Equal(1800000000000, history.Metadata.NextServiceDate);
            Assert.Null(history.Metadata.LastServiceDate);
            Assert.Empty(history.Test);

            var info = await Post<DeviceInformationResponse>(ApiEndpoints.DeviceInformation, new JObject { { "serialnumber", Serial } });
            Assert.Equal(1704067200000, info.WarrantyDate);
        }

        [Fact]
        public async Task UploadedTestReportIsListedAndFetchedWhole()
        {
            var report = JObject.Parse("{'Serial':'" + Serial + "','Prilano':{'FirmwareVersionWithSVN':{'Major':4,'Minor':20,'Svnref':0}},'TestSteps':{'OverallState':20}}");
            var put = await Post<EmptyResponse>(ApiEndpoints.PutTestReport, new JObject { { "report", report }, { "date", 1700000000000 } });
            Assert.Equal(HttpStatusCode.OK, put.StatusCode);

            string session = await OpenSession();
            HistoryTestListItem item = Assert.Single((await History(session)).Test);
            Assert.Equal(20u, item.Result);
            Assert.Equal("v4.20", item.Version);
            Assert.Equal(1700000000000, item.Date);

            var fetched = await Post<FetchTestReportResponse>(ApiEndpoints.FetchTestReport, new JObject { { "session", session }, { "uuid", item.UUID } });
            Assert.Equal("20", fetched.Result);
            Assert.Equal(Serial, (string)fetched.Report["Serial"]);
            var wrongKind = await Post<FetchUpdateReportResponse>(ApiEndpoints.FetchUpdateReport, new JObject { { "session", session }, { "uuid", item.UUID } });
            Assert.Equal(HttpStatusCode.NotFound, wrongKind.StatusCode);
        }

        [Fact]
        public async Task DeletedRecordIsGoneAndUnknownDeviceOrBadSessionAreRefused()
        {
            string session = await OpenSession();
            Assert.Null((await History(session)).Serialnumber);
            await Post<EmptyResponse>(ApiEndpoints.AlterDeviceMaintenanceRecord, new JObject { { "session", session }, { "serialnumber", Serial }, { "comment", "to go" } });
            Assert.Equal(HttpStatusCode.Unauthorized, (await History("not-a-session")).StatusCode);

            var delete = new JObject { { "session", session }, { "type", RecordType.history.ToString() }, { "serialnumber", Serial }, { "uuid", (await History(session)).History[0].UUID } };
            Assert.Equal(HttpStatusCode.OK, (await Post<EmptyResponse>(ApiEndpoints.DeleteDeviceMaintenanceRecord, delete)).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await Post<EmptyResponse>(ApiEndpoints.DeleteDeviceMaintenanceRecord, delete)).StatusCode);
            Assert.Empty((await History(session)).History);
        }

        [Fact]
        public async Task ReleasesFileAndSetupAreFetchedFromTheUpdateFolder()
        {
            File.WriteAllText(Path.Combine(_updateFolder, "releases.json"),
                "{'channels':{'stable':['1.0.0','1.1.0']},'releases':{'1.1.0':{'file_normal':'setup.exe','mandatory':true,'changelog':['a']}}}");
            File.WriteAllBytes(Path.Combine(_updateFolder, "setup.exe"), new byte[] { 1, 2, 3 });
            var service = new UpdaterServices();

            UpdateInfo info = await service.GetJsonAsync<UpdateInfo>(ApiEndpoints.ReleasesFilePath);
            Assert.Equal(new[] { "1.0.0", "1.1.0" }, info.Channels.Stable);
            Assert.True(info.Releases["1.1.0"].Mandatory);

            string target = Path.Combine(_updateFolder, "downloaded.exe");
            Assert.True(await service.DownloadFileAsync(ApiEndpoints.ServerFilePath + info.Releases["1.1.0"].FileNormal, target));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(target));
            Assert.False(await service.DownloadFileAsync(ApiEndpoints.ServerFilePath + "missing.exe", Path.Combine(_updateFolder, "missing.exe")));
        }
    }
}
