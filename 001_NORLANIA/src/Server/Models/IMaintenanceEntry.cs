/*
 * Exposes a maintenance entry through getters only: type, date as a string and as a long,
 * information and comment.
 */
namespace NORLANIA.Server.Models
{
    /// <summary>
    /// MaintenanceEntry Interface for MVP
    /// </summary>    
    public interface IMaintenanceEntry
    {
        string Type { get; }

        string Date { get; }

        long unix_date { get; }

        string Information { get; }

        string Comment { get; }
    }
}
