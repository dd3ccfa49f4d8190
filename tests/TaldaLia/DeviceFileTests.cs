using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using TaldaLia.Device;
using Xunit;

namespace Tests.TaldaLia
{
    // The device list export to a spreadsheet and the loading of a plain firmware package.
    public class DeviceFileTests
    {
        [Fact]
        public void DeviceListExportHoldsOneRowPerBeaconBelowTheHeader()
        {
            var list = new BeaconList();
            var first = new Beacon(0x4D212345);
            first.Information.SerialNumber = "1000012345";
            var second = new Beacon(0x4D300042);
            second.Information.SerialNumber = "2000054321";
            list.Add(first);
            list.Add(second);
            string file = Path.GetTempFileName();
            try
            {
                Assert.True(list.WriteToFile(file, false, false, false, false, false));
                ISheet sheet;
                using (var stream = File.OpenRead(file))
                    sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                Assert.Equal("Serial number", sheet.GetRow(3).GetCell(0).StringCellValue);
                Assert.Equal(new[] { "1000012345", first.MacAddrString },
                    new[] { sheet.GetRow(4).GetCell(0).StringCellValue, sheet.GetRow(4).GetCell(1).StringCellValue });
                Assert.Equal(new[] { "2000054321", second.MacAddrString },
                    new[] { sheet.GetRow(5).GetCell(0).StringCellValue, sheet.GetRow(5).GetCell(1).StringCellValue });
                Assert.Null(sheet.GetRow(6));
            }
            finally
            {
                File.Delete(file);
            }
        }

        // A configuration's print page and .bcf file show the settings chosen and their menu flags.
        [Fact]
        public void ConfigurationPrintAndFileCarryTheChosenSettings()
        {
            var config = new BeaconConfig
            {
                SearchMode = BeaconConfig.SearchModes.ProSearch,
                AutoRevertToSendMode = BeaconConfig.AutoRevertToSend.On,
                ShowMenuAutoRevertToSend = true,
                ShowMenuGroupTest = false,
            };
            string page = config.GeneratePrintPage(BeaconConfig.DataSelectionSearchMode | BeaconConfig.DataSelectionAutoRevertToSendMode);
            const string onAndShown = "</font></td><td><font size=\"-1\">on</font></td><td><font size=\"-1\">Yes</font>";
            Assert.Contains("(SL)" + onAndShown, page);
            Assert.Contains("(RM)" + onAndShown, page);

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bcf");
            try
            {
                Assert.True(config.WriteToBcfFile(file, BeaconConfig.DataSelectionGroupTest));
                Assert.Equal("False", XDocument.Load(file).Descendants("GroupTestAdj").Single().Value);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // A .bup file: the bootloader header, then the image, whose first word is the file version.
        [Fact]
        public void PlainFirmwarePackageGivesModelFileVersionAndImage()
        {
            var header = new BeaconFirmware.BupHeaderT { nHardwareVersion = 3, nSoftwareVersion = 0x0102 };
            byte[] headerBytes = new byte[Marshal.SizeOf(typeof(BeaconFirmware.BupHeaderT))];
            GCHandle pin = GCHandle.Alloc(headerBytes, GCHandleType.Pinned);
            Marshal.StructureToPtr(header, pin.AddrOfPinnedObject(), false);
            pin.Free();
            byte[] image = { 0x07, 0x00, 0x00, 0x00, 0xAB, 0xCD };
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bup");
            File.WriteAllBytes(file, Combine(headerBytes, image));
            try
            {
                var firmware = new BeaconFirmware(file);
                Assert.Equal(DeviceModel.PrilanoB, firmware.Model);
                Assert.Equal(0x0102u, firmware.m_BupHeader.nSoftwareVersion);
                Assert.Equal(7u, firmware.FileVersion);
                Assert.Equal(image, firmware.FirmwareCodeData);
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static byte[] Combine(byte[] a, byte[] b)
        {
            byte[] all = new byte[a.Length + b.Length];
            a.CopyTo(all, 0);
            b.CopyTo(all, a.Length);
            return all;
        }
    }
}
