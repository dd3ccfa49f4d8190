/*
 * Builds a single stream holding an owner picture followed by a startup image, and on Execute
 * sends a header with both sizes ahead of that stream. The owner part is zero-padded up to a
 * multiple of 256 bytes, so the image data starts on a 256-byte boundary. A missing part keeps
 * 0xFFFF as its size, and if both are missing the header is sent alone. Sizes of 9124 or more are
 * rejected in the constructor, before anything is sent.
 */
using System;

using System.Linq;
using NORLANIA.FileHandling;
using ResourceFiles;
using System.IO;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
    public class LoadStartupPictureDoubleCommand : ProtocolCommandBase
    {
        readonly byte[] _stream;
        readonly Prilano2 _barry = null;
        readonly SyvalixPicture _image;
        readonly SyvalixPicture _owner;
        readonly int _owner_size;
        readonly int _image_size;

        static readonly byte[] command = new byte[]
        {
            35, // command
            4, // len
            0, //size owner lo
            0, //size owner hi
            0, //size image lo
            0  //size image hi
        };

        public LoadStartupPictureDoubleCommand(Prilano2 barry, SyvalixImageInfo image_imginfo, SyvalixImageInfo owner_imginfo) 
        { 
            _barry = barry;
            _image = null;
            _owner = null;

            if (image_imginfo != null) {
                _image = image_imginfo.SyvalixPicture;
            }

            if (owner_imginfo != null) {
                _owner = owner_imginfo.SyvalixPicture;
            }

            // 0xFFFF marks an absent part, both in the header and in the size checks at the end of
            // the constructor.
            _owner_size = 0xFFFF;
            _image_size = 0xFFFF;

            using (var output_stream = new MemoryStream()) {
                var writer = new BinaryWriter(output_stream);

                if (_owner != null) {
                    _owner.write(writer);

                    // Rounds the owner size up to the next multiple of 256: a 300-byte owner gets
                    // 212 zero bytes and reports 512, while an owner of exactly 256 bytes gets
                    // none.
                    long padding_align = 256;
                    long owner_size = _owner.getSize();

                    //workaround for a device resetting CRC due to block read every 256 bytes..
                    //so if barry asks for the stream, we need data every block to avoid infinite stream timeouts
                    //pad with zeros so it fit's into block well
                    byte[] padding = new byte[((owner_size + padding_align - 1) / padding_align) * padding_align - owner_size];
                    writer.Write(padding);

                    _owner_size = (int) owner_size + padding.Length;
                }

                if (_image != null) {
                    _image.write(writer);
                    // Unlike the owner size, the image size comes straight from getSize and is not
                    // padded.
                    _image_size = _image.getSize();
                }

                writer.Flush();
                _stream = output_stream.ToArray();
            }

             // With neither picture the writer produced no bytes, so the stream is dropped and
             // Execute sends only the header.
             if (_stream.Length == 0) {
                _stream = null;
            }

            // 0xFFFF is excluded so an absent part never trips the limit; a 9000-byte owner pads
            // to 9216 and is rejected here.
            if (_owner_size >= 9124 && _owner_size != 0xFFFF) {
                throw new System.Exception("stream data bigger than allowed.");
            }

            if (_image_size >= 9124 && _image_size != 0xFFFF) {
                throw new System.Exception("stream data bigger than allowed.");
            }
        }

        public override void Execute()
        {
            // The header array is static and shared, so these four bytes are rewritten on every
            // call.
            command[2] = low(_owner_size);
            command[3] = hig(_owner_size);
            command[4] = low(_image_size);
            command[5] = hig(_image_size);

            if (_stream == null) {
                System.Console.WriteLine("WriteStreamCommand (No stream): SN" + _barry.SerialNumber + " / Cmd " + command.ToString());
                new WriteStreamCommand(_barry, command).Execute();
                return;
            }

            System.Console.WriteLine("WriteStreamCommand: SN" + _barry.SerialNumber + " / Cmd " + command.ToString() + " / Stream " + _stream?.ToString());
            new WriteStreamCommand(_barry, command, _stream).Execute();
        }

        /// <summary>
        /// Same byte split as the single-picture command: 512 gives 0 and 2.
        /// </summary>
        byte low(int int16bit) { return (byte)(int16bit & 0xFF); }
        byte hig(int int16bit) { return (byte)(int16bit / 256 & 0xFF); }
    }
}
