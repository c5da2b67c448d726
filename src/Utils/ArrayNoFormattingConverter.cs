/*
 * Writes int arrays as one compact JSON line even when the surrounding output is indented. The
 * converter is write-only, so CanRead returning false leaves reading such arrays to the
 * serializer's default handling.
 */
using System;
using Newtonsoft.Json;

namespace IXNOREN.Utils
{
    public class ArrayNoFormattingConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsArray && (objectType.GetElementType() == typeof(int));
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var f = writer.Formatting;
            writer.WriteStartArray();

            try
            {
                // Formatting is switched off only after WriteStartArray, so the opening bracket is
                // still placed by the outer indentation. Only the elements and the closing bracket
                // come out on one line.
                writer.Formatting = Formatting.None;
                foreach (var item in (System.Collections.IEnumerable)value)
                    serializer.Serialize(writer, item);
            }
            finally
            {
                writer.WriteEndArray();
                // The saved formatting is restored in finally, so the rest of the document stays
                // indented even if serializing an element throws.
                writer.Formatting = f;
            }
        }
    }
}
