// Stand-in for the maintenance server that 001_NORLANIA talks to (001_NORLANIA/src/Server/ApiEndpoints.cs:
// api/v1 session, device information, device history, put and fetch test and update reports, alter and
// delete records) and that serves its software releases (public/update/v1/releases.json and the setup
// files). That server cannot be had; this one is written from 001's request and response classes.
// It keeps sessions, devices, history entries and reports in memory and answers from them. It does not
// verify licence signatures: any licence text opens a session, with the level and nickname it names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MaintenanceServer
{
    public class Server : IDisposable
    {
        public static readonly TimeSpan SessionLifetime = TimeSpan.FromHours(1);

        private static readonly Dictionary<string, uint> LicenceLevels = new Dictionary<string, uint>
        {
            { "None", 0 }, { "Organization", 100 }, { "Service", 200 }, { "Developer", 300 }
        };

        private class Session
        {
            public long Expiration;
            public uint Level;
            public string User;
        }

        private class Report
        {
            public string Uuid;
            public long Created;
            public long? Date;
            public string Version;
            public uint Result;
            public uint Level;
            public string User;
            public JObject Body;
        }

        private class Device
        {
            public string Serial;
            public long Created;
            public uint Level;
            public long? WarrantyDate, LastServiceDate, NextServiceDate, ManufacturingDate;
            public string Comment;
            public List<JObject> History = new List<JObject>();
            public List<Report> Tests = new List<Report>();
            public List<Report> Updates = new List<Report>();
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _updateFolder;
        private readonly object _lock = new object();
        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        private readonly Dictionary<string, Device> _devices = new Dictionary<string, Device>();

        public string BaseUrl { get; }

        public Server(int port, string updateFolder)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _updateFolder = updateFolder;
            _listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            // 001 joins its base address ending in '/' with paths starting with '/'.
            string path = Regex.Replace(context.Request.Url.AbsolutePath, "/+", "/").TrimEnd('/');
            int status;
            byte[] reply;
            string type = "application/json";
            try
            {
                if (context.Request.HttpMethod == "GET" && path.StartsWith("/public/update/v1/"))
                {
                    string file = Path.Combine(_updateFolder, Path.GetFileName(path));
                    status = File.Exists(file) ? 200 : 404;
                    reply = status == 200 ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes(Error("no such file").ToString());
                    type = status == 200 && !file.EndsWith(".json") ? "application/octet-stream" : type;
                }
                else
                {
                    string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    JObject body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                    JObject answer = Error("POST only");
                    lock (_lock)
                    {
                        status = context.Request.HttpMethod != "POST" ? 405 : Dispatch(path, body, out answer);
                    }
                    reply = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is ArgumentException || ex is InvalidCastException)
            {
                status = 400;
                reply = Encoding.UTF8.GetBytes(Error("bad request: " + ex.Message).ToString(Formatting.None));
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }

        private int Dispatch(string path, JObject body, out JObject answer)
        {
            switch (path)
            {
                case "/api/v1/session": return OpenSession(body, out answer);
                case "/api/v1/device_information": return DeviceInformation(body, out answer);
                case "/api/v1/device_history": return DeviceHistory(body, out answer);
                case "/api/v1/put_test_report": return PutReport(body, true, out answer);
                case "/api/v1/put_update_report": return PutReport(body, false, out answer);
                case "/api/v1/fetch_test_report": return FetchReport(body, true, out answer);
                case "/api/v1/fetch_update_report": return FetchReport(body, false, out answer);
                case "/api/v1/alter_record": return AlterRecord(body, out answer);
                case "/api/v1/delete_record": return DeleteRecord(body, out answer);
                default:
                    answer = Error("unknown endpoint");
                    return 404;
            }
        }

        private static JObject Error(string message) => new JObject { { "error", message } };

        private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private int OpenSession(JObject body, out JObject answer)
        {
            string licence = (string)body["license"];
            if (string.IsNullOrEmpty(licence))
            {
                answer = Error("no licence sent");
                return 401;
            }

            var session = new Session { Expiration = Now() + (long)SessionLifetime.TotalMilliseconds };
            try
            {
                // 001 sends the .lic file's text: base64 of the signed licence XML.
                XElement root = XDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(licence.Trim()))).Root;
                string level = (string)root.Element("Level");
                session.Level = level != null && LicenceLevels.TryGetValue(level, out uint named) ? named : uint.TryParse(level, out uint number) ? number : 0;
                session.User = (string)root.Element("Nickname");
            }
            catch (Exception ex) when (ex is System.Xml.XmlException || ex is FormatException) { }

            string token = Guid.NewGuid().ToString();
            _sessions[token] = session;
            answer = new JObject { { "session", token }, { "expiration", session.Expiration } };
            return 200;
        }

        /// <summary>
        /// 0 when the body's session is valid, or missing where the request may go without one; else
        /// the status to answer with.
        /// </summary>
        private int CheckSession(JObject body, bool required, out Session session, out JObject answer)
        {
            string token = (string)body["session"];
            session = null;
            answer = null;
            if (token == null && !required)
            {
                return 0;
            }
            if (token == null || !_sessions.TryGetValue(token, out session) || session.Expiration <= Now())
            {
                answer = Error("invalid session");
                return 401;
            }
            return 0;
        }

        private int FindDevice(JObject body, out Device device, out JObject answer)
        {
            string serial = (string)body["serialnumber"];
            answer = null;
            if (serial != null && _devices.TryGetValue(serial, out device))
            {
                return 0;
            }
            device = null;
            answer = Error("unknown device");
            return 404;
        }

        private Device GetOrAddDevice(string serial, Session session)
        {
            if (!_devices.TryGetValue(serial, out Device device))
            {
                device = new Device { Serial = serial, Created = Now(), Level = session?.Level ?? 0 };
                _devices[serial] = device;
            }
            return device;
        }

        private int DeviceInformation(JObject body, out JObject answer)
        {
            int status = CheckSession(body, false, out _, out answer);
            if (status != 0 || (status = FindDevice(body, out Device device, out answer)) != 0)
            {
                return status;
            }
            answer = new JObject
            {
                { "serialnumber", device.Serial }, { "created", device.Created },
                { "warranty_date", device.WarrantyDate }, { "last_service_date", device.LastServiceDate },
                { "next_service_date", device.NextServiceDate }, { "manufacturing_date", device.ManufacturingDate }
            };
            return 200;
        }

        private int DeviceHistory(JObject body, out JObject answer)
        {
            int status = CheckSession(body, true, out _, out answer);
            if (status != 0 || (status = FindDevice(body, out Device device, out answer)) != 0)
            {
                return status;
            }
            answer = new JObject
            {
                { "serialnumber", device.Serial },
                { "metadata", new JObject
                    {
                        { "created", device.Created }, { "license_level", device.Level },
                        { "warranty_date", device.WarrantyDate }, { "last_service_date", device.LastServiceDate },
                        { "next_service_date", device.NextServiceDate }, { "manufacturing_date", device.ManufacturingDate },
                        { "comment", device.Comment }
                    }
                },
                { "history", new JArray(device.History) },
                { "tests", new JArray(device.Tests.Select(r => ListItem(r, true))) },
                { "updates", new JArray(device.Updates.Select(r => ListItem(r, false))) }
            };
            return 200;
        }

        private static JObject ListItem(Report report, bool isTest)
        {
            var item = new JObject
            {
                { "created", report.Created }, { "uuid", report.Uuid }, { "date", report.Date },
                { "version", report.Version }, { "license_level", report.Level }
            };
            if (isTest)
            {
                item.Add("result", report.Result);
            }
            return item;
        }

        private int PutReport(JObject body, bool isTest, out JObject answer)
        {
            int status = CheckSession(body, false, out Session session, out answer);
            if (status != 0)
            {
                return status;
            }
            JObject report = body["report"] as JObject;
            string serial = (string)report?["Serial"];
            if (serial == null)
            {
                answer = Error("report without serial");
                return 400;
            }

            JToken version = report["Prilano"]?["FirmwareVersionWithSVN"];
            var stored = new Report
            {
                Uuid = Guid.NewGuid().ToString(), Created = Now(), Date = (long?)body["date"],
                Version = version is JObject v ? "v" + v["Major"] + "." + v["Minor"] + ((int?)v["Svnref"] is int svn && svn != 0 ? " (r" + svn + ")" : "") : (string)version,
                Result = (uint?)report["TestSteps"]?["OverallState"] ?? 0,
                Level = session?.Level ?? 0, User = session?.User, Body = report
            };
            Device device = GetOrAddDevice(serial, session);
            (isTest ? device.Tests : device.Updates).Add(stored);
            answer = new JObject { { "uuid", stored.Uuid } };
            return 200;
        }

        private int FetchReport(JObject body, bool isTest, out JObject answer)
        {
            int status = CheckSession(body, true, out _, out answer);
            if (status != 0)
            {
                return status;
            }
            string uuid = (string)body["uuid"];
            Report report = _devices.Values.SelectMany(d => isTest ? d.Tests : d.Updates).FirstOrDefault(r => r.Uuid == uuid);
            if (report == null)
            {
                answer = Error("unknown report");
                return 404;
            }
            answer = new JObject
            {
                { "created", report.Created }, { "user", report.User }, { "uuid", report.Uuid },
                { "date", report.Date }, { "version", report.Version }, { "report", report.Body }
            };
            if (isTest)
            {
                answer.Add("result", report.Result.ToString());
            }
            return 200;
        }

        private int AlterRecord(JObject body, out JObject answer)
        {
            int status = CheckSession(body, true, out Session session, out answer);
            if (status != 0)
            {
                return status;
            }
            string serial = (string)body["serialnumber"];
            if (serial == null)
            {
                answer = Error("no serialnumber");
                return 400;
            }

            Device device = GetOrAddDevice(serial, session);
            var entry = new JObject { { "uuid", Guid.NewGuid().ToString() }, { "created", Now() }, { "license_level", session.Level } };
            foreach (string key in new[] { "warranty_date", "last_service_date", "next_service_date", "manufacturing_date", "comment" })
            {
                if (body[key] != null)
                {
                    entry.Add(key, body[key]);
                }
            }
            device.WarrantyDate = (long?)body["warranty_date"] ?? device.WarrantyDate;
            device.LastServiceDate = (long?)body["last_service_date"] ?? device.LastServiceDate;
            device.NextServiceDate = (long?)body["next_service_date"] ?? device.NextServiceDate;
            device.ManufacturingDate = (long?)body["manufacturing_date"] ?? device.ManufacturingDate;
            device.Comment = (string)body["comment"] ?? device.Comment;
            device.History.Add(entry);
            answer = new JObject();
            return 200;
        }

        private int DeleteRecord(JObject body, out JObject answer)
        {
            int status = CheckSession(body, true, out _, out answer);
            if (status != 0 || (status = FindDevice(body, out Device device, out answer)) != 0)
            {
                return status;
            }
            string uuid = (string)body["uuid"];
            bool removed;
            switch ((string)body["type"])
            {
                case "device": removed = _devices.Remove(device.Serial); break;
                case "history": removed = device.History.RemoveAll(e => (string)e["uuid"] == uuid) > 0; break;
                case "test": removed = device.Tests.RemoveAll(r => r.Uuid == uuid) > 0; break;
                case "update": removed = device.Updates.RemoveAll(r => r.Uuid == uuid) > 0; break;
                default:
                    answer = Error("unknown record type");
                    return 400;
            }
            answer = removed ? new JObject() : Error("unknown record");
            return removed ? 200 : 404;
        }
    }
}
