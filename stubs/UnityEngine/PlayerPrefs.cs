// Engine stand-in: preferences kept in PlayerPrefs.json under Application.persistentDataPath (written on every change).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        // Values are stored as "i:", "f:" or "s:" followed by the text of the value.
        static Dictionary<string, string> s_Values = new Dictionary<string, string>();
        static string s_Path;

        static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != s_Path)
                {
                    s_Path = path;
                    s_Values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>() : new Dictionary<string, string>();
                }
                return s_Values;
            }
        }

        /// Read again from the file on next use (a new launch).
        internal static void Reset() { s_Path = null; }

        static void Set(string key, string value) { Values[key] = value; Save(); }

        static bool TryGet(string key, string prefix, out string value)
        {
            string s;
            bool ok = Values.TryGetValue(key, out s) && s.StartsWith(prefix);
            value = ok ? s.Substring(2) : null;
            return ok;
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string s;
            return TryGet(key, "i:", out s) ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string s;
            return TryGet(key, "f:", out s) ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string s;
            return TryGet(key, "s:", out s) ? s : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        public static void Save() { string lJson = JsonConvert.SerializeObject(Values); File.WriteAllText(s_Path, lJson); }
    }
}
