using NORLANIA.Stores;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.Json;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// A device checked in the recall inspection. The list is kept in inspection.json in the user
    /// folder.
    /// </summary>
    public class InspectionDevice
    {
        public string SerialNumber { get; set; } = "";
        public DateTime MaintenanceDate { get; set; }
        public bool Affected { get; set; }
        public bool Dirty { get; set; }
        public bool AffectedDeviceAcknowledged { get; set; }

        /// <summary>
        /// A missing or unreadable file gives an empty list, which is written on the next save.
        /// </summary>
        public static ObservableCollection<InspectionDevice> LoadOrCreate(ContextStore ctx)
        {
            try
            {
                return JsonSerializer.Deserialize<ObservableCollection<InspectionDevice>>(File.ReadAllText(ctx.inspection_path))
                    ?? new ObservableCollection<InspectionDevice>();
            }
            catch (Exception)
            {
                return new ObservableCollection<InspectionDevice>();
            }
        }

        /// <summary>
        /// Overwrites the whole file.
        /// </summary>
        public static void Save(string path, ObservableCollection<InspectionDevice> devices)
        {
            var options = new JsonSerializerOptions { WriteIndented = true };
            File.WriteAllText(path, JsonSerializer.Serialize(devices, options));
        }
    }
}
