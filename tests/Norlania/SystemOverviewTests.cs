using System.Collections.Generic;
using NORLANIA.GUI.ViewModels;
using NORLANIA.Models;
using NORLANIA.Stores;
using Xunit;

namespace Tests.Norlania
{
    // The settings window's system overview, built with the stores App registers. (The device
    // settings panels need MergedPrilano2, whose constructor calls WPF's BindingOperations, so they
    // cannot run under Mono.)
    public class SystemOverviewTests
    {
        [Fact]
        public void OverviewShowsWhatTheStoresHoldAndFollowsTheirChanges()
        {
            var bleStickStore = new BLEStickStore();
            var tester2Store = new Tester2Store();
            var overview = new OverviewSystemViewModel(bleStickStore, tester2Store, new ContextStore());
            var raised = new List<string>();
            overview.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            // The shown version is the assembly version of the assembly that holds the stores.
            Assert.Equal(typeof(ContextStore).Assembly.GetName().Version.ToString(), overview.SoftwareVersion);
            Assert.False(overview.IsBLEStickReady);
            // With no tester known yet, the serial shows "-" and the firmware shows "v1.0".
            Assert.Equal("-", overview.TesterSerialNumber);
            Assert.Equal("v1.0", overview.TesterFirmwareVersion);

            // The BLE stick is replaced as a whole object, and the overview has to follow the
            // replacement.
            bleStickStore.CurrentBLEStick = new BLEStick { init_ok = true, stm_version = new BarryVersion(2, 5), ble_version = new BarryVersion(1, 7) };
            // The tester is changed in place, so it is the Update call that tells the overview.
            tester2Store.CurrentTester2.SerialNumber = "T-0042";
            tester2Store.CurrentTester2.init_ok = true;
            tester2Store.Update();

            Assert.True(overview.IsBLEStickReady);
            Assert.Equal("v2.5", overview.BLEStickControllerVersion);
            Assert.Equal("v1.7", overview.BLEStickRadioVersion);
            Assert.True(overview.IsTesterReady);
            Assert.Equal("T-0042", overview.TesterSerialNumber);
            Assert.Contains(nameof(OverviewSystemViewModel.BLEStickControllerVersion), raised);
            Assert.Contains(nameof(OverviewSystemViewModel.TesterSerialNumber), raised);

            // A disposed page no longer follows the stores.
            overview.Dispose();
            raised.Clear();
            // Both stores raise changes here, and none of them may reach the disposed overview.
            bleStickStore.mark_as_disconnected();
            tester2Store.mark_as_disconnected();
            Assert.Empty(raised);
        }
    }
}
