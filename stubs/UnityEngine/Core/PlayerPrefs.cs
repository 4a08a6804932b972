// Stand-in for Unity's PlayerPrefs: kept in a plain text file under persistentDataPath, read back at the next start.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, object> s_values = new Dictionary<string, object>();

        // One "type<TAB>key<TAB>value" line per key.
        internal static void Load()
        {
            s_values = new Dictionary<string, object>();
            string file = Path.Combine(EngineHost.PersistentDataPath, FileName);
            if (!File.Exists(file))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string val = Unescape(parts[2]);
                if (parts[0] == "int")
                {
                    s_values[key] = int.Parse(val, CultureInfo.InvariantCulture);
                }
                else if (parts[0] == "float")
                {
                    s_values[key] = float.Parse(val, CultureInfo.InvariantCulture);
                }
                else
                {
                    s_values[key] = val;
                }
            }
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in s_values)
            {
                string type = kv.Value is int ? "int" : (kv.Value is float ? "float" : "string");
                string val = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : kv.Value.ToString();
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(val)).Append('\n');
            }
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            File.WriteAllText(Path.Combine(EngineHost.PersistentDataPath, FileName), sb.ToString());
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    sb.Append(s[i] == 't' ? '\t' : (s[i] == 'n' ? '\n' : s[i]));
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        internal static IDictionary<string, object> Values
        {
            get { return s_values; }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return s_values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            s_values[key] = value;
        }
    }
}
