// Stand-in for HID_Driver_dot_NET.HIDDriver, the HID driver DLL that TaldaLia.HID.HidWrapper (and, through
// NORLANIA.HID.Driver.HIDDriver, the maintenance program) talks to the dongle and the tester through. It is
// not obtainable; this one hands on to HidSharp. Reports go out and come in with the report ID in byte 0.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using HidSharp;

namespace HID_Driver_dot_NET
{
    public class HIDDriver
    {
        private const int ReadTimeoutMs = 100;
        private static HIDDriver instance;
        private static HIDDriver instanceTester;
        private HidStream stream;
        private byte outputReportId;
        private int outputReportLength;
        private int inputReportLength;

        public bool DeviceConnected { get; private set; }

        public static HIDDriver Instance()
        {
            if (instance == null)
                instance = new HIDDriver();
            return instance;
        }

        public static HIDDriver InstanceTester()
        {
            if (instanceTester == null)
                instanceTester = new HIDDriver();
            return instanceTester;
        }

        /// <summary>
        /// Opens the first HID device with this vendor and product ID whose top-level usage page is
        /// usagePage (0: any page). False when none is attached or it cannot be opened.
        /// </summary>
        public bool Connect(ushort vendorId, ushort productId, ushort usagePage, bool openExclusive)
        {
            Close();
            foreach (HidDevice device in DeviceList.Local.GetHidDevices(vendorId, productId))
            {
                try
                {
                    var descriptor = device.GetReportDescriptor();
                    if (usagePage != 0 && !descriptor.DeviceItems.Any(item =>
                            item.Usages.GetAllValues().Any(usage => (usage >> 16) == usagePage)))
                        continue;
                    var config = new OpenConfiguration();
                    config.SetOption(OpenOption.Exclusive, openExclusive);
                    HidStream opened;
                    if (!device.TryOpen(config, out opened))
                        continue;
                    opened.ReadTimeout = ReadTimeoutMs;
                    stream = opened;
                    outputReportId = descriptor.OutputReports.Select(report => report.ReportID).FirstOrDefault();
                    outputReportLength = device.GetMaxOutputReportLength();
                    inputReportLength = device.GetMaxInputReportLength();
                    DeviceConnected = true;
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        public void Write(byte[] buffer)
        {
            Write(buffer, buffer.Length);
        }

        /// <summary>
        /// Sends the first size bytes of buffer as one output report: the report ID, then the data,
        /// padded with zeros to the device's report length.
        /// </summary>
        public void Write(byte[] buffer, int size)
        {
            HidStream current = stream;
            if (current == null)
                throw new IOException("HID device not connected");
            byte[] report = new byte[Math.Max(outputReportLength, size + 1)];
            report[0] = outputReportId;
            Array.Copy(buffer, 0, report, 1, size);
            current.Write(report);
        }

        /// <summary>
        /// Returns one input report (byte 0 = report ID) and its length, or length 0 when nothing
        /// arrived within the read timeout or the device is gone.
        /// </summary>
        public byte[] Read(out uint length)
        {
            length = 0;
            HidStream current = stream;
            byte[] report = new byte[Math.Max(inputReportLength, 1)];
            if (current == null)
            {
                Thread.Sleep(ReadTimeoutMs);
                return report;
            }
            try
            {
                length = (uint)current.Read(report, 0, report.Length);
            }
            catch (TimeoutException)
            {
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                if (current == stream)
                    Close();
            }
            return report;
        }

        public void Close()
        {
            DeviceConnected = false;
            HidStream current = stream;
            stream = null;
            if (current != null)
                current.Dispose();
        }
    }
}
