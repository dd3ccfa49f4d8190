/*
 * Two server commands for the local client. One flattens the user profile from settings into a
 * Client and appends it on the server. The other registers this installation and writes the
 * returned uuid and secret into settings.
 */
using NORLANIA.FileHandling;
using NORLANIA.Server.Models;
using System;

namespace NORLANIA.Server.Commands
{
    public class ServerClientAppend : ServerCommandBase
    {
        private Client client;

        public ServerClientAppend(Settings settings)
        {
            // The address parts are joined with semicolons in the order street, city, state or
            // province, zip and country; a null part becomes empty text, e.g. street "Main 1" with
            // no city gives "Main 1;;" followed by the rest.
            client = new Client()
            {
                name = settings.user_profile.Name,
                address = settings.user_profile.Address + ";" + settings.user_profile.City + ";" + settings.user_profile.StateProvince + ";" + settings.user_profile.ZipPostalCode + ";" + settings.user_profile.Country,
                phone = settings.user_profile.Phone,
                email = settings.user_profile.Email
            };
        }

        public override void Execute()
        {
            ServerManager.Instance.Handler.client_append(client);
        }
    }

    public class ServerRegisterClient : ServerCommandBase
    {
        Settings _settings;
        Action _action;

        public ServerRegisterClient(Settings settings, Action action = null)
        {
            _settings = settings;
            _action = action;
        }

        public override void Execute()
        {
            try
            {
                Credentials c = ServerManager.Instance.Handler.register_client();
                _settings.client_uuid = c.uuid;
                _settings.client_secret = c.secret;
            }
            catch (Exception ex)
            {
                // If registration or reading its result throws, both credentials are cleared
                // together, so settings never keep a half-updated pair, and the exception still
                // leaves Execute.
                _settings.client_uuid = null;
                _settings.client_secret = null;
                throw ex;
            }

            // The optional action runs only after both credentials were stored.
            if (_action != null)
            {
                _action.Invoke();
            }
        }
    }
}
