// Stand-in for Unity's Application, Debug and AndroidJavaObject; what a player would see goes through EngineHost.Print.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Application
    {
        static string s_dataPath;

        public static RuntimePlatform platform
        {
            get { return EngineHost.Platform; }
        }

        // The repository's Assets folder; Stubs.csproj records the repository's root at build time.
        public static string dataPath
        {
            get
            {
                if (s_dataPath == null)
                {
                    foreach (AssemblyMetadataAttribute a in typeof(Application).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
                    {
                        if (a.Key == "RepositoryRoot")
                        {
                            s_dataPath = Path.GetFullPath(Path.Combine(a.Value, "Assets"));
                        }
                    }
                }
                return s_dataPath;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        // Created on first use, as Unity guarantees it exists.
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            EngineHost.Print("[url] " + url);
        }

        // Saves the prefs, as Unity does on quit, and asks the host to stop.
        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Print("[log] " + message);
        }

        public static void LogWarning(object message)
        {
            EngineHost.Print("[warning] " + message);
        }

        public static void LogError(object message)
        {
            EngineHost.Print("[error] " + message);
        }
    }

    // No Java here: static fields hold what the object's creator set.
    public class AndroidJavaObject
    {
        Dictionary<string, object> m_statics = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void SetStatic<FieldType>(string fieldName, FieldType val)
        {
            m_statics[fieldName] = val;
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            object v;
            return m_statics.TryGetValue(fieldName, out v) ? (FieldType)v : default(FieldType);
        }
    }
}
