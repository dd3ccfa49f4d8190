/*
 * Reconnects to a device and puts it back into maintenance mode, marking it as restarting while
 * the sequence runs.
 */
using NORLANIA.Models;
using NORLANIA.Util;
using System;

using NORLANIA.HID.Commands;
using NORLANIA.Stores;
using NORLANIA.FileHandling;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace NORLANIA.HID.Commands
{
    internal class ReConnectCommand : ProtocolCommandBase
    {
        Prilano2 _barry = null;

        public ReConnectCommand(Prilano2 barry)
        {
            _barry = barry;
        }

        public override void Execute()
        {
            _barry.MaintenanceMode = false;
            _barry.Restarting = true;
            SYVALIXCommandHandler.connection_state.connected_mac = null;

            // A failure of this first attempt is ignored; the second attempt below is made in
            // every case, and its exceptions reach the caller.
            try
            {
                new ConnectToBeaconCommand(_barry).Execute();
            }
            catch (System.Exception)
            {

            }
           
            new ConnectToBeaconCommand(_barry).Execute();
            new AccessWithMaintenanceRightsCommand().Execute();
            new MakeToneCommand().Execute();
            new SetToMaintenanceModeCommand(true).Execute();
            // Reached only if every step above succeeds; an exception in any of them leaves
            // Restarting set to true.
            _barry.Restarting = false;
        }
    }
}
