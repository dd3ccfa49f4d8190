using System;

using NORLANIA.Server.Models;
using NORLANIA.FileHandling;

namespace NORLANIA.Server
{
    // Syncs the licence status from the server to the client
    public class ServerClientInfo : ServerCommandBase
    {
        private Settings _settings;

        public ServerClientInfo(Settings settings) { _settings = settings; }

        public override void Execute()
        {
            try {
                // get access level from the server
                ClientInfo info = ServerManager.Instance.Handler.get_client_info( _settings.client_uuid );

                _settings.licence_type = info.access_level;
            }
            catch (Exception ex) {
                // request failed, revert back to 0
                _settings.licence_type = 0;

                // The licence is set to 0 before the exception is passed on, so the caller sees
                // the failure with no stale higher level kept.
                throw ex;
            }
        }
    }
}
