// The engine stand-in (UnityEngine): PlayerPrefs, kept in a text file (EngineHost.PlayerPrefsPath, by default
// PlayerPrefs.txt under persistentDataPath), one "kind<TAB>key<TAB>value" line per key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, KeyValuePair<char, string>> _values;

        private static string FilePath
        {
            get { return EngineHost.PlayerPrefsPath ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, KeyValuePair<char, string>> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, KeyValuePair<char, string>>();
                    string file = FilePath;
                    if (File.Exists(file))
                        foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length == 3 && parts[0].Length == 1)
                                _values[Unescape(parts[1])] = new KeyValuePair<char, string>(parts[0][0], Unescape(parts[2]));
                        }
                }
                return _values;
            }
        }

        // Forgets the values held in memory; the next access reads the file again.
        internal static void ClearCache() { _values = null; }

        /// <summary>
        /// Setting, deleting and clearing only change the values held in memory, and only Save
        /// writes the file in this stub, unlike Unity, which also writes PlayerPrefs to disk when
        /// the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = new KeyValuePair<char, string>('i', value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Values[key] = new KeyValuePair<char, string>('f', value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Values[key] = new KeyValuePair<char, string>('s', value ?? string.Empty); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            KeyValuePair<char, string> v;
            int result;
            return Values.TryGetValue(key, out v) && v.Key == 'i' && int.TryParse(v.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue)
        {
            KeyValuePair<char, string> v;
            float result;
            return Values.TryGetValue(key, out v) && v.Key == 'f' && float.TryParse(v.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            KeyValuePair<char, string> v;
            return Values.TryGetValue(key, out v) && v.Key == 's' ? v.Value : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            if (_values == null)
                return;
            string file = FilePath;
            string dir = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, KeyValuePair<char, string>> kv in _values)
                sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
            File.WriteAllText(file, sb.ToString(), new UTF8Encoding(false));
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                    sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}
