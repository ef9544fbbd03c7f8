// Stand-in for FBPP (File Based Player Prefs), a Unity save library that no registry serves: only the
// calls that Hurt and SaveHighScore make. Ints and strings are kept apart, so both may use one key,
// in a JSON file in Application.persistentDataPath that is written on each Set and read at first use.
using System.Collections.Generic;
using UnityEngine;

public static class FBPP
{
    public class Data
    {
        public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
    }

    const string file = "fbpp.json";
    static Data Saved => Application.Load<Data>(file);

    public static bool HasKeyForInt(string key) => Saved.ints.ContainsKey(key);
    public static int GetInt(string key, int defaultValue = 0) => Saved.ints.TryGetValue(key, out int value) ? value : defaultValue;
    public static string GetString(string key, string defaultValue) => Saved.strings.TryGetValue(key, out string value) ? value : defaultValue;

    public static void SetInt(string key, int value)
    {
        Saved.ints[key] = value;
        Application.Save(file, Saved);
    }

    /// <summary>A null is no string: nothing is stored or written.</summary>
    public static void SetString(string key, string value)
    {
        if (value == null) return;
        Saved.strings[key] = value;
        Application.Save(file, Saved);
    }
}
