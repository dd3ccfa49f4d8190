using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORLANIA.HID;
using Xunit;

namespace Tests.Norlania
{
    public class HidConnectionTests
    {
        // What connectedChanged reports while the auto-connector keeps the connection up for 1.8 s.
        private static List<bool> ReportsWhileAutoConnecting(Connection connection)
        {
            var reports = new List<bool>();
            connection.connectedChanged += connected => { lock (reports) reports.Add(connected); };
            var connector = new AutoConnectorThread(connection);
            connector.start();
            Thread.Sleep(1800);
            connector.stop();
            lock (reports)
                return reports.ToList();
        }

        // With no dongle attached each attempt reports not connected, and the auto-connector tries again.
        [Fact]
        public void AutoConnectorKeepsRetryingWhileNoDongleIsAttached()
        {
            var connection = new Connection(new ConnectorDongle());
            List<bool> reports = ReportsWhileAutoConnecting(connection);
            Assert.True(reports.Count >= 2);
            Assert.DoesNotContain(true, reports);
            Assert.False(connection.Connected);
        }

        // A connector that finds its device, whose driver then reports it gone (as after an unplug).
        private class UnpluggedConnector : IConnector
        {
            public bool connect(NORLANIA.HID.Driver.HIDDriver driver) => true;
        }

        // An unplugged device ends the connection, and the auto-connector connects again.
        [Fact]
        public void UnpluggedDeviceEndsTheConnectionAndTheAutoConnectorConnectsAgain()
        {
            List<bool> reports = ReportsWhileAutoConnecting(new Connection(new UnpluggedConnector()));
            Assert.Equal(new[] { true, false, true }, reports.Take(3));
        }
    }
}
