/*
 * Holds two enums: Prilano states from None to Synced, and server states from OFF through
 * DOWNLOAD.
 */
namespace NORLANIA.Models
{
    public enum PrilanoState
    {
        None = 0,
        Maintenance = 1,
        Synced = 2
    }

    public enum ServerState
    {
        OFF = 0,
        ON = 1,
        READY = 2,
        SYNC = 3,
        TIMEOUT = 4,
        UPLOAD = 5,
        DOWNLOAD = 6
    }
}
