// Engine stand-in: PlayerPrefs kept in one file (PlayerPrefs.FilePath), written by Save and on Quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>Key/value settings that survive a restart, stored one "key&lt;TAB&gt;kind&lt;TAB&gt;value" a line.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Setting FilePath clears the in-memory cache, so the next access rereads the file and any
        /// Set calls not yet saved are lost. Assigning the same path again therefore reloads what
        /// Save last wrote, as a restart would.
        /// </summary>
        static Dictionary<string, object> values;
        static string path;

        /// <summary>Not a Unity member: the file the settings live in (tests point it at a temp file).</summary>
        public static string FilePath
        {
            get { return path ?? Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
            set
            {
                path = value;
                values = null;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            string[] parts = line.Split(new[] { '\t' }, 3);
                            if (parts.Length == 3)
                            {
                                string text = Unescape(parts[2]);
                                values[Unescape(parts[0])] = parts[1] == "i" ? int.Parse(text) : (object)text;
                            }
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key) => Values.TryGetValue(key, out object v) && v is int i ? i : 0;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            var text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                text.Append(Escape(pair.Key)).Append('\t').Append(pair.Value is int ? "i" : "s").Append('\t').Append(Escape(pair.Value.ToString())).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, text.ToString(), Encoding.UTF8);
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var text = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    text.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    text.Append(s[i]);
                }
            }
            return text.ToString();
        }
    }
}
