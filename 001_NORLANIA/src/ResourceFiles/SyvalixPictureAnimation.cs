/*
 * Holds a list of same-size frames and a byte-sized interval, and serializes them as a tag byte 1,
 * a one-byte width, a two-byte height, a frame count byte, an interval byte and then each frame's
 * packed data in order. The dimensions in the header, and those used by getSize, come from the
 * first frame, so each frame is expected to share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace ResourceFiles
{
    public class SyvalixPictureAnimation : SyvalixImageAbstract
    {
        List<Bitmap> frames = new List<Bitmap>();

        public override Bitmap Image
        {
            // With no frames this returns a new 1 by 1 bitmap each time, so Width and Height read
            // 1.
            get 
            {
                if (frames.Count > 0)
                    return frames[0];
                return new Bitmap(1,1);
            }
            set
            {
                // Assigning Image appends a frame rather than replacing the first one.
                frames.Add(value);
            }
        }

        public List<Bitmap> Frames
        {
            get { return frames; }
        }

        int interval;

        public int Interval
        {
            get { return interval; }
            set { interval = value; }
        }

        public SyvalixPictureAnimation()
        {
        }


        public override void read(BinaryReader r)
        {
            // Any existing frames are cleared, so reading replaces the animation rather than
            // adding to it.
            frames.Clear();
            if (r.ReadByte() != 1)
                throw new Exception("stream does not contain a animation image");
            int height = r.ReadByte();
            int width = r.ReadInt16();
            int fc = r.ReadByte();
            interval = r.ReadByte();

            // All frames share one byte length, computed from the header width (the first byte)
            // and height.
            int imgsize = getRawImageDataLength(height, width);
            for (int i = 0; i < fc; i++)
            {
                byte[] imgData = r.ReadBytes(imgsize);
                Bitmap img = parseImage(imgData, height, width);
                frames.Add(img);
            }
        }


        public override void write(BinaryWriter w)
        {
            w.Write((byte)1);
            w.Write((byte)(Width));
            w.Write((ushort)(Height));
            w.Write((byte)(frames.Count));
            w.Write((byte)(interval));
            foreach (Bitmap img in frames)
            {
                byte[] imgData = encodeImage(img);
                w.Write(imgData);
                w.Flush();
                // Logs each frame's encoded length and the stream position after it to the
                // console.
                Console.WriteLine("encoded image size= " + imgData.Length.ToString() + " pos=" + w.BaseStream.Position.ToString());
            }
        }

        public override ushort getSize()
        {
            // Computes 6 header bytes plus one frame's data length times the frame count. Three 64
            // by 16 frames give 6 + 128 * 3 = 390, and totals over 65535 throw OverflowException.
            return checked((ushort)(6 + getRawImageDataLength(Image.Width, Image.Height) * frames.Count));
        }


        public void assertAnim()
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
