/*
 * A flattened history row shared by service entries, tests and updates. Its read-only string
 * properties format the raw values for display and recompute the text on every read.
 */
using System;

namespace NORLANIA.Server
{
    public class HistoryRecordEntry
    {
        public string UUID { get; set; }
        public long Created { get; set; }
        public long Date { get; set; }
        public string Info { get; set; }
        public RecordType Type { get; set; }
        public uint? License { get; set; }

        public string CreatedAsString
        {
            get
            {
                return GetCreatedAsString(Created);
            }
        }

        public string RecordTypeDescription
        {
            get
            {
                return GetTypeDescription(Type);
            }
        }

        public string RecordLicenseDescription
        {
            get
            {
                return GetLicenseDescription(License);
            }
        }

        public string InfoPreview
        {
            get
            {
                return GetInfoPreview(Info);
            }
        }

        public bool IsReport { get; set; }

        private string GetCreatedAsString(long created)
        {
            // Formats the stored timestamp through Util.UtcDateTime.ToLocalString as
            // year-month-day, a comma, then 24-hour hours and minutes.
            return Util.UtcDateTime.ToLocalString(created, "yyyy-MM-dd, HH:mm");
        }

        private string GetTypeDescription(RecordType type)
        {
            switch (type)
            {
                case RecordType.history:
                    return "Service Entry";

                case RecordType.test:
                    return "Test";

                case RecordType.update:
                    return "Update";

                default:
                    // Any RecordType outside the three cases shows as an empty string.
                    return "";
            }
        }

        private string GetLicenseDescription(uint? level)
        {
            // A missing level reads as "None", the same as level 0.
            if (level is null)
            {
                return "None";
            }

            switch (level)
            {

                case 0:
                    return "None";

                case 100:
                    return "Organization";

                case 200:
                    return "Service";

                case 300:
                    return "Developer";

                // Any other level, such as 150, shows as an empty string rather than the nearest
                // name.
                default:
                    return "";
            }
        }

        private string GetInfoPreview(string info)
        {
            // CRLF is replaced first, so "a\r\nb" becomes "a b" with a single space; the reverse
            // order would leave "a\r b". A lone CR is kept, and null stays null.
            return info?.Replace("\r\n", " ").Replace("\n", " ");
        }

    }
}
