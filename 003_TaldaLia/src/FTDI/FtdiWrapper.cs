using System;
using System.Runtime.InteropServices;

namespace TaldaLia.FTDI
{
  /// <summary>
  /// Binding to FTDI's D2XX driver library (ftd2xx). Handles are 32 bit, as FtdiDongle keeps them.
  /// </summary>
  static unsafe class FtdiWrapper
  {
    /// <summary>
    /// Only the file name is given, so the platform's normal library search finds the DLL.
    /// </summary>
    private const string D2XX = "ftd2xx.dll";

    /// <summary>
    /// The members after FT_OK take consecutive numbers from 0. These numbers must match the
    /// driver's status codes, so inserting or reordering a member misreads every status.
    /// </summary>
    public enum FT_STATUS : uint
    {
      FT_OK = 0,
      FT_INVALID_HANDLE,
      FT_DEVICE_NOT_FOUND,
      FT_DEVICE_NOT_OPENED,
      FT_IO_ERROR,
      FT_INSUFFICIENT_RESOURCES,
      FT_INVALID_PARAMETER,
      FT_INVALID_BAUD_RATE,
      FT_DEVICE_NOT_OPENED_FOR_ERASE,
      FT_DEVICE_NOT_OPENED_FOR_WRITE,
      FT_FAILED_TO_WRITE_DEVICE,
      FT_EEPROM_READ_FAILED,
      FT_EEPROM_WRITE_FAILED,
      FT_EEPROM_ERASE_FAILED,
      FT_EEPROM_NOT_PRESENT,
      FT_EEPROM_NOT_PROGRAMMED,
      FT_INVALID_ARGS,
      FT_NOT_SUPPORTED,
      FT_OTHER_ERROR
    }

    /// <summary>
    /// Without the driver library installed no device can be found: FT_DEVICE_NOT_FOUND.
    /// </summary>
    public static FT_STATUS FT_OpenEx(byte* arg, UInt32 flags, ref UInt32 handle)
    {
      try
      {
        return OpenEx(arg, flags, ref handle);
      }
      catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
      {
        return FT_STATUS.FT_DEVICE_NOT_FOUND;
      }
    }

    /// <summary>
    /// This import is private so that every open goes through FT_OpenEx and gets the mapped status.
    /// </summary>
    [DllImport(D2XX, EntryPoint = "FT_OpenEx")]
    private static extern FT_STATUS OpenEx(byte* arg, UInt32 flags, ref UInt32 handle);

    [DllImport(D2XX)]
    public static extern FT_STATUS FT_Close(UInt32 handle);

    [DllImport(D2XX)]
    public static extern FT_STATUS FT_SetBaudRate(UInt32 handle, UInt32 baudRate);

    [DllImport(D2XX)]
    public static extern FT_STATUS FT_SetDataCharacteristics(UInt32 handle, byte wordLength, byte stopBits, byte parity);

    [DllImport(D2XX)]
    public static extern FT_STATUS FT_SetFlowControl(UInt32 handle, UInt16 flowControl, byte xon, byte xoff);

    [DllImport(D2XX)]
    public static extern FT_STATUS FT_SetLatencyTimer(UInt32 handle, byte latency);

    [DllImport(D2XX)]
    public static extern FT_STATUS FT_SetTimeouts(UInt32 handle, UInt32 readTimeout, UInt32 writeTimeout);

    /// <summary>
    /// The buffer must stay pinned, for example with fixed, for the whole call. The byte count must
    /// not exceed the buffer.
    /// </summary>
    [DllImport(D2XX)]
    public static extern FT_STATUS FT_Write(UInt32 handle, byte* buffer, UInt32 bytesToWrite, ref UInt32 bytesWritten);

    /// <summary>
    /// bytesReturned can be less than bytesToRead when the read timeout from FT_SetTimeouts runs
    /// out.
    /// </summary>
    [DllImport(D2XX)]
    public static extern FT_STATUS FT_Read(UInt32 handle, byte* buffer, UInt32 bytesToRead, ref UInt32 bytesReturned);

    [DllImport(D2XX)]
    public static extern FT_STATUS FT_Purge(UInt32 handle, UInt32 mask);

    [DllImport(D2XX)]
    public static extern FT_STATUS FT_ResetDevice(UInt32 handle);

    [DllImport(D2XX)]
    public static extern FT_STATUS FT_GetStatus(UInt32 handle, ref UInt32 rxBytes, ref UInt32 txBytes, ref UInt32 eventStatus);
  }
}
