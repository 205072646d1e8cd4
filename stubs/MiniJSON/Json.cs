// Stand-in for MiniJSON: MiniJSON's types over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON {
  public static class Json {
    // Objects come back as Dictionary<string, object>, arrays as List<object>, integers as long,
    // other numbers as double; bad JSON gives null.
    public static object Deserialize(string json) {
      if (json == null) return null;
      try {
        using (var doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
      } catch (JsonException) {
        return null;
      }
    }

    public static string Serialize(object obj) {
      using (var stream = new MemoryStream()) {
        using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) {
          Write(writer, obj);
        }
        return System.Text.Encoding.UTF8.GetString(stream.ToArray());
      }
    }

    static object Read(JsonElement e) {
      switch (e.ValueKind) {
        case JsonValueKind.Object:
          var d = new Dictionary<string, object>();
          foreach (var p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
          return d;
        case JsonValueKind.Array:
          var l = new List<object>();
          foreach (var item in e.EnumerateArray()) l.Add(Read(item));
          return l;
        case JsonValueKind.String: return e.GetString();
        case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
        case JsonValueKind.True: return true;
        case JsonValueKind.False: return false;
        default: return null;
      }
    }

    static void Write(Utf8JsonWriter w, object v) {
      switch (v) {
        case null: w.WriteNullValue(); break;
        case string s: w.WriteStringValue(s); break;
        case bool b: w.WriteBooleanValue(b); break;
        case IDictionary dict:
          w.WriteStartObject();
          foreach (DictionaryEntry entry in dict) {
            w.WritePropertyName(entry.Key.ToString());
            Write(w, entry.Value);
          }
          w.WriteEndObject();
          break;
        case IList list:
          w.WriteStartArray();
          foreach (object item in list) Write(w, item);
          w.WriteEndArray();
          break;
        case Enum en: w.WriteNumberValue(Convert.ToInt64(en)); break;
        case float f: w.WriteNumberValue(f); break;
        case double dbl: w.WriteNumberValue(dbl); break;
        case decimal m: w.WriteNumberValue(m); break;
        case ulong u: w.WriteNumberValue(u); break;
        case sbyte or byte or short or ushort or int or uint or long: w.WriteNumberValue(Convert.ToInt64(v)); break;
        default: w.WriteStringValue(v.ToString()); break;
      }
    }
  }
}
