using System.Collections.Generic;
using NORLANIA.Server.Models;

namespace NORLANIA.Models
{
    public partial class Prilano2
    {
        /// <summary>
        /// The device's maintenance entries as the server record holds them.
        /// </summary>
        public List<MaintenanceData> MaintenanceHistory { get; set; }
    }
}
