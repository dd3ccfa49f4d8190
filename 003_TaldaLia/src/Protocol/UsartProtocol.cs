/*
 * Frames payloads with an 8-byte USART header for sending, and reassembles bytes from the FTDI
 * driver and the HID device into whole frames that it dispatches by protocol byte to the LLC,
 * dongle and monitor events; other protocol values are only logged. Both receive sources feed one
 * handler, which appends to a single 1024-byte buffer under a lock and then takes out as many
 * complete frames as the buffer holds. Frames start with 0xAA, or with 1 for frames from the
 * tester, which go to ReceiveLlcCommandEventTester. Sending prefers the HID device when it is
 * connected and otherwise uses the FTDI driver, while tester sends go straight to the HID tester
 * device with no header.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;

using TaldaLia.FTDI;
using TaldaLia.Auxiliary;
using TaldaLia.HID;

namespace TaldaLia.Protocol
{
  class UsartProtocol
  {
    #region ReceivedDataDelegate
    public delegate void ReceivedDongleCommandDelegate(UInt32 timeStamp, byte[] data, byte offset, byte length);
    public event ReceivedDongleCommandDelegate ReceiveDongleCommandEvent;
    public delegate void ReceiveLlcCommandDelegate(UInt32 timeStamp, byte[] data, byte offset, byte length);
    public event ReceiveLlcCommandDelegate ReceiveLlcCommandEvent;
    public event ReceiveLlcCommandDelegate ReceiveLlcCommandEventTester;
    public delegate void ReceivedMeltafenMonCommandDelegate(UInt32 timeStamp, byte[] data, byte offset, byte length);
    public event ReceivedMeltafenMonCommandDelegate ReceiveMeltafenMonCommandEvent;
    #endregion

    #region Constants
    private const int USART_RECEIVE_BUFFER_SIZE = 1024;

    /// <summary>
    /// Header layout: byte 0 is the start byte 0xAA, byte 1 the payload length (0 to 255), byte 2
    /// the protocol, byte 3 the pad, bytes 4 to 7 a little-endian timestamp, and the payload starts
    /// at byte 8.
    /// </summary>
    private const byte USART_SOH = 0xAA;
    private const byte USART_SOH_POSITION = 0;

    public const byte USART_HEADER_SIZE = 8;

    private const byte USART_SIZE_POSITION = 1;

    private const byte USART_PROTOCOL_POSTION = 2;
    internal enum USART_PROTOCOL
    {
      USART_PROTOCOL_ALIVE = 8,
      USART_PROTOCOL_SNIFFER = 9,
      USART_PROTOCOL_NBVMON = 10,
      USART_PROTOCOL_DONGLE = 11,
      USART_PROTOCOL_LLC = 12
    }
    private const byte PAD_BYTE = 0x00;

    private const byte USART_PAD_POSITION = 3;

    private const byte TIMESTAMP_START_POSTION = 4;
    private const byte USART_DATA_START_POSITION = 8;
    #endregion 

    #region FieldVariables
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    static UsartProtocol uniqueInstance = null;

    /// <summary>
    /// Reassembly buffer shared by both receive sources. receiveBufferIndex counts the valid bytes
    /// at its front, and parsing always starts at index 0.
    /// </summary>
    private byte[] receiveBufferData;
    private int receiveBufferIndex;
    /// <summary>
    /// Never written by this class, so the timestamp field of every frame sent keeps the array's
    /// initial zeros.
    /// </summary>
    private byte[] dummyTimestamp = new byte[4];
    private HidWrapper hidInstance;
    #endregion

    #region Properties
    public HidWrapper HidInstance { get => hidInstance; set => hidInstance = value; }
    #endregion

    #region PublicMethods
    public static UsartProtocol Instance()
    {
        if (uniqueInstance == null)
            uniqueInstance = new UsartProtocol();
        return uniqueInstance;
    }

    public UsartProtocol()
    {
      ResetReceiveBuffer();
      #region Connect ReceiveHandler
      // Both sources are wired to the same handler, so bytes from FTDI and from HID land in one
      // buffer.
      FtdiDriver.Instance().ReceiveEvent += new FtdiDriver.ReceiveDelegate(OnReceiveHandler);
      HidWrapper.Instance().DataReceived += new HidWrapper.dataReceivedEvent(OnReceiveHandler);
      HidInstance = HidWrapper.Instance();
      #endregion
    }

    public bool Send(ref FtdiDriver driver, USART_PROTOCOL protocol, byte[] upperLayerData, byte upperLayerDataLength,
                     bool tester)
    {
      // The buffer is sized from upperLayerDataLength, and only that many bytes of upperLayerData
      // are copied; Array.Copy throws if the array is shorter than that.
      byte[] usartBuffer = new byte[USART_HEADER_SIZE + upperLayerDataLength];
      if (!tester)
      {
        usartBuffer[USART_SOH_POSITION] = USART_SOH;
        usartBuffer[USART_SIZE_POSITION] = upperLayerDataLength;
        usartBuffer[USART_PROTOCOL_POSTION] = (byte)protocol;
        usartBuffer[USART_PAD_POSITION] = PAD_BYTE;
        dummyTimestamp.CopyTo(usartBuffer, TIMESTAMP_START_POSTION);
        Array.Copy(upperLayerData, 0, usartBuffer, USART_DATA_START_POSITION, upperLayerDataLength);
      }
      if (tester)
      {
        // Tester data skips the USART header: upperLayerData is written whole to the HID tester
        // device and upperLayerDataLength is not used. A missing device or any exception returns
        // false.
        if (HidInstance.HidDriverInstanceTester.DeviceConnected)
          try
          {
            HidInstance.WriteTester(upperLayerData);
            return true;
          }
          catch { 
            return false;
          }
        else
          return false;
      }
      else
      {
        // HID is used when connected; otherwise the frame goes out through the FTDI driver passed
        // in, and that driver's Send result is returned.
        if (HidInstance.DeviceConnected)
          try
          {
            HidInstance.Write(usartBuffer);
            return true;
          }
          catch
          {
            return false;
          }
        else
          return driver.Send(usartBuffer, (UInt32)usartBuffer.Length);
      }
    }
    #endregion

    #region PrivateMethods
    private void ResetReceiveBuffer()
    {
      receiveBufferData = new byte[USART_RECEIVE_BUFFER_SIZE];
      receiveBufferIndex = 0;
    }

    private void OnReceiveHandler(byte[] data, byte offset, byte length)
    {
      UInt32 timeStamp = 0;
      // Locking this serialises the FTDI and HID callbacks; event subscribers also run inside the
      // lock.
      lock (this)
      {
        // Overflow throws before any copy, leaving the buffered bytes and index unchanged.
        // Example: 1020 bytes buffered plus 10 new bytes exceeds 1024.
        if (receiveBufferIndex + length > receiveBufferData.Length)
        {
          throw new Exception("USART: Receive Buffer Overflow!");
        }
        Array.Copy(data, offset, receiveBufferData, receiveBufferIndex, length);
        receiveBufferIndex += length;
        bool dispatched;
        do
        {
          dispatched = false;
          // With fewer than 8 bytes buffered, the handler waits for more data; not even the start
          // byte is checked yet.
          if (receiveBufferIndex >= USART_HEADER_SIZE)
          {
            if (receiveBufferData[USART_SOH_POSITION] == USART_SOH)
            {
              // Example: a length byte of 22 gives a messageSize of 30. With 40 bytes buffered,
              // the frame is dispatched, the trailing 10 bytes move to the front, and the loop
              // runs again on them.
              int messageSize = USART_HEADER_SIZE + receiveBufferData[USART_SIZE_POSITION];
              if (receiveBufferIndex >= messageSize)
              {
                timeStamp = ByteArrayHelper.ReadUInt32LittleEndian(receiveBufferData, TIMESTAMP_START_POSTION);
                // Subscribers receive the shared buffer itself at offset 8. Its contents are
                // shifted after they return, so they must copy whatever they need before
                // returning.
                switch (receiveBufferData[USART_PROTOCOL_POSTION])
                {
                  case (byte)USART_PROTOCOL.USART_PROTOCOL_LLC: // NBVLLC
                    if (ReceiveLlcCommandEvent!=null)
                      ReceiveLlcCommandEvent(timeStamp, receiveBufferData, USART_DATA_START_POSITION,
                                              receiveBufferData[USART_SIZE_POSITION]);
                    break;

                  case (byte)USART_PROTOCOL.USART_PROTOCOL_DONGLE: //NBVMON-Dongle
                    if (ReceiveDongleCommandEvent != null)
                      ReceiveDongleCommandEvent(timeStamp, receiveBufferData, USART_DATA_START_POSITION,
                                                receiveBufferData[USART_SIZE_POSITION]);
                    break;

                  case (byte)USART_PROTOCOL.USART_PROTOCOL_NBVMON: //NBVMON
                    if (ReceiveMeltafenMonCommandEvent!=null)
                      ReceiveMeltafenMonCommandEvent(timeStamp, receiveBufferData, USART_DATA_START_POSITION,
                                                receiveBufferData[USART_SIZE_POSITION]);
                    break;

                  case (byte)USART_PROTOCOL.USART_PROTOCOL_SNIFFER: //NBVSNIFFER
                    log.Info("Protocol " + receiveBufferData[USART_PROTOCOL_POSTION].ToString() + " not yet supported, UsartProtocol.OnReceiveEvent()");
                    break;
                  case (byte)USART_PROTOCOL.USART_PROTOCOL_ALIVE: //KEEPALIVE
                    log.Info("Protocol " + receiveBufferData[USART_PROTOCOL_POSTION].ToString() + " not yet supported, UsartProtocol.OnReceiveEvent()");
                    break;
                  default:
                    log.Info("Protocol " + receiveBufferData[USART_PROTOCOL_POSTION].ToString() + " not yet supported, UsartProtocol.OnReceiveEvent()");
                    break;
                }
                if (receiveBufferIndex > messageSize)
                {
                  for (int i = 0; i < receiveBufferIndex - messageSize; i++)
                  {
                    receiveBufferData[i] = receiveBufferData[messageSize + i];
                  }
                  receiveBufferIndex -= messageSize;
                }
                else
                {
                  receiveBufferIndex = 0;
                }
                // Set only after a whole frame has been consumed, so the loop stops once the
                // remaining bytes form no complete frame.
                dispatched = true;
              }
            }
            else if (receiveBufferData[USART_SOH_POSITION] == 1) // PC - Tester
            {
              int messageSize = USART_HEADER_SIZE + receiveBufferData[USART_SIZE_POSITION];
              if (receiveBufferIndex >= messageSize)
              {
                // Tester frames read their timestamp from bytes 3 to 6, not from bytes 4 to 7.
                timeStamp = ByteArrayHelper.ReadUInt32LittleEndian(receiveBufferData, USART_SIZE_POSITION + 2);
                if (ReceiveLlcCommandEventTester != null)
                  ReceiveLlcCommandEventTester(timeStamp, receiveBufferData, USART_DATA_START_POSITION,
                                              receiveBufferData[USART_SIZE_POSITION]);

                if (receiveBufferIndex > messageSize)
                {
                  for (int i = 0; i < receiveBufferIndex - messageSize; i++)
                  {
                    receiveBufferData[i] = receiveBufferData[messageSize + i];
                  }
                  receiveBufferIndex -= messageSize;
                }
                else
                {
                  receiveBufferIndex = 0;
                }
                dispatched = true;
              }
            }
            else
            {
              // Any other start byte discards everything buffered, including bytes that may begin
              // a later valid frame, and ends the loop.
              ResetReceiveBuffer();
            }
          }
        }
        while (dispatched);
      }
    }
    #endregion
  }
}
