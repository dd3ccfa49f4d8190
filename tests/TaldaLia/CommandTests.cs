using System;
using System.Linq;
using TaldaLia.Device;
using TaldaLia.Protocol;
using TaldaLia.Scheduling;
using TaldaLia.Scheduling.Commands;
using Xunit;
using NBVMON = TaldaLia.Protocol.MeltafenMonProtocol.NBVMON_COMMAND;

namespace Tests.TaldaLia
{
    // Commands through the protocol classes: the frame a command puts on the link, the reply a
    // device sends parsed into what the task reads, error replies, and no reply.
    [Collection("HID link")]
    public class CommandTests
    {
        /// <summary>
        /// Test MAC; it goes out high byte first inside the LLC part.
        /// </summary>
        private const uint Beacon = 0x4D200001;

        /// <summary>
        /// 8-byte USART header: 0xAA, the payload length, the protocol number; bytes 3 to 7 stay
        /// zero. For example, a 28-byte LLC payload gives a 36-byte frame with frame[1] = 28.
        /// </summary>
        private static byte[] Usart(byte protocol, byte[] payload)
        {
            byte[] frame = new byte[8 + payload.Length];
            frame[0] = 0xAA;
            frame[1] = (byte)payload.Length;
            frame[2] = protocol;
            payload.CopyTo(frame, 8);
            return frame;
        }

        /// <summary>
        /// Type byte, MAC big-endian, then data zero-padded to size bytes, carried as USART
        /// protocol 12. With size 23 the LLC part is 28 bytes.
        /// </summary>
        private static byte[] Llc(byte type, uint mac, byte[] data, int size)
        {
            byte[] llc = new byte[5 + size];
            llc[0] = type;
            llc[1] = (byte)(mac >> 24);
            llc[2] = (byte)(mac >> 16);
            llc[3] = (byte)(mac >> 8);
            llc[4] = (byte)mac;
            data.CopyTo(llc, 5);
            return Usart(12, llc);
        }

        // Length, command, 20 data bytes, XOR of the 22 bytes before it.
        private static byte[] MeltafenMon(NBVMON command, byte[] data, bool badChecksum = false)
        {
            // Fixed 23 bytes whatever the data length, so data may hold at most 20 bytes.
            byte[] frame = new byte[23];
            frame[0] = (byte)data.Length;
            frame[1] = (byte)command;
            data.CopyTo(frame, 2);
            // The checksum makes the XOR of all 23 bytes zero.
            for (int i = 0; i < 22; i++)
                frame[22] ^= frame[i];
            // Inverting every bit guarantees the checksum no longer matches.
            if (badChecksum)
                frame[22] ^= 0xFF;
            return frame;
        }

        private static byte[] FromBeacon(uint mac, NBVMON command, byte[] data, bool badChecksum = false)
        {
            // Type 0x00 marks a frame coming from a beacon; requests go out as 0x01 (see the
            // expected frame below).
            return Llc(0x00, mac, MeltafenMon(command, data, badChecksum), 23);
        }

        [Fact]
        public void BeaconParameterReadGoesOutAsLlcFrameAndItsReplyIsParsed()
        {
            using (FakeLink link = new FakeLink())
            {
                // The reply echoes parameter id 6 (6 0 0 0, little-endian) and then the value 1,
                // which reads as NorthAmerica.
                link.Responder = request => FromBeacon(Beacon, NBVMON.TC_PARAMETER_READ, new byte[] { 6, 0, 0, 0, 1 });
                CommandGetDeviceRegion command = new CommandGetDeviceRegion(Beacon);

                // Execute(timeout ms, retries).
                Assert.Equal(Result.Success, command.Execute(300, 2));
                Assert.Equal(BeaconInformation.DeviceRegion.NorthAmerica, command.Regions);
                // A matching reply on the first send means no resend.
                Assert.Single(link.Written);
                Assert.Equal(Llc(0x01, Beacon, MeltafenMon(NBVMON.TC_PARAMETER_READ, new byte[] { 6, 0, 0, 0 }), 23), link.Written[0]);
            }
        }

        [Fact]
        public void ErrorReplyEndsTheCommandWithErrorResponse()
        {
            using (FakeLink link = new FakeLink())
            {
                link.Responder = request => FromBeacon(Beacon, NBVMON.TC_ERROR, new byte[0]);
                Assert.Equal(Result.ErrorResponse, new CommandMeltafenMonGetBootloaderVersion(Beacon).Execute(300, 2));
                // An error reply is final: no resend, although two retries are allowed.
                Assert.Single(link.Written);
            }
        }

