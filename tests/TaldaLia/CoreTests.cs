using System;
using System.IO;
using TaldaLia;
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Predefines;
using Xunit;

namespace Tests.TaldaLia
{
    // TaldaLia's start (Setup.Init), the version rule that gates features and updates, and the
    // helper rules the commands and report files rest on.
    public class CoreTests
    {
        // Setup takes its folders from the common application data and documents folders and
        // offers no other root, so the test cannot point it at a temporary folder. Under Mono the
        // documents folder is empty and the user data folder lands in the working folder; what the
        // test creates is removed afterwards, a predefines file found there is put back.
        [Fact]
        public void InitCreatesFoldersConfigurationAndLoadsPredefinedLimitSets()
        {
            string appData = DirectoryHelper.GetCommonAppDataFolderPath() + "\\Prilano Maintenance Software";
            string userData = DirectoryHelper.GetCommonDocumentsFolderPath() + "\\Prilano Maintenance Software";
            string predefines = userData + "\\Predefines.pbp";
            // The prior state is recorded so the finally block only removes what this test
            // created.
            bool appDataExisted = Directory.Exists(appData);
            bool userDataExisted = Directory.Exists(userData);
            byte[] savedPredefines = File.Exists(predefines) ? File.ReadAllBytes(predefines) : null;
            try
            {
                // Init must start without a predefines file for the empty list checked below.
                if (savedPredefines != null)
                    File.Delete(predefines);
                Setup.Init();
                Assert.Equal(userData, Setup.UserDataFolderPath);
                Assert.Equal(predefines, Setup.PredefinesFilePath);
                Assert.True(Directory.Exists(userData));
                Assert.NotNull(Setup.Configuration);
                // Without a predefines file the list is empty, not null.
                Assert.Empty(Setup.LimitSetList);
                Assert.Equal(Setup.UserDataFolderPath + "\\TestReport", Setup.TestReportFolderPath);

                File.WriteAllText(predefines,
                    "<Predefines Version=\"7\">" +
                    "<LimitSet Model=\"PrilanoS\" HwVersion=\"12\" SwVersion=\"3.20\"><CurrentValueMax>100</CurrentValueMax></LimitSet>" +
                    "<LimitSet Model=\"PrilanoS\" HwVersion=\"12\" SwVersion=\"3.40\"><CurrentValueMax>120</CurrentValueMax><MinVoltageValueMin>-5</MinVoltageValueMin></LimitSet>" +
                    "</Predefines>");
                // A second Init reads the file written above.
                Setup.Init();

                LimitSetList limits = Setup.LimitSetList;
                Assert.Equal("7", limits.FileVersion.ToString());
                // Find picks the set with the highest SwVersion not above the device's: 3.50 takes
                // 3.40, 3.40 takes 3.40, 3.39 takes 3.20, 3.10 is below every set. A different
                // model or hardware version finds nothing.
                Assert.Equal(120, limits.Find(DeviceModel.PrilanoS, 12, 3, 50).CurrentValueMax);
                Assert.Equal(-5, limits.Find(DeviceModel.PrilanoS, 12, 3, 40).MinVoltageValueMin);
                Assert.Equal(100, limits.Find(DeviceModel.PrilanoS, 12, 3, 39).CurrentValueMax);
                Assert.Null(limits.Find(DeviceModel.PrilanoS, 12, 3, 10));
                Assert.Null(limits.Find(DeviceModel.PrilanoB, 12, 3, 50));
                Assert.Null(limits.Find(DeviceModel.PrilanoS, 11, 3, 50));
            }
            finally
            {
                // Deleted first so the saved bytes are written to a fresh file.
                File.Delete(predefines);
                if (savedPredefines != null)
                    File.WriteAllBytes(predefines, savedPredefines);
                if (!userDataExisted && Directory.Exists(userData))
                    Directory.Delete(userData, true);
                if (!appDataExisted && Directory.Exists(appData))
                    Directory.Delete(appData, true);
            }
        }

