// Part of the Anti-Cheat Toolkit stand-in: writes ObscuredInt and ObscuredLong as plain JSON numbers
// and reads them back (JsonConvert, and JsonUtility, which goes through Newtonsoft here).
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    class ObscuredNumberConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredLong);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value is ObscuredInt obscuredInt ? (long)(int)obscuredInt : (long)(ObscuredLong)value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            long number = reader.TokenType == JsonToken.Null ? 0 : Convert.ToInt64(reader.Value);
            return objectType == typeof(ObscuredInt) ? (object)(ObscuredInt)(int)number : (ObscuredLong)number;
        }
    }
}
