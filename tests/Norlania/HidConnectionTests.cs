using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NORLANIA.HID;
using Xunit;

namespace Tests.Norlania
{
    public class HidConnectionTests
    {
        // With no dongle attached each attempt reports not connected, and the auto-connector tries again.
        [Fact]
        public void AutoConnectorKeepsRetryingWhileNoDongleIsAttached()
        {
            var connection = new Connection(new ConnectorDongle());
            var reports = new List<bool>();
            connection.connectedChanged += connected => { lock (reports) reports.Add(connected); };
            var connector = new AutoConnectorThread(connection);
            connector.start();
            Thread.Sleep(1800);
            connector.stop();
            lock (reports)
            {
                Assert.True(reports.Count >= 2);
                Assert.DoesNotContain(true, reports);
            }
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
            var connection = new Connection(new UnpluggedConnector());
            var reports = new List<bool>();
            connection.connectedChanged += connected => { lock (reports) reports.Add(connected); };
            var connector = new AutoConnectorThread(connection);
            connector.start();
            Thread.Sleep(1800);
            connector.stop();
            lock (reports)
                Assert.Equal(new[] { true, false, true }, reports.Take(3));
        }
    }
}
