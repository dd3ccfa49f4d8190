/*
 * Data types that Newtonsoft.Json fills from the device-history reply, each member mapped by its
 * JsonProperty name. DeviceHistoryResponse holds lists of service entries, test runs and updates,
 * plus a metadata block. Dates and license levels are nullable, so missing or null values come
 * back as null. Non-nullable fields such as Created take 0 when their key is absent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NORLANIA.Server
{
    /// <summary>
    /// The metadata block mirrors the service-entry fields but has no uuid. Its manufacturing date
    /// property is named ManufacturingDateDate, so code reading it must use that name.
    /// </summary>
    public class HistoryMetadata
    {
        [JsonProperty(PropertyName = "created")]
        public long Created { get; set; }

        [JsonProperty(PropertyName = "license_level")]
        public uint? License { get; set; }

        [JsonProperty(PropertyName = "warranty_date")]
        public long? WarrantyDate { get; set; }

        [JsonProperty(PropertyName = "last_service_date")]
        public long? LastServiceDate { get; set; }

        [JsonProperty(PropertyName = "next_service_date")]
        public long? NextServiceDate { get; set; }

        [JsonProperty(PropertyName = "manufacturing_date")]
        public long? ManufacturingDateDate { get; set; }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }
    }

    /// <summary>
    /// One service entry in the history list. Unlike the metadata block, it carries a uuid.
    /// </summary>
    public class HistoryListItem
    {
        [JsonProperty(PropertyName = "uuid")]
        public string UUID { get; set; }

        [JsonProperty(PropertyName = "created")]
        public long Created { get; set; }

        [JsonProperty(PropertyName = "license_level")]
        public uint? License { get; set; }

        [JsonProperty(PropertyName = "warranty_date")]
        public long? WarrantyDate { get; set; }

        [JsonProperty(PropertyName = "last_service_date")]
        public long? LastServiceDate { get; set; }

        [JsonProperty(PropertyName = "next_service_date")]
        public long? NextServiceDate { get; set; }

        [JsonProperty(PropertyName = "manufacturing_date")]
        public long? ManufacturingDate { get; set; }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }
    }

    /// <summary>
    /// One test run. Result is a uint here, while FetchTestReportResponse reads result as a string.
    /// A JSON null in result or date makes deserialization fail, because both are non-nullable.
    /// </summary>
    public class HistoryTestListItem
    {
        [JsonProperty(PropertyName = "created")]
        public long Created { get; set; }

        [JsonProperty(PropertyName = "uuid")]
        public string UUID { get; set; }

        [JsonProperty(PropertyName = "date")]
        public long Date { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "result")]
        public uint Result { get; set; }

        [JsonProperty(PropertyName = "license_level")]
        public uint? License { get; set; }
    }

    /// <summary>
    /// One update run, with the same shape as a test item minus the result.
    /// </summary>
    public class HistoryUpdateListItem
    {
        [JsonProperty(PropertyName = "created")]
        public long Created { get; set; }

        [JsonProperty(PropertyName = "uuid")]
        public string UUID { get; set; }

        [JsonProperty(PropertyName = "date")]
        public long Date { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "license_level")]
        public uint? License { get; set; }
    }


    /// <summary>
    /// Each list stays null if its key is missing from the body, so check for null before
    /// iterating.
    /// </summary>
    public class DeviceHistoryResponse : ResponseBase
    {

        [JsonProperty(PropertyName = "history")]
        public List<HistoryListItem> History { get; set; }

        [JsonProperty(PropertyName = "metadata")]
        public HistoryMetadata Metadata { get; set; }

        [JsonProperty(PropertyName = "serialnumber")]
        public string Serialnumber { get; set; }

        [JsonProperty(PropertyName = "tests")]
        public List<HistoryTestListItem> Test { get; set; }

        [JsonProperty(PropertyName = "updates")]
        public List<HistoryUpdateListItem> Update { get; set; }
    }
}
