/*
 * Wraps one FTDI device handle, found by its description string, and passes open, configure, read,
 * write, purge, reset and status calls to FtdiWrapper, returning each FT_STATUS unchanged. Open
 * must succeed before the other calls, because they all pass ftHandle, which is 0 until FT_OpenEx
 * fills it and goes back to 0 after Close.
 */
using System;

namespace TaldaLia.FTDI
{
  class FtdiDongle
  {
    private const string DEVICE_DESCRIPTION = "MELTAFEN Dongle";
    private const UInt32 OPEN_BY_DESCRIPTION = 2;
    private const UInt32 DEVICE_BAUDRATE = 115200;
    private const byte DEVICE_DATA_BITS = 8;
    private const byte DEVICE_STOP_BITS = 0;
    private const byte DEVICE_PARITY = 0;

    /// <summary>
    /// Filled by FT_OpenEx; 0 means not open, which lets Close skip FT_Close when it is called a
    /// second time.
    /// </summary>
    private UInt32 ftHandle;

    public FtdiDongle()
    {
      ftHandle = 0;
    }

    public FtdiWrapper.FT_STATUS Open()
    {
      FtdiWrapper.FT_STATUS retVal = FtdiWrapper.FT_STATUS.FT_OTHER_ERROR;
      unsafe
      {
        // The trailing \0 turns the ASCII bytes into a C string for FT_OpenEx, and the fixed block
        // pins the array while the native call reads it.
        byte[] descBytes = (new System.Text.ASCIIEncoding()).GetBytes(DEVICE_DESCRIPTION + "\0");
        fixed (byte* descriptorC = descBytes)
        {
          retVal = FtdiWrapper.FT_OpenEx(descriptorC, OPEN_BY_DESCRIPTION, ref ftHandle);
        }
      }

      // Each configuration step overwrites retVal, so the caller sees only the status of
      // FT_SetTimeouts: 115200 baud, 8 data bits, 1 stop bit, no parity, no flow control, 2 ms
      // latency and 100 ms read and write timeouts.
      if (retVal == FtdiWrapper.FT_STATUS.FT_OK)
      {
        retVal = FtdiWrapper.FT_SetBaudRate(ftHandle, DEVICE_BAUDRATE);
        retVal = FtdiWrapper.FT_SetDataCharacteristics(ftHandle, DEVICE_DATA_BITS, DEVICE_STOP_BITS, DEVICE_PARITY);
        retVal = FtdiWrapper.FT_SetFlowControl(ftHandle, 0, 0, 0);
        retVal = FtdiWrapper.FT_SetLatencyTimer(ftHandle, 2);
        retVal = FtdiWrapper.FT_SetTimeouts(ftHandle, 100, 100);
      }

      return retVal;
    }

    public FtdiWrapper.FT_STATUS Close()
    {
      FtdiWrapper.FT_STATUS retVal = FtdiWrapper.FT_STATUS.FT_OK;
      if (ftHandle != 0)
      {
        retVal = FtdiWrapper.FT_Close(ftHandle);
        ftHandle = 0;
      }
      return retVal;
    }

    public FtdiWrapper.FT_STATUS Write(Byte[] writeBuffer, UInt32 bytesToWrite)
    {
      UInt32 bytesWritten = 0;
      FtdiWrapper.FT_STATUS retVal;
      unsafe
      {
        fixed (Byte* data = writeBuffer)
        {
          retVal = FtdiWrapper.FT_Write(ftHandle, data, bytesToWrite, ref bytesWritten);
        }
      }
      return retVal;
    }

    public FtdiWrapper.FT_STATUS Read(Byte[] readBuffer, UInt32 bytesToRead, out UInt32 bytesRead)
    {
      bytesRead = 0;
      FtdiWrapper.FT_STATUS retVal;
      unsafe
      {
        fixed (Byte* data = readBuffer)
        {
          // Reads at most the smaller of bytesToRead and the buffer length, so a bytesToRead that
          // is too large cannot overrun readBuffer.
          retVal = FtdiWrapper.FT_Read(ftHandle, data, (UInt32)(Math.Min(readBuffer.Length, bytesToRead)), ref bytesRead);
        }
      }
      return retVal;
    }

    public FtdiWrapper.FT_STATUS SetBaudRate(UInt32 dwBaudRate)
    {
      return FtdiWrapper.FT_SetBaudRate(ftHandle, dwBaudRate);
    }

    public FtdiWrapper.FT_STATUS Purge(UInt32 dwMask)
    {
      return FtdiWrapper.FT_Purge(ftHandle, dwMask);
    }

    public FtdiWrapper.FT_STATUS Reset()
    {
      return FtdiWrapper.FT_ResetDevice(ftHandle);
    }

    public FtdiWrapper.FT_STATUS GetStatus(out UInt32 rxBytes, out UInt32 txBytes)
    {
      UInt32 awEventStatus = 0;
      UInt32 rxB = 0;
      UInt32 txB = 0;
      FtdiWrapper.FT_STATUS retVal = FtdiWrapper.FT_GetStatus(ftHandle, ref rxB, ref txB, ref awEventStatus);
      rxBytes = rxB;
      txBytes = txB;
      return retVal;
    }
  }
}
