/*
 * Holds a single still image and serializes it as a tag byte 0, a one-byte width, a two-byte
 * height and then the packed column data. read fills image from that layout and write produces it.
 */
using System;
using System.IO;
using System.Drawing;

namespace ResourceFiles
{
    public class SyvalixPicture : SyvalixImageAbstract
    {
        protected Bitmap image = new Bitmap(1, 1);

        public override Bitmap Image
        {
            get { return image; }
            set
            {
                image = value;
            }
        }

        public SyvalixPicture()
        {
        }

        public override void read(BinaryReader r)
        {
            if (r.ReadByte() != 0)
                throw new Exception("stream does not contain a still image");
            int height = r.ReadByte();
            int width = r.ReadInt16();

            // The first byte, stored in the local height, is the width written by write, so it is
            // passed in the width position.
            int len = getRawImageDataLength(height, width);
            byte[] imgData = r.ReadBytes(len);
            image = parseImage(imgData, height, width);
        }

        public override void write(BinaryWriter w)
        {
            w.Write((byte)0);
            w.Write((byte)(Width));
            w.Write((ushort)(Height));
            w.Write(encodeImage(image));
        }


        /// <summary>
        /// Counts the 4 header bytes plus the pixel data, so a 100 by 20 image gives 4 + 300 = 304.
        /// checked throws OverflowException if the sum exceeds 65535.
        /// </summary>
        public override ushort getSize()
        {
            return checked((ushort)(4 + getRawImageDataLength(image.Width, image.Height)));
        }

        public void setImage(Bitmap image)
        {
            this.image = image;
        }

        public void clear()
        {
            image = new Bitmap(1, 1);
        }

        /** @throws Exception */
        public void assertPic()
        {
            if (Width > 255)
                throw new Exception("width is too big: " + Width.ToString());
            if (Height > 65535)
                throw new Exception("height is too big: " + Height.ToString());
            if (Size > 65535)
                throw new Exception("resource is too large" + Size.ToString());
        }
    }
}
