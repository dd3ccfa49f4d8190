/*
 * Defines the JSON shapes for a Prilano2 device and its two SyvalixImageInfo records; fromJson and
 * toJson convert them with Newtonsoft.Json. PrilanoStartupInfoFile also saves and loads itself as
 * one file per serial number, in the folder named by ContextStore.prilano_startup_info. The serial
 * is kept only in that file name.
 */
using NORLANIA.Models;
using Newtonsoft.Json;
using System.IO;
using NORLANIA.Stores;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// Serialized with the keys "prilano2", "owner" and "image".
    /// </summary>
    internal class Prilano2File
    {
        /// <summary>
        /// Newtonsoft.Json can fill these internal setters on deserialization because each property
        /// carries JsonProperty.
        /// </summary>
        [JsonProperty(PropertyName = "prilano2")]
        public Prilano2 Barry { get; internal set; }

        [JsonProperty(PropertyName = "owner")]
        public SyvalixImageInfo Owner { get; internal set; }

        [JsonProperty(PropertyName = "image")]
        public SyvalixImageInfo Image { get; internal set; }

        public Prilano2File(Prilano2 prilano)
        {
            Barry = prilano;
        }

        /// <summary>
        /// JsonConvert uses this constructor on deserialization; all three properties start null.
        /// </summary>
        public Prilano2File()
        {
        }

        public static Prilano2File fromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<Prilano2File>(jsonString);
        }

        public string toJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    internal class PrilanoStartupInfoFile
    {
        /// <summary>
        /// This field is private and has no JsonProperty, so it is never written to or read from
        /// the JSON. It must come from the constructor or from read_full_automatic.
        /// </summary>
        private string SerialNumber;

        [JsonProperty(PropertyName = "owner")]
        public SyvalixImageInfo Owner { get; internal set; }

        [JsonProperty(PropertyName = "image")]
        public SyvalixImageInfo Image { get; internal set; }


        public PrilanoStartupInfoFile()
        {
            
        }

        /// <summary>
        /// barry must not be null, since its SerialNumber is read to name the file.
        /// </summary>
        public PrilanoStartupInfoFile(SyvalixImageInfo owner, SyvalixImageInfo image, Models.Prilano2 barry)
        {
            Owner = owner;
            Image = image;
            SerialNumber = barry.SerialNumber;
        }

        public static PrilanoStartupInfoFile fromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<PrilanoStartupInfoFile>(jsonString);
        }

        public string toJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Overwrites &lt;serial&gt;.json in the startup-info folder. A null SerialNumber gives the
        /// file name ".json".
        /// </summary>
        public void save_full_automatic()
        {
            ContextStore contextStore = App.ServiceManager.RequestServiceOfType<ContextStore>();
            string folder =  contextStore.prilano_startup_info;
            string json = toJson();
            string filename = SerialNumber + ".json";
            System.IO.File.WriteAllText(Path.Combine(folder, filename), json);
        }

        public static PrilanoStartupInfoFile read_full_automatic(string serialNumber)
        {
            ContextStore contextStore = App.ServiceManager.RequestServiceOfType<ContextStore>();
            string folder = contextStore.prilano_startup_info;
            string filename = serialNumber + ".json";
            var file_path = Path.Combine(folder, filename);
            if (File.Exists(file_path))
            {
                var startup_info_file = fromJson(System.IO.File.ReadAllText(file_path));
                // Restores the serial that the JSON does not carry, so a later save_full_automatic
                // writes back to the same file.
                startup_info_file.SerialNumber = serialNumber;
                return startup_info_file;
            }
            // A missing file yields null rather than an exception.
            return null;
        }

    }
}
