/*
 * Serializes one startup picture into bytes when constructed, then on Execute sends a six-byte
 * header with two 16-bit size slots, followed by that data. The is_image flag chooses which slot
 * carries the data length, and the other slot is sent as zero. Without picture data the length is
 * sent as 0xFFFF and the header goes out with no stream.
 */
using System.Linq;
using NORLANIA.FileHandling;
using ResourceFiles;
using System.IO;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
    public class LoadStartupPictureCommand : ProtocolCommandBase
    {
        readonly bool _is_image;
        readonly byte[] _stream;
        readonly Prilano2 _barry = null;

        /// <summary>
        /// Static and shared by every instance, so Execute rewrites bytes 2 to 5 on each call and
        /// the header always reflects the latest call.
        /// </summary>
        static readonly byte[] command = new byte[]
        {
            35, // command
            4, // len
            0, //size owner lo
            0, //size owner hi
            0, //size image lo
            0  //size image hi
        };

        /// <summary>
        /// image must not be null. Its SyvalixPicture may be null, in which case the command is sent
        /// alone.
        /// </summary>
        public LoadStartupPictureCommand(Prilano2 barry, SyvalixImageInfo image, bool is_image) 
        { 

            _barry = barry;
            SyvalixPicture image_object = image.SyvalixPicture;
            _is_image = is_image;


            // assertPic runs before the picture is written, and the bytes captured here are
            // exactly what Execute later sends.
            if (image_object != null) {
                image_object.assertPic();
                using (var output_stream = new MemoryStream()) {
                    var writer = new BinaryWriter(output_stream);
                    image_object.write(writer);
                    writer.Flush();
                    _stream = output_stream.ToArray();
                }
            } else {
                _stream = null;
            }
        }

        public override void Execute()
        {
            // 0xFFFF stays as the length when the constructor captured no data.
            int image_size = 0xFFFF;
            if (_stream != null) {
                image_size = _stream.Length;
            }

            if (_is_image) {
                //picture
                command[2] = low(0);
                command[3] = hig(0);
                command[4] = low(image_size);
                command[5] = hig(image_size);
            } else {
                //owner
                command[2] = low(image_size);
                command[3] = hig(image_size);
                command[4] = low(0);
                command[5] = hig(0);
            }

            if (_stream == null) {
                new WriteStreamCommand(_barry, command).Execute();
                return;
            }

            new WriteStreamCommand(_barry, command, _stream).Execute();
        }

        /// <summary>
        /// Split a size into its low and high byte and keep only 16 bits: 300 gives 44 and 1,
        /// 0xFFFF gives 255 and 255, and larger values lose their upper bits.
        /// </summary>
        byte low(int int16bit) { return (byte)(int16bit & 0xFF); }
        byte hig(int int16bit) { return (byte)(int16bit / 256 & 0xFF); }
    }
}
