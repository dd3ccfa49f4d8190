namespace updater.Models
{
    /// <summary>
    /// installation_path is the executable path from the registry, or null when none was found.
    /// </summary>
    class InstallationDetails
    {
        public readonly string installation_path;
        public readonly bool is_global_installation;

        public InstallationDetails(string installation_path, bool is_global_installation) {
            this.installation_path = installation_path;
            this.is_global_installation = is_global_installation;
        }
    }
}
