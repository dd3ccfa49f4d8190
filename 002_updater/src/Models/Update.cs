using System;

namespace updater.Models
{
    public class Update
    {
        public string version;
        public string zip_uri;
        public string installer_normal_uri;
        public string installer_user_uri;
        public bool mandatory;
        public bool official;
        public string[] changelog;

        /// <summary>
        /// Removes every "v", splits on dots and compares the parts as numbers. Missing parts count
        /// as 0, so "1.2" equals "v1.2.0". A non-numeric part throws FormatException.
        /// </summary>
        private int version_compare(string this_version, string than_version) {
            this_version = this_version.Replace("v", "");
            than_version = than_version.Replace("v", "");

            string[] this_parts = this_version.Split('.');
            string[] than_parts = than_version.Split('.');

            int maxLength = Math.Max(this_parts.Length, than_parts.Length);
            for(int i = 0; i < maxLength; i++) {
                int this_part = i < this_parts.Length ? int.Parse(this_parts[i]) : 0;
                int than_part = i < than_parts.Length ? int.Parse(than_parts[i]) : 0;

                if(this_part > than_part) {
                    return 1; // version1 is greater than to version2
                }
                else if(this_part < than_part) {
                    return -1; // version1 is less than to version2
                }
            }

            return 0; // version1 and version2 are equal
        }

        /// <summary>
        /// Both checks are inclusive, so equal versions satisfy each.
        /// </summary>
        public bool is_older_equal_than(string than_version) {
            return version_compare(version, than_version) <= 0;
        }
        public bool is_newer_equal_than(string than_version) {
            return version_compare(version, than_version) >= 0;
        }
    }
}
