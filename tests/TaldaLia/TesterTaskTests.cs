using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using HID_Driver_dot_NET;
using TaldaLia;
using TaldaLia.Device;
using TaldaLia.Predefines;
using TaldaLia.Protocol;
using TaldaLia.Scheduling;
using TaldaLia.Scheduling.Commands;
using TaldaLia.Scheduling.Tasks;
using TaldaLia.UserInterface;
using Xunit;
using NBVMON = TaldaLia.Protocol.MeltafenMonProtocol.NBVMON_COMMAND;

namespace Tests.TaldaLia
{
    // The tester's jobs: the firmware update that 001 starts, and a function test part measured by
    // the tester.
    [Collection("HID link")]
    public class TesterTaskTests
    {
        // With no tester on the bus the update reports failure, once, also to a finish assigned
        // after start_update has returned; close releases the tester link.
        [Fact]
        public void TesterUpdateWithoutTesterFinishesOnceWithFailure()
        {
            var service = new UpdateTesterService(WriteTup(64, 64));
            int calls = 0;
            bool success = true;
            var done = new ManualResetEventSlim();
            service.start_update();
            service.finish = ok => { success = ok; Interlocked.Increment(ref calls); done.Set(); };
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            using (new FakeLink())
            {
                // close lets go of the tester's HID handle (MeltafenControl closes it shortly after).
                service.close();
                Assert.True(SpinWait.SpinUntil(() => !HIDDriver.InstanceTester().DeviceConnected, 10000));
            }
            Assert.False(success);
            Assert.Equal(1, calls);
        }

        // The current part: the tester powers the beacon and measures its supply current, which
        // the result judges against the limit set.
        [Theory]
        [InlineData(900, true)]
        [InlineData(1300, false)]
        public void FunctionTestCurrentIsJudgedAgainstTheLimits(int current, bool passes)
        {
            Setup.Init();
            var result = new BeaconFunctionTestResult(new Dongle(), new Tester());
            result.actualLimits = new LimitSet { CurrentValueMin = 500, CurrentValueMax = 1200 };
            using (FakeLink link = new FakeLink())
            {
                link.Responder = request =>
                {
                    byte[] reply = new byte[28];
                    reply[0] = 1;
                    reply[1] = 20;
                    reply[2] = request[2];
                    if (request[2] == (byte)NBVMON.TC_READ_ADC_VALUE)
                        BitConverter.GetBytes((ushort)current).CopyTo(reply, 7);
                    return reply;
                };
                var task = new TaskBeaconFunctionTest(new Beacon(0x4D200001), TaskBeaconFunctionTest.Parts.Current, result);

                Assert.Equal(Result.Success, task.Execute(null, null));
                Assert.Equal((byte)NBVMON.TC_SET_DUT_VOLTAGE, link.Written[0][2]);
                Assert.Equal((byte)CommandMeltafenMonDutVoltage.VoltageLevels.Level_0E, link.Written[0][7]);
                Assert.Equal((byte)NBVMON.TC_READ_ADC_VALUE, link.Written[1][2]);
            }
            Assert.Equal(current, result.CurrentValue);
            Assert.Equal(passes ? BeaconFunctionTestResult.TestResults.Passed : BeaconFunctionTestResult.TestResults.Failed, result.Current);
        }

        // The light sensor part: the tester's ambient reading is judged against the environment
        // limits, and the beacon's free minus covered reading against the delta limits.
        [Fact]
        public void LightSensorJudgesTheTestersAmbientReadingAgainstTheEnvironmentLimits()
        {
            Setup.Init();
            var result = new BeaconFunctionTestResult(new Dongle(), new Tester());
            result.actualLimits = new LimitSet { LightSensorEnvironmentValueMin = 100, LightSensorEnvironmentValueMax = 500, LightSensorDeltaValueMin = 200, LightSensorDeltaValueMax = 2000 };
            result.LightSensorEnvironmentValue = 300;
            result.LightSensorFreeValue = 1000;
            result.LightSensorCoveredValue = 100;
            Assert.Equal(BeaconFunctionTestResult.TestResults.Passed, result.LightSensor);

            result.LightSensorEnvironmentValue = 600;
            result.LightSensorCoveredValue = 100;
            Assert.Equal(BeaconFunctionTestResult.TestResults.Failed, result.LightSensor);
        }

        // A plain tester image: the BUP header with the image size it claims, then the image.
        private static string WriteTup(uint imageSize, int imageBytes)
        {
            var header = new BeaconFirmware.BupHeaderT { nHardwareVersion = 1, nImageSize_0 = imageSize };
            int size = Marshal.SizeOf(header);
            byte[] bytes = new byte[size + imageBytes];
            IntPtr pointer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(header, pointer, false);
            Marshal.Copy(pointer, bytes, 0, size);
            Marshal.FreeHGlobal(pointer);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tup");
            File.WriteAllBytes(file, bytes);
            return file;
        }
    }
}
