// Stand-in for UnityEngine's PlayerPrefs, saved as JSON in persistentDataPath (the engine is not rebuilt; see README).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
  public static class PlayerPrefs {
    static Dictionary<string, object> data;

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

    // Loaded from the file on first use.
    static Dictionary<string, object> Data {
      get {
        if (data != null) return data;
        data = new Dictionary<string, object>();
        if (!File.Exists(FilePath)) return data;
        foreach (var e in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))) {
          var v = e.Value[1];
          data[e.Key] = e.Value[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
            : e.Value[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
        }
        return data;
      }
    }

    public static bool HasKey(string key) { return Data.ContainsKey(key); }
    public static void DeleteAll() { Data.Clear(); }
    public static void SetInt(string key, int value) { Data[key] = value; }
    public static void SetFloat(string key, float value) { Data[key] = value; }
    public static void SetString(string key, string value) { Data[key] = value; }
    public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
    public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
    public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

    static T Get<T>(string key, T defaultValue) {
      object v;
      return Data.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
    }

    public static void Save() {
      var file = new Dictionary<string, string[]>();
      foreach (var e in Data) {
        var kind = e.Value is int ? "i" : e.Value is float ? "f" : "s";
        file[e.Key] = new[] { kind, System.Convert.ToString(e.Value, CultureInfo.InvariantCulture) };
      }
      File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
    }

    internal static void Unload() { data = null; }
  }
}
