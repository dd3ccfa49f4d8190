/*
 * Converts BarryBitField to and from a JSON array of integers for Newtonsoft.Json: reading maps
 * each element to a bool, and writing maps each bool back to 1 or 0.
 */
using System;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;

namespace NORLANIA.Models {

    public class BarryBitFieldJSONSerializer : JsonConverter {

        public override bool CanConvert(Type objectType) {
            return objectType == typeof(BarryBitField);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer) {
            var o = JArray.Load(reader);
            var tmpData = new bool[o.Count];
            int i = 0;
            foreach (var e in o){
                // Any positive number counts as set, so [0, 2, -1] reads as false, true, false and
                // is written back as [0, 1, 0].
                tmpData[i] = (int)e > 0;
                i++;
            }
            return new BarryBitField(tmpData);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            var o = new JArray();
            foreach (var e in ((BarryBitField)value).Data){
                o.Add(e ? 1 : 0);
            }
            o.WriteTo(writer);
        }
    }

}
