using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using updater;
using updater.Models;
using Xunit;

namespace Tests.Updater
{
    // Job U1: the updater reads the update list from the address in its settings (here the server
    // stand-in), reads the installed version from versioninfo.json beside NORLANIA.exe, and offers
    // the newest official version only when it is newer.
    public class UpdateCheckTests : IDisposable
    {
        private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly string _updateFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly MaintenanceServer.Server _server;

        public UpdateCheckTests()
        {
            // The stand-in listens where the setting (tests/App.config, as updater.exe.config) points.
            var url = new Uri(ConfigurationManager.AppSettings["update_list_url"]);
            Directory.CreateDirectory(_updateFolder);
            _server = new MaintenanceServer.Server(url.Port, _updateFolder);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_updateFolder, true);
        }

        private static object Call(FirmwareUpdater updater, string method, params object[] args) =>
            typeof(FirmwareUpdater).GetMethod(method, Hidden).Invoke(updater, args);

        [Fact]
        public void NewerOfficialVersionOnTheListIsOffered()
        {
            File.WriteAllText(Path.Combine(_updateFolder, "update_msw2.json"),
                "{ \"versions\": [ { \"version\": \"v9.1.0\", \"official\": false }, { \"version\": \"v9.0.0\", \"official\": true, \"zip_uri\": \"http://127.0.0.1/9.zip\" } ] }");
            var updater = new FirmwareUpdater();

            object list = Call(updater, "check_for_update_temporary");
            // NORLANIA.exe as the registry value names it; the build puts versioninfo.json beside it.
            object installation = Activator.CreateInstance(typeof(Update).Assembly.GetType("updater.Models.InstallationDetails"),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NORLANIA.exe"), false);
            object installed = Call(updater, "read_version_info_file", installation);
            Update offered = (Update)Call(updater, "compare_for_update", list, installed);

            Assert.Equal(typeof(NORLANIA.Util.TranslationSource).Assembly.GetName().Version.ToString(), ((Versioninfo)installed).version);
            Assert.Equal("v9.0.0", offered.version);
            Assert.Equal("http://127.0.0.1/9.zip", offered.zip_uri);
        }

        [Fact]
        public void InstalledVersionOrOlderIsNotOffered()
        {
            File.WriteAllText(Path.Combine(_updateFolder, "update_msw2.json"),
                "{ \"versions\": [ { \"version\": \"v1.0.0\", \"official\": true, \"zip_uri\": \"http://127.0.0.1/1.zip\" } ] }");
            var updater = new FirmwareUpdater();

            object list = Call(updater, "check_for_update_temporary");

            Assert.Null(Call(updater, "compare_for_update", list, new Versioninfo { version = "1.0.0.0" }));
        }
    }
}
