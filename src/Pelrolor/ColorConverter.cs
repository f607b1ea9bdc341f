using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Pelrolor
{
    /// <summary>
    /// Writes and reads a Color as its four fields r, g, b and a, the form the editor saves colours
    /// in, and nothing else of the struct. A field left out of the JSON reads as 0.
    /// </summary>
    public class ColorConverter : JsonConverter<Color>
    {
        public override void WriteJson(JsonWriter writer, Color value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("r");
            writer.WriteValue(value.r);
            writer.WritePropertyName("g");
            writer.WriteValue(value.g);
            writer.WritePropertyName("b");
            writer.WriteValue(value.b);
            writer.WritePropertyName("a");
            writer.WriteValue(value.a);
            writer.WriteEndObject();
        }

        public override Color ReadJson(JsonReader reader, Type objectType, Color existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return default(Color);
            }

            JObject fields = JObject.Load(reader);

            return new Color(ReadField(fields, "r"), ReadField(fields, "g"), ReadField(fields, "b"), ReadField(fields, "a"));
        }

        private static float ReadField(JObject fields, string name)
        {
            JToken token = fields[name];

            if (token == null || token.Type == JTokenType.Null)
            {
                return 0f;
            }

            return token.Value<float>();
        }
    }
}
