/*
 * Converts BarryDate to and from JSON for Newtonsoft.Json, writing it as a UTC string with whole
 * seconds and a Z suffix, so fractional seconds are lost on a round trip.
 */
using System;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;


namespace NORLANIA.Models {
    public class BarryDateJSONConverter : JsonConverter {

        public override bool CanConvert(Type objectType) {
            return objectType == typeof(BarryDate);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer) {
            // A JSON null yields a default BarryDate; otherwise the reader must already have
            // parsed the token as a DateTime for the cast to succeed.
            if (reader.Value != null) {
                return new BarryDate((DateTime)reader.Value);
            } else {
                return new BarryDate();
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            var v = (BarryDate)value;
            string tmp = v.Date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
            writer.WriteValue(tmp);
        }
    }

}
