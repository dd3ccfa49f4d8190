/*
 * Sends the device's current data to the server handler, then reads that device's record back by
 * serial number. It copies the stored warranty date, next service date and maintenance list onto
 * the same Prilano2 object.
 */
using NORLANIA.Models;
using NORLANIA.Server;

namespace NORLANIA.Commands
{
    public class ServerPrilanoRefreshInfo : ServerCommandBase
    {
        private Prilano2 barry;

        public ServerPrilanoRefreshInfo(Prilano2 prilano)
        {
            barry = prilano;
        }

        public override void Execute()
        {
            var handler = ServerManager.Instance.Handler;
            DevicePush push = new DevicePush(barry);
            handler.device_push_client(push);

            DeviceRecord device = handler.device_get(barry.SerialNumber);
            barry.WarrantyExpires = new BarryDate(device.warranty_date);
            barry.NextServiceDate = new BarryDate(device.maintenance_date);
            barry.MaintenanceHistory = device.maintenance;
        }
    }
}