        [Fact]
        public void SwVersionOrdersByMajorThenMinorThenBuild()
        {
            SwVersion version = new SwVersion(3, 20, 820);
            // Equal counts as higher-or-equal. A higher minor beats any build, and a higher major
            // beats any minor.
            Assert.True(version.isHigherOrEqual(3, 20, 820));
            Assert.True(version.isHigherOrEqual(3, 19, 9999));
            Assert.True(version.isHigherOrEqual(2, 99, 9999));
            Assert.False(version.isHigherOrEqual(3, 20, 821));
            Assert.False(version.isHigherOrEqual(3, 21, 0));
            Assert.False(version.isHigherOrEqual(4, 0, 0));
        }

        [Fact]
        public void SwVersionCheckIgnoresTheBuildAndShowsTwoMinorDigits()
        {
            // Only major and minor are compared, so 4.0 passes a 3.64 check.
            Assert.True(new SwVersion(3, 40, 0).Check(3, 40));
            Assert.True(new SwVersion(4, 0, 0).Check(3, 64));
            Assert.False(new SwVersion(3, 39, 9999).Check(3, 40));
            // The minor is padded to two digits: 5 shows as 05.
            Assert.Equal("3.05", new SwVersion(3, 5).ToString());
            Assert.Equal("3.50.820", new SwVersion(3, 50, 820).ToExtendedString());
        }

        // Parameter ids go out little-endian (545 = 21 02 00 00), some values come back big-endian.
        [Fact]
        public void ByteArrayHelperReadsAndWritesBothByteOrdersAtAnOffset()
        {
            byte[] data = new byte[6];
            // 545 = 0x221, so 21 02 00 00 lands in bytes 1 to 4.
            ByteArrayHelper.WriteUInt32LittleEndian(545, data, 1);
            Assert.Equal(new byte[] { 0, 0x21, 0x02, 0, 0, 0 }, data);
            Assert.Equal(545u, ByteArrayHelper.ReadUInt32LittleEndian(data, 1));
            Assert.Equal((ushort)0x0221, ByteArrayHelper.ReadUInt16LittleEndian(data, 1));

            // 300 = 0x12C, so 00 00 01 2C overwrites bytes 2 to 5; the 0x21 at byte 1 stays. Bytes
            // 4 and 5 then read back as 300 in 16 bits.
            ByteArrayHelper.WriteUInt32BigEndian(300, data, 2);
            Assert.Equal(new byte[] { 0, 0x21, 0, 0, 0x01, 0x2C }, data);
            Assert.Equal(300u, ByteArrayHelper.ReadUInt32BigEndian(data, 2));
            Assert.Equal((ushort)300, ByteArrayHelper.ReadUInt16BigEndian(data, 4));
        }

        // The test report stores dates and times culture independent and reads back MinValue for
        // anything it cannot parse.
        [Fact]
        public void FixedDateAndTimeStringsRoundTripAndBadTextGivesMinValue()
        {
            DateTime moment = new DateTime(2030, 12, 1, 17, 5, 9);
            // The date string carries no time, so the result equals the date part only.
            Assert.Equal(moment.Date, DateTimeHelper.FixedStringToDate(DateTimeHelper.DateToFixedString(moment)));
            DateTime time = DateTimeHelper.StringToTime(DateTimeHelper.TimeToString(moment));
            Assert.Equal(new TimeSpan(17, 5, 9), time.TimeOfDay);
            // A dotted, culture-style date is not the fixed format and gives MinValue.
            Assert.Equal(DateTime.MinValue, DateTimeHelper.FixedStringToDate("01.12.2030"));
            Assert.Equal(DateTime.MinValue, DateTimeHelper.StringToTime(""));
        }

        // The update and picture transfers feed the CRC block by block.
        [Fact]
        public void Crc16OverBlocksEqualsCrcOverTheWholeData()
        {
            byte[] data = new byte[50];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(i * 7);

            CRC16 whole = new CRC16();
            whole.Update(data, 0, data.Length);
            CRC16 blocks = new CRC16();
            // Blocks of 22 bytes and a 6-byte remainder, as the transfers send them.
            blocks.Update(data, 0, 22);
            blocks.Update(data, 22, 22);
            blocks.Update(data, 44, 6);
            Assert.Equal(whole.Complete(), blocks.Complete());

            // A single changed bit must change the result.
            data[49] ^= 1;
            CRC16 changed = new CRC16();
            changed.Update(data, 0, data.Length);
            Assert.NotEqual(whole.Complete(), changed.Complete());
        }
    }
}
