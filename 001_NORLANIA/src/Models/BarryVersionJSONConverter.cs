/*
 * Converts BarryVersion to and from a JSON object with integer Major, Minor and Svnref properties
 * for Newtonsoft.Json, reading and writing the same three keys.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NORLANIA.Models {
    public class BarryVersionJSONConverter : JsonConverter {

        public override bool CanConvert(Type objectType) {
            return objectType == typeof(BarryVersion);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer) {
            var o = JObject.Load(reader);

            // All three keys must be present with integer values, since each is cast straight to
            // int with no default.
            return new BarryVersion((int)o["Major"], (int)o["Minor"], (int)o["Svnref"]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            var v = (BarryVersion)value;
            var o = new JObject {
                ["Major"] = v.Major,
                ["Minor"] = v.Minor,
                ["Svnref"] = v.Svnref
            };
            o.WriteTo(writer);
        }

    }
}
