/*
 * Converts between bitmaps and a packed one-bit-per-pixel format stored column by column, and
 * gives picture and animation resources shared file and byte-array read and write helpers.
 * Subclasses supply the Image bitmap, read and write. They use parseImage and
 * getRawImageDataLength when decoding and encodeImage when writing. The readRaw and writeRaw
 * methods only wrap a stream around those calls.
 */
using System;
using System.IO;
using System.Drawing;

namespace ResourceFiles
{
    public abstract class SyvalixImageAbstract : SyvalixResourceImgVoiceTextBlock
    {
        private String name = "";

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public abstract Bitmap Image
        {
            get;
            set;
        }

        /// <summary>
        /// Width and Height come from whatever the subclass returns as Image, so they follow any
        /// change to the bitmap.
        /// </summary>
        public int Width
        {
            get
            {
                return Image.Width;
            }
        }

        public int Height
        {
            get
            {
                return Image.Height;
            }
        }

        public abstract void read(BinaryReader w);


        /// <summary>
        /// decodes the raw 1bit column data into a black and white image
        /// </summary>
        public Bitmap parseImage(byte[] bytes, int width, int height)
        {
            Bitmap bmp = new Bitmap(width, height);
            // Each column takes ceil(height/8) bytes; for height 10 that is 2 bytes, and the last
            // 6 bits of the second byte are unused.
            int rawWidth = height / 8;
            if (height % 8 != 0)
                rawWidth++;

            for (int x = 0; x < bmp.Width; x++)
            {
                int bitCounter = 0;
                for (int y = 0; y < bmp.Height; y++)
                {
                    // current rawbite
                    byte a = bytes[x * rawWidth + y / 8];
                    // The most significant bit is the top pixel of each group of eight, and a set
                    // bit means black. For example, with rawWidth 2, pixel (3, 9) reads bytes[7]
                    // and shifts it right by 6. bitCounter tracks y modulo 8 and restarts with
                    // each column.
                    bmp.SetPixel(x, y, ((a >> (7 - bitCounter)) & 1) > 0 ? Color.Black : Color.White);
                    bitCounter++;
                    if (bitCounter >= 8)
                        bitCounter = 0;
                }
            }
            return bmp;
        }

        /// <summary>
        /// returns how many bytes the raw img data takes 
        /// </summary>
        public int getRawImageDataLength(int width, int height)
        {
            // Gives width times ceil(height/8), so a 20 by 10 image needs 20 * 2 = 40 bytes.
            if (height % 8 == 0)
                height /= 8;
            else
                height = height / 8 + 1;
            return width * height;
        }

        public byte[] encodeImage(Bitmap image)
        {
            byte[] res = new byte[getRawImageDataLength(image.Width, image.Height)];
            int currElem = 0; // Element in res[]
            int bitCounter;
            int currRaw = 0; // raw byte

            for (int x = 0; x < image.Width; x++)
            {
                bitCounter = 0;
                currRaw = 0;
                for (int y = 0; y < image.Height; y++)
                {
                    currRaw <<= 1;
                    // Pixels darker than half brightness become set bits (black), so colour or
                    // grey images are reduced to a threshold.
                    if (image.GetPixel(x, y).GetBrightness() < 0.5F)
                    {
                        currRaw |= 1;
                    }
                    bitCounter++;
                    if (bitCounter >= 8)
                    {
                        bitCounter = 0;
                        res[currElem] = (byte)currRaw;
                        currRaw = 0;
                        currElem++;
                    }
                }
                // append remaining
                currRaw <<= (8 - bitCounter);
                if (bitCounter != 0)
                {
                    res[currElem] = (byte)currRaw;
                    currElem++;
                }
            }

            return res;
        }


        public void readRawFile(String filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(fs);
            read(r);
            fs.Close();
        }

        public void readRawBlob(byte[] blob)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(blob));
            read(r);
        }

        public void writeRawFile(String filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
            BinaryWriter r = new BinaryWriter(fs);
            write(r);
            fs.Close();
        }

        public byte[] writeRawBlob()
        {
            MemoryStream c = new MemoryStream();
            BinaryWriter r = new BinaryWriter(c);
            write(r);
            // Flushing before ToArray makes sure all bytes buffered by the writer are in the
            // returned array.
            r.Flush();
            c.Flush();
            return c.ToArray();
        }
    }
}
