namespace updater.Models
{
    public class UpdateFile
    {
        /// <summary>
        /// Expected newest first, because compare_for_update treats the first entry as the latest.
        /// </summary>
        public Update[] versions;
    }
}
