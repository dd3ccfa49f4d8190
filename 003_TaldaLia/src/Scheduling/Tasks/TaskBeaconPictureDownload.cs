/*
 * Puts a startup picture onto a beacon and makes it the active startup image. ExecuteTask first
 * selects the default startup image. If a picture was given, ExecutePictureDownload then sends
 * header and data as one binary transfer: a start command with the total length, numbered 22-byte
 * data commands, and a finish command carrying a CRC16 over all bytes. Finally ExecuteTask selects
 * Image0.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;
using System;

namespace TaldaLia.Scheduling.Tasks
{
    /// <summary>
    /// Speichert das Startup-Bild in der Beacon
    /// </summary>
    class TaskBeaconPictureDownload : TaskBeacon
    {
        BeaconPicture picture;

        //aktuell geladenes Bild
        public BeaconPicture Picture { get { return picture; } }


        public TaskBeaconPictureDownload(Beacon target, BeaconPicture picture)
            :base(target)
        {
            this.picture = picture;
            this.Priority = TaskPriorities.Medium;
        }
        protected override Result ExecuteTask()
        {
            Result result;
            // Keeps the transfer result so that Image0 is still selected after a failed transfer.
            // That result is reported only once the selection has succeeded.
            Result picResult = Result.None;

            //Default-Bild laden
            CommandMeltafenMonSetStartupImage Cmd = new CommandMeltafenMonSetStartupImage(Target.MacAddr, CommandMeltafenMonSetStartupImage.StartupImages.Default);
            result = ExecuteCommand(Cmd);
            if (result != Result.Success) return result;

            // With no picture, the task only switches the beacon to the default image.
            if (picture == null) return Result.Success;

            //Download Startup-Bild
            picResult = ExecutePictureDownload();

            //Startup-Bild laden
            Cmd = new CommandMeltafenMonSetStartupImage(Target.MacAddr, CommandMeltafenMonSetStartupImage.StartupImages.Image0);
            result = ExecuteCommand(Cmd);
            // A failed Image0 selection takes precedence over the transfer result.
            if (result != Result.Success) return result;

            return picResult;
        }

        public override string ToString()
        {
            return MultiLang.ml.ml_string(474, "Download startup-picture") + " '" + Target.BeaconID + "' (" + this.ProgressPercent + "%)";
        }

        private Result ExecutePictureDownload()
        {
            Result result;

            // The transfer buffer is the header followed directly by the picture data. Its total
            // length is announced in the start command.
            byte[] data = new byte[picture.Header.Length + picture.Data.Length];
            Array.Copy(picture.Header, data, picture.Header.Length);
            Array.Copy(picture.Data, 0, data, picture.Header.Length, picture.Data.Length);


            //Start Update
            CommandBinaryStart CmdBinStart = new CommandBinaryStart(Target.MacAddr, CommandBinaryStart.ImageTypes.StartupImage, (uint)data.Length);
            result = ExecuteCommand(CmdBinStart, 100, 30); //Payload-Init braucht ca. 800ms (und Retries)
            if (result != Result.Success) return result;

            //Send data
            uint dataAddress = 0;
            byte dataNr = 0;
            CRC16 updater = new CRC16();

            while (dataAddress < data.Length)
            {
                // Each chunk is at most 22 bytes. For example, 50 bytes go out as chunks of 22, 22
                // and 6 with numbers 0, 1 and 2. The byte-typed number wraps to 0 after chunk 255.
                int el = (int)Math.Min(22, data.Length - dataAddress);
                CommandBinaryData CmdBinData = new CommandBinaryData(Target.MacAddr, dataNr, data, (int)dataAddress, el);
                result = ExecuteCommand(CmdBinData);
                if (result != Result.Success) return result;

                // The checksum takes in exactly the bytes of each acknowledged chunk, in sending
                // order. A failed chunk ends the task before the checksum is completed.
                updater.Update(data, (int)dataAddress, el);
                // Progress is reported with the chunk's start offset, so it stays below 100%
                // inside the loop.
                UpdateProgress((int)dataAddress, data.Length);

                dataAddress += 22;
                dataNr++;
            }


            //Update abschließen
            ushort crcValue = updater.Complete();
            CommandBinaryFinish CmdBinFinish = new CommandBinaryFinish(Target.MacAddr, crcValue);
            result = ExecuteCommand(CmdBinFinish);
            if (result != Result.Success) return result;


            return Result.Success;
        }

    }
}
