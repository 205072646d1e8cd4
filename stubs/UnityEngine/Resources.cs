// Stand-in for UnityEngine's Resources and TextAsset: files under Resources/ beside the running assembly (the engine is not rebuilt; see README).
using System;
using System.IO;
using System.Text;

namespace UnityEngine {
  public class TextAsset : Object {
    readonly byte[] data;
    internal TextAsset(byte[] data) { this.data = data; }
    public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
  }

  public static class Resources {
    static readonly string[] TextExtensions = { ".txt", ".csv", ".json", ".xml", ".bytes", ".html", ".htm", ".yaml", ".fnt" };

    // Resources/<path>.<ext>: text files load as TextAsset; anything else, or nothing, gives null.
    public static Object Load(string path) {
      var full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
      var dir = Path.GetDirectoryName(full);
      if (!Directory.Exists(dir)) return null;
      foreach (var file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*")) {
        if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(full)) continue;
        if (Array.IndexOf(TextExtensions, Path.GetExtension(file).ToLowerInvariant()) < 0) continue;
        return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
      }
      return null;
    }
  }
}
