using System;
using System.IO;
using NORLANIA.FileHandling;
using NORLANIA.Stores;
using Xunit;

namespace Tests.Norlania
{
    // The recall-inspection list: ContextStore loads inspection.json at start and writes it when a
    // checked device is added, App saves it at exit. Under Mono the user folder lies in the test
    // bin folder; the file found there is put back.
    public class InspectionListTests
    {
        [Fact]
        public void CheckedDevicesAreSavedAndLoadedAgain()
        {
            var context = new ContextStore();
            string kept = File.Exists(context.inspection_path) ? File.ReadAllText(context.inspection_path) : null;
            try
            {
                File.WriteAllText(context.inspection_path, "not json");
                context.load_inspection();
                Assert.Empty(context.InspectionSNList);

                context.AddInspectedDevice(new InspectionDevice { SerialNumber = "12345678", MaintenanceDate = new DateTime(2025, 3, 1), Affected = true, Dirty = true });
                var added = new ContextStore();
                added.load_inspection();
                Assert.False(added.DeviceAcknowledged("12345678"));

                context.SetInspectionAffectedAcknowledged("12345678");
                InspectionDevice.Save(context.inspection_path, context.InspectionSNList);
                var reloaded = new ContextStore();
                reloaded.load_inspection();

                InspectionDevice device = Assert.Single(reloaded.InspectionSNList);
                Assert.Equal(new DateTime(2025, 3, 1), device.MaintenanceDate);
                Assert.True(device.Dirty);
                Assert.True(reloaded.DeviceAcknowledged("12345678"));
                Assert.True(reloaded.DeviceAffectedWithoutNewServiceInList("12345678", new DateTime(2025, 1, 1)));
                Assert.False(reloaded.InspectedDeviceInList("87654321"));
            }
            finally
            {
                if (kept == null) File.Delete(context.inspection_path); else File.WriteAllText(context.inspection_path, kept);
            }
        }
    }
}
