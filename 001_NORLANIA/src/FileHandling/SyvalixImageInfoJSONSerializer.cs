/*
 * Converts SyvalixImageInfo values to and from a JSON object for Newtonsoft.Json. Writing always
 * stores a "clear" flag. For a value that is not clear it also stores "text" and "file", and when
 * Text is null it adds "data": the picture's binary form from SyvalixPicture.write, held as a byte
 * array. Reading reverses this: a true "clear" flag returns the shared CLEAR_INSTANCE, otherwise a
 * new info is filled in from the stored strings. If "data" is present, its bytes go back through
 * SyvalixPicture.read, so write and read must agree on the binary layout.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResourceFiles;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// Custom Converter to enable reading and writing SyvalixImageInfo Objects at <see cref="JsonConvert"/>
    /// </summary>
    class SyvalixImageInfoJSONSerializer : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SyvalixImageInfo);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jsonObject;
            try
            {
                jsonObject = JObject.Load(reader);
            }
            catch (JsonReaderException)
            {
                // Malformed JSON yields null instead of an exception, so callers must handle a
                // null result.
                return null;
            }

            if ((bool)jsonObject["clear"])
            {
                // Every clear value that is read back is the same shared object, and no text or
                // file is restored for it.
                return SyvalixImageInfo.CLEAR_INSTANCE;
            }
            else
            {
                SyvalixImageInfo testImageInfo = new SyvalixImageInfo();
                testImageInfo.Text = (string)jsonObject["text"];
                testImageInfo.File = (string)jsonObject["file"];

                if (jsonObject.ContainsKey("data"))
                {
                    // The base64 string holds the bytes produced by SyvalixPicture.write in
                    // WriteJson. It is decoded into a stream so read can consume it in the same
                    // order.
                    BinaryReader br = new BinaryReader(new MemoryStream(Convert.FromBase64String((string)jsonObject["data"])));

                    SyvalixPicture ptPic = new SyvalixPicture();
                    ptPic.read(br);

                    testImageInfo.ManuallySetImage(ptPic.Image);

                }
                return testImageInfo;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject jsonObject = new JObject();
            SyvalixImageInfo ptInfo = (SyvalixImageInfo)value;
            if (ptInfo.Clear)
            {
                jsonObject["clear"] = true;
            }
            else
            {
                jsonObject["clear"] = false;
                if (ptInfo.Text != null)
                {
                    jsonObject["text"] = ptInfo.Text;
                    jsonObject["file"] = ptInfo.File;
                }
                else
                {
                    jsonObject["text"] = ptInfo.Text;
                    jsonObject["file"] = ptInfo.File;
                    SyvalixPicture ptPic = ptInfo.SyvalixPicture;

                    using (MemoryStream ms = new MemoryStream())
                    using (BinaryWriter bw = new BinaryWriter(ms))
                    {
                        ptPic.write(bw);
                        // Json.NET emits a byte array as a base64 string, which is the form
                        // ReadJson passes to Convert.FromBase64String.
                        jsonObject["data"] = ms.ToArray();
                    }
                }
            }
            jsonObject.WriteTo(writer);
        }
    }
}
