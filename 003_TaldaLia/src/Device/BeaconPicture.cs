using System;
using System.Drawing;

namespace TaldaLia.Device
{
    /// <summary>
    /// Checks a 130x160 black-and-white bitmap and packs it one bit per pixel into Data.
    /// </summary>
    class BeaconPicture
    {
        internal enum BeaconPictureStatus
        {
            Valid = 0,
            SizeInvalid = 1,
            ColorsInvalid = 2,
            ConversionFailed = 3
        };
    
        /// <summary>
        /// Picture dimensions X and Y with size expressed in number of pixels.
        /// </summary>
        const int xSize = 130;
        const int ySize = 160;
        /// <summary>
        /// Picture bit expressed as either white of black.
        /// When converting a picture bit 0 = black and bit 1 = white. 
        /// </summary>
        const int bitBlack = 0;
        const int bitWhite = 1;
        
        private Bitmap picture;
        /// <summary>
        /// Each 160-pixel column packs into 20 bytes, so the last pixel (129,159) lands at byte
        /// 129*20+19 = 2599.
        /// </summary>
        private byte[] data = new byte[2800];

        /// <summary>
        /// BeaconPicture class constructor
        /// </summary>
        /// <param name="actPicture">bitmap data</param>
        public BeaconPicture(Image actPicture)
        {
            // The cast throws InvalidCastException if the image is not a Bitmap.
            picture = (Bitmap)actPicture;
        }
        /// <summary>
        /// Property containing the status of the picture after conversion.
        /// </summary>
        public BeaconPictureStatus Status
        {
            // Every read runs validation and conversion again. The size check comes first because
            // the later loops assume 130x160, and GetPixel would throw on a smaller picture.
            get 
            {
                if (IsDimensionValid() == false)
                {
                    status = BeaconPictureStatus.SizeInvalid;
                } 
                else if (AreColorsValid() == false)
                {
                    status = BeaconPictureStatus.ColorsInvalid;
                }
                else if (Convert() == false)
                {
                    status = BeaconPictureStatus.ConversionFailed;
                }
                else
                {
                    status = BeaconPictureStatus.Valid;
                }
                return status;
            }
        }

        private BeaconPictureStatus status;

        /// <summary>
        /// Property containing the converted header of the picture.
        /// </summary>
        public byte[] Header
        {
            // Both sizes fit in a byte, so the constants convert without a cast.
            get { return new byte[] { 0, xSize, ySize }; }
        }

        /// <summary>
        /// Property containing the converted data of the picture.
        /// </summary>
        public byte[] Data
        {
            // This is the same array that Convert writes into, not a copy.
            get { return data; }
        }
        /// <summary>
        /// Checks that the picture has the correct dimensions ie 130x160.
        /// </summary>
        /// <returns></returns>
        private bool IsDimensionValid()
        {
            if (picture.Width != xSize || picture.Height != ySize)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks that the picture only contains colors, Color.Black and Color.White
        /// </summary>
        /// <returns></returns>
        private bool AreColorsValid()
        {
            for (int x = 0; x < xSize; x++)
            {
                for (int y = 0; y < ySize; y++)
                {
                    Color color = picture.GetPixel(x, y);
                    // Only RGB is compared, so alpha is ignored.
                    if (color.R == Color.White.R && color.G == Color.White.G && color.B == Color.White.B)
                    {
                        continue;
                    }
                    if (color.R == Color.Black.R && color.G == Color.Black.G && color.B == Color.Black.B)
                    {
                        continue;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Convert and array of colors to an array of bits.
        /// </summary>
        /// <returns>false if the conversion could not be completed.</returns>
        private bool Convert()
        {
            try
            {
                for (int x = 0; x < xSize; x++)
                {
                    for (int y = 0; y < ySize; y++)
                    {
                        // For example, x=2, y=10 gives byte 2*20+1 = 41.
                        int index = x * 20 + (y / 8);
                        int bitIndex;
                        // This is the bit's position within the byte, 0 to 7. Pixel y%8 == 0 lands
                        // in the most significant bit.
                        Math.DivRem(y, 8, out bitIndex);
                        byte bit;
                        if (picture.GetPixel(x, y).R == Color.White.R && picture.GetPixel(x, y).G == Color.White.G && picture.GetPixel(x, y).B == Color.White.B)
                        {
                            // The subtraction binds tighter than the shift, so this shifts by
                            // 7-bitIndex. For y=10 that gives 0x20.
                            bit = (byte)(bitWhite << 7 - bitIndex);
                        }
                        else if (picture.GetPixel(x, y).R == Color.Black.R && picture.GetPixel(x, y).G == Color.Black.G && picture.GetPixel(x, y).B == Color.Black.B)
                        {
                            // This always yields zero, so a black pixel leaves its bit as it
                            // already is in data.
                            bit = (byte)(bitBlack << 7 - bitIndex);
                        }
                        else
                        {
                            return false;
                        }
                        data[index] |= bit;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as one thrown by GetPixel, is reported as a failed
                // conversion.
                return false;
            }
            return true;
        }
    }
}
