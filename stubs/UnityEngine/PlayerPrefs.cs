// Part of the stand-in for the Unity engine: PlayerPrefs kept in a plain text file (one "type<TAB>key<TAB>value" a line).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Holds every setting in a dictionary that is read from a tab-separated text file on first
    /// use. Each Set call rewrites the whole file through a temporary file, unlike Unity, which
    /// keeps prefs in platform storage and writes them on Save or on quit. A key read with a getter
    /// of a different type than its setter gives the default.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string filePath = Path.Combine(Path.GetTempPath(), "UnityEngine.prefs");
        private static Dictionary<string, KeyValuePair<char, string>> values;   // key -> (type i/f/s, text)

        // The file the settings live in; setting it reloads from the new file.
        public static string path
        {
            get { return filePath; }
            set
            {
                filePath = value;
                values = null;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, 'i', out string text) ? int.Parse(text, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(key, 'f', out string text) ? float.Parse(text, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's', out string text) ? text : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, 's', value ?? "");
        }

        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var pair in Values)
                text.Append(pair.Value.Key).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.Value)).Append('\n');
            string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(dir);
            string temp = filePath + ".tmp";
            File.WriteAllText(temp, text.ToString());
            File.Move(temp, filePath, true);
        }

        private static Dictionary<string, KeyValuePair<char, string>> Values
        {
            get
            {
                if (values == null)
                    values = Load();
                return values;
            }
        }

        private static bool Get(string key, char type, out string text)
        {
            text = null;
            if (!Values.TryGetValue(key, out var entry) || entry.Key != type)
                return false;
            text = entry.Value;
            return true;
        }

        private static void Set(string key, char type, string text)
        {
            Values[key] = new KeyValuePair<char, string>(type, text);
            Save();
        }

        private static Dictionary<string, KeyValuePair<char, string>> Load()
        {
            var loaded = new Dictionary<string, KeyValuePair<char, string>>();
            if (!File.Exists(filePath))
                return loaded;
            foreach (string line in File.ReadAllLines(filePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 3 && parts[0].Length == 1)
                    loaded[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
            }
            return loaded;
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            var text = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length)
                {
                    text.Append(s[i]);
                    continue;
                }
                char c = s[++i];
                text.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return text.ToString();
        }
    }
}
