namespace NORLANIA.HID.Driver
{
    /// <summary>
    /// The HID driver of one Connection, in the form Connection and the connectors call it; the
    /// work is done by TaldaLia's HID_Driver_dot_NET.HIDDriver. Opens in shared mode.
    /// </summary>
    public class HIDDriver : HID_Driver_dot_NET.HIDDriver
    {
        public bool Connect(ushort vendorId, ushort productId, ushort usagePage)
        {
            return Connect(vendorId, productId, usagePage, false);
        }

        public byte[] Read(out int size)
        {
            uint length;
            byte[] data = Read(out length);
            size = (int)length;
            return data;
        }
    }
}
