/*
 * Describes a USB message channel: it sends data under a protocol, keeps the last result, waits
 * for replies with optional callbacks, and sets or resets a pulse rule.
 */
using System;

namespace NORLANIA.HID
{
    public interface IProtocol
    {
        byte[] LastResult { get; }
        bool Send(Protocol.USB_PROTOCOL protocol, byte[] upperLayerData, int upperLayerDataLength);

        void SetPulseRule(Func<byte[], bool> value);
        void ResetPulseRule();

        void WaitForReceive(int timeout = 1000, Action<byte[]> callback = null);

        void WaitForReceive(Action<byte[]> callback);

    }
}
