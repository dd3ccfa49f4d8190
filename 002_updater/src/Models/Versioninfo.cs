namespace updater.Models
{
    public class Versioninfo
    {
        /// <summary>
        /// Compared against Update.version, in the same dotted format with an optional "v".
        /// </summary>
        public string version;
        public string installtype;
    }
}
