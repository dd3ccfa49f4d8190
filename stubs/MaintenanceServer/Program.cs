// Stand-in for the maintenance server of 001_NORLANIA (see Server.cs). Start:
// MaintenanceServer.exe <port> <update folder>
using System;

namespace MaintenanceServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out int port))
            {
                Console.WriteLine("usage: MaintenanceServer <port> <update folder>");
                return 1;
            }

            using (var server = new Server(port, args[1]))
            {
                server.Start();
                Console.WriteLine("Maintenance server on " + server.BaseUrl + ", update files from " + args[1] + ". Enter ends it.");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
