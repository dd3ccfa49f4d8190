using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using NORLANIA.Server;
using NORLANIA.Update;
using Xunit;

namespace Tests.Norlania
{
    // 001's server and software-update jobs against the stand-in started here, BaseUrl set as the
    // settings set it. SendAsync and SessionRequest's body need App, so each request is sent with its
    // own Url, Method, CreateContent and HandleResponse, and the session is stored as RefreshSessionAsync does.
    public class ServerTests : IDisposable
    {
        private const string Serial = "1234567890";
        /// <summary>
        /// These flags reach the request's non-public Method, Url, CreateContent and
        /// HandleResponse, and SessionManager's static token field.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;
        /// <summary>
        /// One client serves every test, because each request carries its full Url.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        private readonly string _updateFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly MaintenanceServer.Server _server;

        public ServerTests()
        {
            // Port 0 lets the system choose a free port, and the probe is stopped so the server
            // can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Directory.CreateDirectory(_updateFolder);
            _server = new MaintenanceServer.Server(port, _updateFolder);
            _server.Start();
            // Set in each test, because each test starts its own server on its own port.
            ApiEndpoints.BaseUrl = _server.BaseUrl;
        }

        public void Dispose()
        {
            _server.Dispose();
            // The recursive delete also removes releases.json, the setups and the download folder
            // that the update test writes.
            Directory.Delete(_updateFolder, true);
        }

        private static async Task<T> Send<T>(HttpRequestBase<T> request, HttpContent content = null)
        {
            Type type = typeof(HttpRequestBase<T>);
            var message = new HttpRequestMessage((HttpMethod)type.GetProperty("Method", Hidden).GetValue(request), (string)type.GetProperty("Url", Hidden).GetValue(request))
            {
                Content = content ?? (HttpContent)type.GetMethod("CreateContent", Hidden).Invoke(request, null)
            };
            HttpResponseMessage response = await Client.SendAsync(message);
            // HandleResponse is given both the response and its body read as a string.
            return (T)type.GetMethod("HandleResponse", Hidden).Invoke(request, new object[] { response, await response.Content.ReadAsStringAsync() });
        }

