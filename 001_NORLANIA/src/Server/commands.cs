/*
 * Payload types sent to and returned from the IServer handler, and the commands that use them.
 * Each command captures its arguments in the constructor. When Execute runs, it makes one or two
 * handler calls through ServerManager.Instance.Handler and passes any results to a callback. The
 * callback runs only after those calls return; if a call throws, the callback is skipped and the
 * exception leaves Execute. DeviceRecord names its JSON properties through Newtonsoft attributes,
 * while the push and upload types are filled from a device, a report file or plain values.
 */
using System.Collections.Generic;
using NORLANIA.FileHandling;
using NORLANIA.Models;
using NORLANIA.Server.Models;
using System;

namespace NORLANIA.Server
{
    /// <summary>
    /// One device as returned by device_get: hardware identity, dates held as long values,
    /// counters, state and its maintenance entries; each JSON name equals the property name.
    /// </summary>
    public class DeviceRecord
    {
        [Newtonsoft.Json.JsonProperty("serial_device")]
        public string serial_device { get; set; }

        [Newtonsoft.Json.JsonProperty("serial_supply")]
        public string serial_supply { get; set; }

        [Newtonsoft.Json.JsonProperty("official")]
        public bool official { get; set; }

        [Newtonsoft.Json.JsonProperty("hw_type")]
        public int hw_type { get; set; }
        
        [Newtonsoft.Json.JsonProperty("hw_index")]
        public int hw_index { get; set; }

        [Newtonsoft.Json.JsonProperty("hw_family")]
        public int hw_family { get; set; }

        [Newtonsoft.Json.JsonProperty("production_date")]
        public long production_date { get; set; }

        [Newtonsoft.Json.JsonProperty("entry_date")]
        public long entry_date { get; set; }

        [Newtonsoft.Json.JsonProperty("maintenance_date")]
        public long maintenance_date { get; set; }

        [Newtonsoft.Json.JsonProperty("warranty_date")]
        public long warranty_date { get; set; }

        [Newtonsoft.Json.JsonProperty("sw_version")]
        public int sw_version { get; set; }

        [Newtonsoft.Json.JsonProperty("search_time")]
        public int search_time { get; set; }

        [Newtonsoft.Json.JsonProperty("operation_time")]
        public int operation_time { get; set; }

        [Newtonsoft.Json.JsonProperty("state")]
        public int state { get; set; }

        /// <summary>
        /// Left null unless set, e.g. on a record built with new DeviceRecord().
        /// </summary>
        [Newtonsoft.Json.JsonProperty("maintenance")]
        public List<MaintenanceData> maintenance { get; set; }
    }

    public class Credentials
    {
        public string uuid { get; set; }
        public string secret { get; set; }
    }

    public class MaintenancePush
    {
        public string serial;
        public long warranty_date;
        public long maintenance_date;
        public string comment;
        /// <summary>
        /// state starts at 2 when an object initializer leaves it out; ServerDeviceMaintenancePush
        /// always sets it to its own value.
        /// </summary>
        public int state = 2;
    }

    public class DevicePush
    {
        public string serial_device;
        public string serial_supply;
        public int hw_type;
        public int hw_index;
        public int hw_family;
        public long production_date;
        public long entry_date;
        public int sw_version;
        public int search_time;
        public int operation_time;

        /// <summary>
        /// Captures the device at construction time: the production date comes from
        /// ManufacturingDate, entry_date from a newly constructed BarryDate, and the firmware
        /// version becomes an int through get_int_expression.
        /// </summary>
        public DevicePush(Prilano2 barry)
        {
            serial_device = barry.SerialNumber;
            serial_supply = barry.SerialSupply;
            hw_type = barry.DeviceType;
            hw_index = barry.HardwareIndex;
            hw_family = barry.Family;
            production_date = barry.ManufacturingDate.getTimestamp();
            entry_date = new BarryDate().getTimestamp();
            sw_version = barry.FirmwareVersionWithSVN.get_int_expression();
            search_time = barry.TotalTimeInSearchMode;
            operation_time = barry.TotalOperatingDuration;
        }

    }

    public class ReportInfo
    {
        public string identifier;
        public int type;
        public long entry_date;
        public string client_uuid;
    }

    public class ReportUpload
    {
        public string device_serial;
        public string identifier;
        public string report_data;
        
        public ReportUpload()
        {
        }

