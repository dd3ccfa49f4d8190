/*
 * Data shapes deserialized by Newtonsoft.Json: the server's release document, with version strings
 * per channel and release details keyed by version string, and the local versioninfo.json.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;

namespace NORLANIA.Update
{
    public class Channels
    {
        [JsonProperty("stable")]
        public List<string> Stable { get; set; }

        [JsonProperty("internal")]
        public List<string> Internal { get; set; }
    }

    public class ReleaseItem
    {
        [JsonProperty("date")]
        public string Date { get; set; }

        [JsonProperty("file_user")]
        public string FileUser { get; set; }

        [JsonProperty("file_normal")]
        public string FileNormal { get; set; }

        [JsonProperty("mandatory")]
        public bool Mandatory { get; set; }

        [JsonProperty("breaking")]
        public bool Breaking { get; set; }

        [JsonProperty("changelog")]
        public List<string> Changelog { get; set; }
    }

    public class UpdateInfo
    {
        [JsonProperty("channels")]
        public Channels Channels { get; set; }

        [JsonProperty("releases")]
        public Dictionary<string, ReleaseItem> Releases { get; set; }
    }

    public class VersionInfo
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("installtype")]
        public string InstallType { get; set; }
    }
}
