using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HID_Driver_dot_NET;
using HidSharp;
using TaldaLia.HID;
using TaldaLia.Protocol;

namespace Tests.TaldaLia
{
    // Stands in for the dongle and the tester at the HID link: the HID driver gets a stream that
    // records each frame the protocol classes write and answers through a responder, whose reply
    // frames enter the receive path of UsartProtocol as the HID receive threads hand them on.
    internal sealed class FakeLink : IDisposable
    {
        /// <summary>
        /// Filled under a lock, since frames may be written from more than one thread.
        /// </summary>
        public readonly List<byte[]> Written = new List<byte[]>();
        /// <summary>
        /// A null reply stands for a device that stays silent.
        /// </summary>
        public Func<byte[], byte[]> Responder = request => null;

        public FakeLink()
        {
            // Both the dongle and the tester driver get a fake stream, so commands of either kind
            // reach OnWrite.
            Attach(HIDDriver.Instance());
            Attach(HIDDriver.InstanceTester());
            // Marks the dongle link as connected so commands send at all; Dispose clears it so
            // HidWrapperTests sees no link.
            HidWrapper.Instance().DeviceConnected = true;
            MeltafenMonProtocol.Instance();
            DongleCommandProtocol.Instance();
        }

        public void Dispose()
        {
            HidWrapper.Instance().DeviceConnected = false;
            HIDDriver.Instance().Close();
            HIDDriver.InstanceTester().Close();
        }

        public static void Receive(byte[] frame)
        {
            // OnReceiveHandler is private and reached by reflection. The length is cast to a byte,
            // so a reply must stay under 256 bytes.
            typeof(UsartProtocol).GetMethod("OnReceiveHandler", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(UsartProtocol.Instance(), new object[] { frame, (byte)0, (byte)frame.Length });
        }

        private void Attach(HIDDriver driver)
        {
            // Replaces the first private HidStream field; the driver is taken to hold exactly one.
            typeof(HIDDriver).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .First(f => f.FieldType == typeof(HidStream)).SetValue(driver, new Stream(new Device(), this));
            typeof(HIDDriver).GetProperty("DeviceConnected").SetValue(driver, true);
        }

        // Report ID in byte 0, the frame after it.
        private void OnWrite(byte[] report)
        {
            // The reply is delivered on the writing thread before Write returns.
            byte[] frame = report.Skip(1).ToArray();
            lock (Written)
                Written.Add(frame);
            byte[] reply = Responder(frame);
            if (reply != null)
                Receive(reply);
        }

        private class Device : HidDevice
        {
            /// <summary>
            /// One report ID byte plus 64 frame bytes.
            /// </summary>
            public override int GetMaxInputReportLength() { return 65; }
            public override int GetMaxOutputReportLength() { return 0; }
            public override int GetMaxFeatureReportLength() { return 0; }
            public override int ProductID { get { return 0; } }
            public override int ReleaseNumberBcd { get { return 0; } }
            public override int VendorID { get { return 0; } }
            public override string DevicePath { get { return "fake"; } }
            public override string GetFileSystemName() { return "fake"; }
            /// <summary>
            /// Never opened: the stream is injected by Attach.
            /// </summary>
            protected override DeviceStream OpenDeviceDirectly(OpenConfiguration configuration) { throw new NotSupportedException(); }
        }

        private class Stream : HidStream
        {
            private readonly FakeLink link;

            public Stream(HidDevice device, FakeLink link) : base(device) { this.link = link; }
            public override int ReadTimeout { get; set; }
            public override int WriteTimeout { get; set; }
            /// <summary>
            /// Reads always time out, so replies arrive only through Receive.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) { throw new TimeoutException(); }
            public override void Write(byte[] buffer, int offset, int count) { link.OnWrite(buffer.Skip(offset).Take(count).ToArray()); }
            public override void GetFeature(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
            public override void SetFeature(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
