/*
 * Data shapes exchanged with the server handler, and two adapters that turn server records into
 * rows of one maintenance list. MaintenanceEntryReport wraps a ReportInfo and
 * MaintenanceEntryService wraps a MaintenanceData. Both fill the same IMaintenanceEntry display
 * properties in their constructors: the entry date is formatted through BarryDate and also kept
 * raw in unix_date. Durations are turned into text by one shared static converter per class.
 * Client carries contact fields, and ClientInfo adds identity, access level and dates.
 */
using NORLANIA.GUI.Converters;
using NORLANIA.Models;

namespace NORLANIA.Server.Models
{
    public class MaintenanceData
    {
        public int id;
        public string client_uuid;
        public long entry_date;
        public long maintenance_date;
        public long warranty_date;
        public int sw_version;
        public int search_time;
        public int operation_time;
        public string comment;
        public int state;
    }

    public class MaintenanceEntryReport : IMaintenanceEntry
    {
        private string _type;
        private string _date;
        private string _information;
        private string _comment;
        private long _unix_date;
        private ReportInfo _data;
        /// <summary>
        /// id reads through to the wrapped ReportInfo, so here it is a string identifier, while the
        /// service entry's id is an int.
        /// </summary>
        public string id { get => _data.identifier; }
        public string Type { get => _type; }
        public string Date { get => _date; }
        public long unix_date { get => _unix_date; }
        public string Information { get => _information; }
        public string Comment { get => _comment; }

        /// <summary>
        /// One converter instance is shared by all report entries; duration passes only the value
        /// and null for every other converter argument.
        /// </summary>
        static SYVALIXIntToDurationStringConverter duration_conv = new SYVALIXIntToDurationStringConverter();

        public MaintenanceEntryReport(ReportInfo reportinfo)
        {
            _data = reportinfo;
            _type = "Report";
            _date = new BarryDate(reportinfo.entry_date).ToString();
            _unix_date = reportinfo.entry_date;

            // Types 1 and 2 get fixed labels, and any other value is shown with its number, e.g.
            // type 5 gives "type unknown (5)".
            if (reportinfo.type == 1)
            {
                _information = "Test Report";
            }
            else if (reportinfo.type == 2)
            {
                _information = "Firmware Update";
            }
            else
            {
                _information = "type unknown (" + reportinfo.type + ")";
            }

            // Reports carry no comment, so this is always empty text rather than null.
            _comment = "";
        }

        public static string duration(int dur)
        {
            return (string)duration_conv.Convert(dur, null, null, null);
        }
    }

    public class MaintenanceEntryService : IMaintenanceEntry
    {
        private string _type;
        private string _date;
        private string _information;
        private string _comment;
        private long _unix_date;
        private MaintenanceData _data;
        /// <summary>
        /// Unlike the report entry, the raw MaintenanceData is also exposed through Data.
        /// </summary>
        public int id { get => _data.id; }
        public string Type { get => _type; }
        public string Date { get => _date; }
        public long unix_date { get => _unix_date; }
        public string Information { get => _information; }
        public string Comment { get => _comment; }
        public MaintenanceData Data { get => _data; }

        static SYVALIXIntToDurationStringConverter duration_conv = new SYVALIXIntToDurationStringConverter();

        public MaintenanceEntryService(MaintenanceData data)
        {
            _data = data;
            _type = "Service";
            _unix_date = data.entry_date;
            _date = new BarryDate(data.entry_date).ToString();

            BarryVersion swv = new BarryVersion(data.sw_version);
            // Builds one line from the counters, shaped like "time=<operation duration>
            // search=<search duration> sw=<version>", with each part's text coming from the
            // duration converter or BarryVersion.
            _information = "time=" + duration(data.operation_time) + " search=" + duration(data.search_time) + " sw=" + swv.ToString();
            // The comment is copied as it is, so it may be null here, unlike the report entry's
            // empty text.
            _comment = data.comment;
        }

        public static string duration(int dur)
        {
            return (string)duration_conv.Convert(dur, null, null, null);
        }
    }

    public class Client
    {
        public string name;
        public string address;
        public string phone;
        public string email;

        /// <summary>
        /// Replaces each null field with an empty string and leaves every non-null value, empty
        /// ones included, untouched.
        /// </summary>
        internal void sanitize()
        {
            if (name == null)
                name = "";
            if (address == null)
                address = "";
            if (phone == null)
                phone = "";
            if (email == null)
                email = "";
        }
    }

    public class ClientInfo : Client
    {
        public string uuid;
        public int access_level;
        public long install_date;
        public long last_date;
    }
}
