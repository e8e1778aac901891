/*
 * A stand-in for BepInEx's plug-in base and config file. ConfigFile keeps `Key = Value` lines in a
 * plain file under Paths.ConfigPath: read when it is made, written at each Bind and each set value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx {
  [AttributeUsage(AttributeTargets.Class)]
  public class BepInPlugin : Attribute {
    public string GUID { get; }
    /// <summary>
    /// Name and Version are dropped in this stub, while BepInEx keeps both.
    /// </summary>
    public BepInPlugin(string GUID, string Name, string Version) => this.GUID = GUID;
  }

  public static class Paths {
    public static string ConfigPath { get; set; } = Path.Combine("BepInEx", "config");
  }

  public class BaseUnityPlugin : MonoBehaviour {
    protected BaseUnityPlugin() =>
      Config = new Configuration.ConfigFile(Path.Combine(Paths.ConfigPath, GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));

    public Configuration.ConfigFile Config { get; }
  }
}

namespace BepInEx.Configuration {
  public class ConfigFile {
    readonly string path;
    readonly Dictionary<string, string> read = new();
    readonly List<object> entries = new();

    public ConfigFile(string path) {
      this.path = path;
      if (!File.Exists(path)) return;
      foreach (string[] kv in File.ReadAllLines(path).Where(l => !l.StartsWith("#")).Select(l => l.Split(new[] { '=' }, 2)))
        if (kv.Length == 2) read[kv[0].Trim()] = kv[1].Trim();
    }

    /// <summary>
    /// This stub ignores the section and matches keys by name alone, unlike BepInEx, which keys
    /// entries by section and key. A repeated Bind here adds another entry instead of returning the
    /// one already bound.
    /// </summary>
    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) {
      T value = !read.TryGetValue(key, out string text) ? defaultValue
              : typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text, true)
              : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
      ConfigEntry<T> entry = new(this, key, description, value);
      entries.Add(entry);
      Save();
      return entry;
    }

    internal void Save() {
      Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
      File.WriteAllLines(path, entries.Select(e => e.ToString()));
    }
  }

  public class ConfigEntry<T> {
    readonly ConfigFile file;
    readonly string key, description;
    T value;

    internal ConfigEntry(ConfigFile file, string key, string description, T value) {
      this.file = file; this.key = key; this.description = description; this.value = value;
    }

    public T Value {
      get => value;
      set { this.value = value; file.Save(); }
    }

    public override string ToString() => $"# {description}\n{key} = {Convert.ToString(value, CultureInfo.InvariantCulture)}";
  }
}