        public ReportUpload(string serial, string identifier, string data)
        {
            device_serial = serial;
            this.identifier = identifier;
            report_data = data;
        }

        /// <summary>
        /// Serial and id come from the report, and the whole report is serialized to JSON as
        /// report_data.
        /// </summary>
        public ReportUpload(ReportFile report)
        {
            device_serial = report.Serial;
            identifier = report.ReportId;
            report_data = report.to_json_string();
        }
    }

    public class ServerDeviceGetAllMaintenance : ServerCommandBase
    {
        private string _serial;
        private Action<DeviceRecord, List<ReportInfo>> _callback;

        public ServerDeviceGetAllMaintenance(string serial, Action<DeviceRecord, List<ReportInfo>> callback)
        {
            _serial = serial;
            _callback = callback;
        }

        /// <summary>
        /// These are two separate handler calls, device first and then the report list, made with
        /// the same serial.
        /// </summary>
        public override void Execute()
        {
            DeviceRecord device = ServerManager.Instance.Handler.device_get(_serial);
            List<ReportInfo> reports = ServerManager.Instance.Handler.report_list_get(_serial);
            // Unlike the other commands here, the callback is invoked without a null check, so a
            // callback must be given.
            _callback.Invoke(device, reports);
        }
    }

    public class ServerDeviceGetReports : ServerCommandBase
    {
        private string _serial;
        private Action<List<ReportInfo>> _callback;

        public ServerDeviceGetReports(string serial, Action<List<ReportInfo>> callback)
        {
            _serial = serial;
            _callback = callback;
        }

        public override void Execute()
        {
            List<ReportInfo> reports = ServerManager.Instance.Handler.report_list_get(_serial);
            _callback?.Invoke(reports);
        }
    }

    /// <summary>
    /// Declared without an access modifier, so this command is internal to its assembly.
    /// </summary>
    class ServerDeviceMaintenancePush : ServerCommandBase
    {
        private string serial;
        private long warranty_date;
        private long maintenance_date;
        private string comment;
        private int state;
        private Action callback;

        /// <summary>
        /// The dates are taken as raw long values and forwarded unchanged into the MaintenancePush.
        /// </summary>
        public ServerDeviceMaintenancePush(string serial, long warranty_date, long maintenance_date, string comment, int  state, Action callback = null)
        {
            this.serial = serial;
            this.warranty_date = warranty_date;
            this.maintenance_date = maintenance_date;
            this.comment = comment;
            this.state = state;
            this.callback = callback;
        }
        
        public override void Execute()
        {
            IServer server = ServerManager.Instance.Handler;
            MaintenancePush maintenance = new MaintenancePush()
            {
                serial = serial,
                warranty_date = warranty_date,
                maintenance_date = maintenance_date,
                comment = comment,
                state = state
            };
            server.device_maintenance_push(maintenance);
            // The callback gets no result; it only signals that the push returned without
            // throwing.
            this.callback?.Invoke();
        }
    }

    public class ServerDeviceGet : ServerCommandBase
    {
        private string _serial;
        private Action<DeviceRecord> _callback;

        public ServerDeviceGet(string serial, Action<DeviceRecord> callback)
        {
            _serial = serial;
            _callback = callback;
        }
        
        public override void Execute()
        {
            DeviceRecord device = ServerManager.Instance.Handler.device_get(_serial);
            _callback?.Invoke(device);
        }
    }

    public class ServerReportDeleteEntry : ServerCommandBase
    {
        private string _report_id;
        private Action<bool> _callback;

        public ServerReportDeleteEntry(string report_id, Action<bool> callback)
        {
            _report_id = report_id;
            _callback = callback;
        }

        public override void Execute()
        {
            bool deleted = ServerManager.Instance.Handler.report_delete_entry(_report_id);
            // deleted is whatever the handler reports, e.g. always false with ServerMockup.
            _callback?.Invoke(deleted);
        }
    }

    public class ServerMaintenanceDeleteEntry : ServerCommandBase
    {
        private int _maintenance_id;
        private Action<bool> _callback;

        public ServerMaintenanceDeleteEntry(int maintenance_id, Action<bool> callback)
        {
            _maintenance_id = maintenance_id;
            _callback = callback;
        }

        public override void Execute()
        {
            bool deleted = ServerManager.Instance.Handler.maintenance_delete_entry(_maintenance_id);
            _callback?.Invoke(deleted);
        }
    }
}
