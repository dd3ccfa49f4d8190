/*
 * Declares what every report exposes: id, version and date, a read-only serial, and a way to
 * produce its JSON text.
 */
using NORLANIA.HID;
using NORLANIA.Models;
using Newtonsoft.Json;
using static System.Net.Mime.MediaTypeNames;

namespace NORLANIA.FileHandling
{
    public interface ReportFile
    {

        string ReportId { get; set; }

        int ReportVersion { get; set; }

        BarryDate ReportDate { get; set; }
        string Serial { get; }
        string to_json_string();
    }
}