        private static async Task OpenSession(string token = null)
        {
            // The body SessionRequest builds from the user's single .lic file: base64 of the licence XML.
            var licence = new JObject { { "license", Convert.ToBase64String(Encoding.UTF8.GetBytes("<License><Level>Service</Level></License>")) } };
            SessionResponse session = await Send(new SessionRequest(), new StringContent(licence.ToString(), Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.OK, session.StatusCode);
            Assert.True(session.ValidUntilUnixMs > DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            // A token passed in replaces the real session ID, so a refused session can be tested.
            typeof(SessionManager).GetField("_sessionToken", Hidden).SetValue(null, token ?? session.SessionId);
        }

        [Fact]
        public async Task SessionThenTwoRecordsGiveADeviceHistoryWithTwoEntries()
        {
            await OpenSession();
            // Dates are sent as Unix milliseconds.
            Assert.Equal(HttpStatusCode.OK, (await Send(new AlterRecordRequest(Serial, warranty_date: 1704067200000, comment: "first"))).StatusCode);
            await Send(new AlterRecordRequest(Serial, next_service_date: 1800000000000));

            DeviceHistoryResponse history = await Send(new DeviceHistoryRequest(Serial));
            Assert.Equal(HttpStatusCode.OK, history.StatusCode);
            Assert.Equal(Serial, history.Serialnumber);
            Assert.Equal(2, history.History.Count);
            Assert.Equal("first", history.History[0].Comment);
            // The second record sets only the next service date, while the metadata keeps the
            // latest value of each field from both records.
            Assert.Null(history.History[1].WarrantyDate);
            Assert.Equal(200u, history.History[1].License);
            Assert.Equal(1704067200000, history.Metadata.WarrantyDate);
            Assert.Equal(1800000000000, history.Metadata.NextServiceDate);
            Assert.Null(history.Metadata.LastServiceDate);
            Assert.Empty(history.Test);

            // At licence level None the device information goes without a session.
            DeviceInformationResponse info = await Send(new DeviceInformationRequest(Serial));
            Assert.Equal(1704067200000, info.WarrantyDate);
        }

        [Fact]
        public async Task UploadedTestReportIsListedAndFetchedWhole()
        {
            // OverallState 20 comes back as Result 20 in the history and as the string "20" when
            // fetched. The version is built from Major and Minor only, so 4 and 20 give "v4.20".
            var report = JObject.Parse("{'Serial':'" + Serial + "','Prilano':{'FirmwareVersionWithSVN':{'Major':4,'Minor':20,'Svnref':0}},'TestSteps':{'OverallState':20}}");
            // The upload is sent before this test opens a session.
            Assert.Equal(HttpStatusCode.OK, (await Send(new PutTestReportRequest(report, 1700000000000))).StatusCode);

            await OpenSession();
            HistoryTestListItem item = Assert.Single((await Send(new DeviceHistoryRequest(Serial))).Test);
            Assert.Equal(20u, item.Result);
            Assert.Equal("v4.20", item.Version);
            Assert.Equal(1700000000000, item.Date);

            FetchTestReportResponse fetched = await Send(new FetchTestReportRequest(item.UUID));
            Assert.Equal("20", fetched.Result);
            Assert.Equal(Serial, (string)fetched.Report["Serial"]);
            // The UUID of a test report names no update report.
            Assert.Equal(HttpStatusCode.NotFound, (await Send(new FetchUpdateReportRequest(item.UUID))).StatusCode);
        }

        [Fact]
        public async Task DeletedRecordIsGoneAndUnknownDeviceOrBadSessionAreRefused()
        {
            await OpenSession();
            // MaintenanceHistoryStore takes a reply without serial number for an unknown device.
            Assert.Null((await Send(new DeviceHistoryRequest(Serial))).Serialnumber);
            await Send(new AlterRecordRequest(Serial, comment: "to go"));
            string uuid = (await Send(new DeviceHistoryRequest(Serial))).History[0].UUID;

            var delete = new DeleteRecordRequest(RecordType.history.ToString(), Serial, uuid);
            Assert.Equal(HttpStatusCode.OK, (await Send(delete)).StatusCode);
            // Deleting the same record a second time gives NotFound.
            Assert.Equal(HttpStatusCode.NotFound, (await Send(delete)).StatusCode);
            Assert.Empty((await Send(new DeviceHistoryRequest(Serial))).History);

            // A token the server never issued is refused.
            await OpenSession("not-a-session");
            Assert.Equal(HttpStatusCode.Unauthorized, (await Send(new DeviceHistoryRequest(Serial))).StatusCode);
        }

        [Fact]
        public async Task UpdateIsOfferedOnlyForANewerReleaseAndItsSetupDownloads()
        {
            // Three versions are on the stable channel. 1.1.0 is breaking, and 2.0.0 is mandatory
            // and names both setups.
            File.WriteAllText(Path.Combine(_updateFolder, "releases.json"), "{'channels':{'stable':['1.0.0','1.1.0','2.0.0'],'internal':['2.0.0']},"
                + "'releases':{'1.1.0':{'breaking':true,'changelog':['b']},'2.0.0':{'file_normal':'setup.exe','file_user':'setup_user.exe','mandatory':true,'changelog':['c']}}}");
            // Only the user setup is on the server; its three bytes are compared after the
            // download.
            File.WriteAllBytes(Path.Combine(_updateFolder, "setup_user.exe"), new byte[] { 1, 2, 3 });

            Assert.True(await UpdateChecker.CheckForUpdate("1.5.0"));
            Assert.Equal(new Version(2, 0, 0), UpdateChecker.ServerVersion);
            Assert.True(UpdateChecker.Mandatory);
            // An installed 2.0.0, or anything newer, is offered nothing.
            Assert.False(await UpdateChecker.CheckForUpdate("2.0.0"));
            Assert.False(await UpdateChecker.CheckForUpdate("2.1.0"));
            // A breaking release above the installed one comes first.
            Assert.True(await UpdateChecker.CheckForUpdate("1.0.0"));
            Assert.Equal(new Version(1, 1, 0), UpdateChecker.ServerVersion);
            Assert.Equal(new[] { "b" }, UpdateChecker.SummaryChangelog);

            // Checked again so that ServerVersion is back to 2.0.0, whose setup exists, before the
            // download.
            Assert.True(await UpdateChecker.CheckForUpdate("1.5.0"));
            string target = Path.Combine(_updateFolder, "download");
            Directory.CreateDirectory(target);
            // A setup left by an earlier, broken download is replaced, not reported as downloaded.
            File.WriteAllBytes(Path.Combine(target, "setup_user.exe"), new byte[] { 9 });
            // versioninfo.json beside the program names a user installation, so the user setup downloads.
            Assert.True(await UpdateChecker.DownloadUpdate(target));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(target, "setup_user.exe")));
        }
    }
}
