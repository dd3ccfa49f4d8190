using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using HidSharp;
using NORLANIA.HID;
using NORLANIA.HID.Commands;
using Xunit;

namespace Tests.Norlania
{
    // The test bench's job: a command goes out as a ProtocolTester frame through the connection and
    // the HID driver, and the bench's reply comes back through the receive thread to the waiting
    // command. A fake bench stands behind the driver's HID stream.
    public class TesterProtocolTests : IDisposable
    {
        private readonly FakeBench _bench = new FakeBench();
        private readonly Connection _connection;

        public TesterProtocolTests()
        {
            _connection = new Connection(_bench);
            _connection.connect();
            var protocol = new ProtocolTester(_connection);
            protocol.init();
            typeof(ProtocolTester).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, protocol);
        }

        public void Dispose() => _connection.close();

        // A reply frame as the bench sends it: 0x01, length, then the payload the commands read.
        private static byte[] Reply(params byte[] payload)
        {
            var frame = new byte[payload.Length + 7];
            frame[0] = 0x01;
            frame[1] = (byte)(payload.Length - 1);
            payload.CopyTo(frame, 2);
            return frame;
        }

        [Fact]
        public void AdcReadSendsItsSourceAndGivesTheValueTheBenchReplies()
        {
            var payload = new byte[21];
            payload[0] = 0x12;
            payload[5] = 0x2C;
            payload[6] = 0x01;
            _bench.Answer = frame => frame[3] == 0x12 ? new[] { Reply(payload) } : new byte[0][];

            ushort value = new ReadAdcValueCommand(Tester2Adc.SUPPLY_VOLTAGE).Read();

            Assert.Equal(300, value);
            // One report: report ID 0, then SOH, length 5 and the six command bytes, the source last.
            byte[] sent = _bench.Written.Single();
            Assert.Equal(new byte[] { 0x00, 0x01, 0x05, 0x12, 0, 0, 0, 0, 9 }, sent.Take(9));
            byte lrc = 0;
            for (int i = 2; i < 24; i++)
                lrc ^= sent[i];
            Assert.Equal(lrc, sent[24]);
        }

        [Fact]
        public void VersionReplySplitOverTwoReportsGivesTheBenchsVersionAndHardwareIndex()
        {
            var payload = new byte[21];
            payload[0] = 0x3e;
            payload[1] = 3;
            "0140".Select(c => (byte)c).ToArray().CopyTo(payload, 5);
            "1494".Select(c => (byte)c).ToArray().CopyTo(payload, 17);
            byte[] reply = Reply(payload);
            _bench.Answer = frame => new[] { reply.Take(10).ToArray(), reply.Skip(10).ToArray() };

            var command = new ReadVersionInfoTesterCommand();
            command.Execute();

            Assert.Equal("v1.40 (r1494)", command.version.ToString());
            Assert.Equal(3, command.hwindex);
        }

        // Frames of different lengths can share one report; each is cut at its own length.
        [Fact]
        public void ShortReplyBehindALongerFrameInTheSameReportIsRead()
        {
            var other = new byte[21];
            other[0] = 0x3e;
            byte[] adc = { 0x12, 0, 0, 0, 0, 0x2C, 0x01 };
            _bench.Answer = frame => new[] { Reply(other).Concat(Reply(adc)).ToArray() };

            Assert.Equal(300, new ReadAdcValueCommand(Tester2Adc.SUPPLY_VOLTAGE).Read());
        }

        // A failed self-test is answered with a nonzero status and reads as false.
        [Fact]
        public void FailedSelfTestReadsAsFalse()
        {
            var payload = new byte[21];
            payload[0] = 0x48;
            payload[6] = 2;
            _bench.Answer = frame => new[] { Reply(payload) };

            Assert.False(new SelfTestTesterCommand().Read());
        }

        // Connecting again right after a close, as a reconnect does, gives a link that still reads.
        [Fact]
        public void ConnectRightAfterCloseStillReceivesTheBenchsReplies()
        {
            var payload = new byte[21];
            payload[0] = 0x12;
            payload[5] = 0x2C;
            payload[6] = 0x01;
            _bench.Answer = frame => new[] { Reply(payload) };

            _connection.close();
            _connection.connect();
            Thread.Sleep(300);

            Assert.Equal(300, new ReadAdcValueCommand(Tester2Adc.SUPPLY_VOLTAGE).Read());
        }

        // Opens no device: connecting hands the driver a HID stream on which the bench answers.
        private class FakeBench : NORLANIA.HID.IConnector
        {
            public Func<byte[], byte[][]> Answer = frame => new byte[0][];
            public readonly List<byte[]> Written = new List<byte[]>();
            private readonly BlockingCollection<byte[]> _reports = new BlockingCollection<byte[]>();

            public bool connect(NORLANIA.HID.Driver.HIDDriver driver)
            {
                Type type = typeof(HID_Driver_dot_NET.HIDDriver);
                type.GetField("stream", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(driver, new Stream(this));
                type.GetField("inputReportLength", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(driver, 65);
                type.GetField("outputReportLength", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(driver, 65);
                return true;
            }

            private class Stream : HidStream
            {
                private readonly FakeBench _bench;

                public Stream(FakeBench bench) : base(new Device()) { _bench = bench; }

                public override int ReadTimeout { get; set; } = 100;
                public override int WriteTimeout { get; set; }
                public override void GetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();
                public override void SetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();

                public override int Read(byte[] buffer, int offset, int count)
                {
                    if (!_bench._reports.TryTake(out byte[] report, ReadTimeout))
                        throw new TimeoutException();
                    report.CopyTo(buffer, offset + 1);
                    return report.Length + 1;
                }

                // The bench answers after a short delay, as a device does.
                public override void Write(byte[] buffer, int offset, int count)
                {
                    byte[] report = buffer.Skip(offset).Take(count).ToArray();
                    lock (_bench.Written)
                        _bench.Written.Add(report);
                    byte[][] answer = _bench.Answer(report);
                    Task.Delay(50).ContinueWith(t => { foreach (byte[] r in answer) _bench._reports.Add(r); });
                }
            }

            private class Device : HidDevice
            {
                public override int GetMaxInputReportLength() => 65;
                public override int GetMaxOutputReportLength() => 65;
                public override int GetMaxFeatureReportLength() => 0;
                public override int ProductID => 0x0006;
                public override int ReleaseNumberBcd => 0;
                public override int VendorID => 0x1FC5;
                public override string DevicePath => "bench";
                public override string GetFileSystemName() => "bench";
                public override string GetFriendlyName() => "bench";
                protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig) => throw new NotSupportedException();
            }
        }
    }
}
