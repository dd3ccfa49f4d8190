/*
 * Checks a release server for a newer program version, then downloads and launches its setup.
 * CheckForUpdate reads the local install type, fetches the release list, picks a target version
 * and builds the changelog. DownloadUpdate and InstallUpdate rely on the static state it leaves
 * (UpdateInfo, ServerVersion, _versionInfo, the downloaded file path), so they must run after it,
 * in that order. Downloads go to a temp folder that is removed once it is more than a day old.
 */
using NORLANIA.FileHandling;
using ICSharpCode.SharpZipLib.GZip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;

namespace NORLANIA.Update
{
    public static class UpdateChecker
    {
        private static readonly string _tempDownloadFolderPath = Path.Combine(Path.GetTempPath(), $"MSW2_Update");
        public static Version ServerVersion { get; private set; }
        public static bool Mandatory { get; private set; }
        private static readonly UpdaterServices _service = new UpdaterServices();
        private static string _tempDownloadedFilePath;
        public static UpdateInfo UpdateInfo { get; private set; } = null;
        private static VersionInfo _versionInfo = null;
        private static Version _localVersion;
        /// <summary>
        /// True only for install type "normal", which is also the fallback when versioninfo.json
        /// can't be read; any other type gives false.
        /// </summary>
        public static bool RequiresAdminRights => _versionInfo?.InstallType == "normal";
        public static string ServerVersionString => ServerVersion?.ToString();
        public static void DeleteExistsTempDownloadFolderOlder24H()
        {
            if (!Directory.Exists(_tempDownloadFolderPath))
                return;

            try
            {
                var di = new DirectoryInfo(_tempDownloadFolderPath);
                // Age is taken from the folder's creation time, so a folder created 25 hours ago
                // is removed with all its files even if a download was written into it recently.
                if (di.CreationTime < DateTime.Now.AddHours(-24))
                    Directory.Delete(_tempDownloadFolderPath, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Failed to delete old temp directory '{_tempDownloadFolderPath}': {ex.Message}", ex);
            }
        }

        public static Task<bool> CheckForUpdate() => CheckForUpdate(App.ServiceManager.RequestServiceOfType<NORLANIA.Stores.ContextStore>().SwVersion);

        internal static async Task<bool> CheckForUpdate(string localVersion)
        {
            try
            {
                _versionInfo = ReadVersionInfoJson();

                // Fetch update info from server
                UpdateInfo = await _service.GetJsonAsync<UpdateInfo>(NORLANIA.Server.ApiEndpoints.ReleasesFilePath);

                // Determine versions
                _localVersion = new Version(localVersion);
                // Must follow the assignment of _localVersion, since choosing a breaking version
                // compares channel entries against it.
                ServerVersion = GetLatestOrNextHigherBreakingVersion();

                // Compare and check for mandatory updates
                if (ServerVersion > _localVersion && UpdateInfo.Releases.TryGetValue(ServerVersionString, out var serverRelease))
                {
                    // Mandatory is written only when an update is found, so after a check that
                    // returns false it keeps the value from any earlier check.
                    Mandatory = serverRelease.Mandatory;
                    CreateSummaryChangelog(); // Publically accessible var containing combined .json changelog content with version filter
                    return true;
                }

                // No update needed
                return false;
            }
            catch (Exception ex)
            {
                // Any failure reaches the caller as a new Exception with the same message and the
                // original as its inner exception, rather than as a false result.
                throw new Exception(ex.Message, ex);
            }
        }

        public static List<string> SummaryChangelog { get; private set; } = new List<string>();

        private static void CreateSummaryChangelog()
        {
            SummaryChangelog.Clear(); // Ensure list is empty before updating

            // Takes release keys strictly above the local version and up to the chosen server
            // version, newest first; keys that don't parse are skipped. For local 1.2.0 and server
            // 1.4.0 with releases 1.3.0, 1.4.0 and 1.5.0, the entries of 1.4.0 come first, then
            // 1.3.0, and 1.5.0 is left out.
            var newerReleases = UpdateInfo.Releases
                .Where(r => Version.TryParse(r.Key, out var releaseVersion) &&
                            releaseVersion > _localVersion &&
                            releaseVersion <= ServerVersion)
                .OrderByDescending(r => Version.Parse(r.Key))
                .ToList();

            foreach (var release in newerReleases)
                if (release.Value?.Changelog is IEnumerable<string> updateLogEntries)
                    SummaryChangelog.AddRange(updateLogEntries);
        }

        public static async Task<bool> DownloadUpdate(string downloadPath = null, IProgress<double> progress = null)
        {
            // Set download path to temp folder if null
            if (downloadPath == null)
            {
                downloadPath = _tempDownloadFolderPath;
                if (!Directory.Exists(_tempDownloadFolderPath))
                    Directory.CreateDirectory(_tempDownloadFolderPath);
            }

            // A target version missing from Releases means there is nothing to download, so false
            // is returned.
            if (UpdateInfo.Releases.TryGetValue(ServerVersionString, out var serverRelease))
            {
                // Determine type of update file to download (e.g. user or admin setup)
                string fileName = _versionInfo.InstallType == "user"
                    ? serverRelease.FileUser
                    : serverRelease.FileNormal;

                // Compose url and local download path
                string fileUrl = Path.Combine(NORLANIA.Server.ApiEndpoints.ServerFilePath, fileName);
                // The file name comes from the server's release list; IsInsideFolder rejects a
                // name such as "..\x.exe" that would resolve outside downloadPath.
                string localFilePath = Path.Combine(downloadPath, fileName);
                if (!IsInsideFolder(downloadPath, localFilePath))
                    return false;
                _tempDownloadedFilePath = localFilePath;

                // Download file
                return await _service.DownloadFileAsync(fileUrl, _tempDownloadedFilePath, progress);
            }
            else
            {
                return false;
            }
        }

        private static bool IsInsideFolder(string folderPath, string filePath)
        {
            // Both paths are made absolute and the folder gets a trailing separator before the
            // prefix test, so a sibling like "MSW2_Update2" does not count as inside
            // "MSW2_Update"; case is ignored.
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFull += Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        // Load local version info from the program dir
        private static VersionInfo ReadVersionInfoJson()
        {
            try
            {
                // Get the directory of the current .exe
                string exeDirectory = AppDomain.CurrentDomain.BaseDirectory;

                // Build the path to the JSON file in the same directory as the .exe
                string jsonPath = Path.Combine(exeDirectory, "versioninfo.json");

                if (!File.Exists(jsonPath))
                    throw new FileNotFoundException("File versioninfo.json does not exist.");

                // Read JSON
                string jsonContent = File.ReadAllText(jsonPath);
                var jsonObject = JObject.Parse(jsonContent);

                // Deserialize to version info object
                var serializer = new JsonSerializer();
                return serializer.Deserialize<VersionInfo>(jsonObject.CreateReader());
            }
            catch (Exception ex)
            {
                // Gracefully fallback to legacy version if file not found or format issue
                Console.WriteLine(ex.ToString());
                // This fallback makes RequiresAdminRights true and makes DownloadUpdate pick
                // FileNormal.
                return new VersionInfo() { InstallType = "normal" };
            }
        }

        public static void InstallUpdate()
        {
            string setupFilePath = _tempDownloadedFilePath;

            // Only the temp folder's existence is checked; when it is missing, the method returns
            // without starting setup or shutting down.
            if (!Directory.Exists(_tempDownloadFolderPath))
                return;

            try
            {
                System.Diagnostics.Process.Start(setupFilePath);
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }

            // Reached even if starting the setup threw, so the application closes whenever the
            // temp folder exists.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Prefers the lowest breaking version above the local one, otherwise the highest parseable
        /// channel entry, so a later breaking release is reached only after updating past an
        /// earlier one. For local 1.2.0 and channel 1.3.0 (breaking), 1.4.0, 2.0.0 (breaking) it
        /// returns 1.3.0; with no breaking entries it returns 2.0.0, and an empty channel gives
        /// null.
        /// </summary>
        private static Version GetLatestOrNextHigherBreakingVersion()
        {
            // Get global IP properties
            var ipProperties = IPGlobalProperties.GetIPGlobalProperties();

            // Check if the local network is part of the domain
            var useInternalChannel = ipProperties.DomainName == "mimetec.com";

            // Pick correct channel list
            var channel = useInternalChannel ? UpdateInfo.Channels.Internal : UpdateInfo.Channels.Stable;

            // Filter out invalid version entries in one pass
            var validVersions = channel
                .Where(versionStr => Version.TryParse(versionStr, out _))
                .Select(Version.Parse);

            // Find the smallest version that's higher than local and has Breaking: true
            var lowestBreakingVersion = channel
                .Where(versionStr => Version.TryParse(versionStr, out var v) && v > _localVersion && UpdateInfo.Releases.TryGetValue(versionStr, out var r) && r.Breaking)
                .Select(Version.Parse)
                .OrderBy(v => v)
                .FirstOrDefault();

            if (lowestBreakingVersion != null)
                return lowestBreakingVersion;
            else
                return validVersions.DefaultIfEmpty().Max();
        }

        public static async Task<bool> CheckForUpdateDelayed(Settings settings)
        {
            // Fixed three-second wait first; when automatic checks are off, the && short-circuits
            // and the server is never contacted.
            await Task.Delay(3000);

            return settings.automatic_update_check_active && await CheckForUpdate();
        }
    }
}