        // A frame with a bad checksum, from another device or answering another parameter is no
        // reply: the command sends again and then times out.
        [Fact]
        public void WithoutAMatchingReplyTheCommandRetriesThenTimesOut()
        {
            Func<byte[], byte[]>[] responders =
            {
                request => null,
                request => FromBeacon(Beacon, NBVMON.TC_PARAMETER_READ, new byte[] { 6, 0, 0, 0, 1 }, true),
                request => FromBeacon(Beacon + 1, NBVMON.TC_PARAMETER_READ, new byte[] { 6, 0, 0, 0, 1 }),
                request => FromBeacon(Beacon, NBVMON.TC_PARAMETER_READ, new byte[] { 4, 0, 0, 0, 1 }),
            };
            foreach (Func<byte[], byte[]> responder in responders)
            {
                using (FakeLink link = new FakeLink())
                {
                    link.Responder = responder;
                    DateTime start = DateTime.UtcNow;
                    // One send plus two retries, each waiting 100 ms, is about 300 ms; checking
                    // for 280 leaves slack for timer granularity.
                    Assert.Equal(Result.ErrorTimeout, new CommandGetDeviceRegion(Beacon).Execute(100, 2));
                    Assert.True(DateTime.UtcNow - start >= TimeSpan.FromMilliseconds(280));
                    Assert.Equal(3, link.Written.Count);
                }
            }
        }

        [Fact]
        public void DongleCommandFramesAndDeviceListReply()
        {
            using (FakeLink link = new FakeLink())
            {
                // Protocol 11 reply: the echoed command 2, a count of 2, then each MAC low byte
                // first (01 00 20 4D is 0x4D200001).
                link.Responder = request => Usart(11, new byte[] { 2, 0x01, 0x00, 0x20, 0x4D, 0x02, 0x00, 0x30, 0x4D });
                CommandDCMacAddr command = new CommandDCMacAddr();

                Assert.Equal(Result.Success, command.Execute(300, 0));
                Assert.Equal(new uint[] { 0x4D200001, 0x4D300002 }, command.MacAddrArray);
                Assert.Equal(Usart(11, new byte[] { 2 }), link.Written[0]);

                // A reply of 0 to the boot mode command counts as an error response, not a
                // timeout.
                link.Responder = request => Usart(11, new byte[] { 0 });
                Assert.Equal(Result.ErrorResponse, new CommandDCBootMode(DongleConfig.WlinkBootMode.DongleBootEnabled).Execute(300, 0));
                // Written[1]: both commands wrote through the same link.
                Assert.Equal(Usart(11, new byte[] { 14, (byte)DongleConfig.WlinkBootMode.DongleBootEnabled }), link.Written[1]);
            }
        }

        [Fact]
        public void UpgradeBlockIsAcknowledgedWithItsSequenceNumber()
        {
            byte[] image = Enumerable.Range(0, 30).Select(i => (byte)i).ToArray();
            // Sequence number, then 22 image bytes from offset 8 (image bytes 8 to 29), 23 bytes
            // in all.
            byte[] block = new byte[23];
            block[0] = 5;
            Array.Copy(image, 8, block, 1, 22);
            using (FakeLink link = new FakeLink())
            {
                // request[13] is the sequence number: 8 header bytes, the type byte and 4 MAC
                // bytes come before it.
                link.Responder = request => Llc(0xE5, Beacon, new byte[] { request[13] }, 23);
                Assert.Equal(Result.Success, new CommandUpgradeData(Beacon, 5, image, 8, 22).Execute(300, 0));
                Assert.Equal(Llc(0xE4, Beacon, block, 23), link.Written[0]);

                // An acknowledgement carrying the wrong sequence number (4 instead of 5) is
                // ignored, so with no retries the command times out.
                link.Responder = request => Llc(0xE5, Beacon, new byte[] { 4 }, 23);
                Assert.Equal(Result.ErrorTimeout, new CommandUpgradeData(Beacon, 5, image, 8, 22).Execute(100, 0));

                link.Responder = request => null;
                // The ping needs no reply: it succeeds although nothing answers within 100 ms.
                Assert.Equal(Result.Success, new CommandPing().Execute(100, 0));
                // Written[2] because the two upgrade commands wrote [0] and [1]. The ping is type
                // 0x02 to the broadcast MAC, with empty data.
                Assert.Equal(Llc(0x02, MeltafenMonProtocol.MacAddressBroadcast, new byte[0], 23), link.Written[2]);
            }
        }

        // The tester speaks MeltafenMon frames directly over its own HID link, starting with 1.
        [Fact]
        public void TesterDeviceInfoReportsTheFirmwareVersion()
        {
            using (FakeLink link = new FakeLink())
            {
                link.Responder = request =>
                {
                    // The tester reply has no USART header: byte 0 is 1, then length, command and
                    // data, so every MeltafenMon offset is shifted by one.
                    byte[] reply = new byte[28];
                    reply[0] = 1;
                    reply[1] = 20;
                    reply[2] = (byte)NBVMON.TC_DEVICE_INFO;
                    // The two data bytes become SWVersion major and minor.
                    reply[3] = 255;
                    reply[4] = 255;
                    return reply;
                };
                CommandDI command = new CommandDI(MeltafenMonProtocol.MacAddressTester);

                Assert.Equal(Result.Success, command.Execute(300, 0));
                Assert.Equal("255.255", command.SWVersion.Major + "." + command.SWVersion.Minor);
                // 1, then the 23-byte MeltafenMon frame; the last byte stays zero.
                byte[] request = new byte[25];
                request[0] = 1;
                MeltafenMon(NBVMON.TC_DEVICE_INFO, new byte[0]).CopyTo(request, 1);
                Assert.Equal(request, link.Written[0]);
            }
        }
    }
}
