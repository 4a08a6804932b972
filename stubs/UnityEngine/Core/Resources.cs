// Stand-in for Unity's Resources: prefabs the start program registered, and Assets/Resources PNG (sprites) and WAV (clips).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        internal static void Clear()
        {
            s_cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        /// <summary>
        /// A PNG loads as a Sprite, so Load or Load&lt;Object&gt; on an image path gives the
        /// Sprite, unlike Unity, where the main asset of an image is its Texture2D.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            GameObject prefab = EngineHost.Prefab(path);
            return As<T>(prefab != null ? prefab : LoadFile(path));
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll<Object>(path);
        }

        // Every asset directly in that folder: registered prefabs, then files by name.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = path.Trim('/');
            List<T> list = new List<T>();
            foreach (string p in EngineHost.PrefabPaths())
            {
                int cut = p.LastIndexOf('/');
                if ((cut < 0 ? "" : p.Substring(0, cut)) == folder)
                {
                    Add(list, As<T>(EngineHost.Prefab(p)));
                }
            }
            string dir = Path.Combine(Application.dataPath, "Resources", folder);
            if (Directory.Exists(dir))
            {
                List<string> names = new List<string>();
                foreach (string f in Directory.GetFiles(dir))
                {
                    string ext = Path.GetExtension(f).ToLowerInvariant();
                    if (ext == ".png" || ext == ".wav")
                    {
                        names.Add(Path.GetFileNameWithoutExtension(f));
                    }
                }
                names.Sort(StringComparer.Ordinal);
                foreach (string n in names)
                {
                    Add(list, As<T>(LoadFile(folder.Length == 0 ? n : folder + "/" + n)));
                }
            }
            return list.ToArray();
        }

        static void Add<T>(List<T> list, T item) where T : Object
        {
            if (item != null)
            {
                list.Add(item);
            }
        }

        // A prefab answers for its components too; a sprite answers for its texture.
        static T As<T>(Object o) where T : Object
        {
            if (o is T)
            {
                return (T)o;
            }
            if (o is GameObject && typeof(Component).IsAssignableFrom(typeof(T)))
            {
                return ((GameObject)o).GetComponent(typeof(T)) as T;
            }
            if (o is Sprite)
            {
                return ((Sprite)o).texture as T;
            }
            return null;
        }

        static Object LoadFile(string path)
        {
            Object asset;
            if (s_cache.TryGetValue(path, out asset))
            {
                return asset;
            }
            string file = Path.Combine(Application.dataPath, "Resources", path);
            string name = Path.GetFileName(path);
            if (File.Exists(file + ".png"))
            {
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file + ".png"));
                tex.name = name;
                asset = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100f);
                asset.name = name;
            }
            else if (File.Exists(file + ".wav"))
            {
                asset = LoadWav(name, File.ReadAllBytes(file + ".wav"));
            }
            if (asset != null)
            {
                s_cache[path] = asset;
            }
            return asset;
        }

        // Only the header matters: the clip's length comes from its sample count and rate.
        static AudioClip LoadWav(string name, byte[] b)
        {
            int channels = 1, rate = 44100, bits = 16, dataSize = 0;
            for (int i = 12; i + 8 <= b.Length; )
            {
                string id = System.Text.Encoding.ASCII.GetString(b, i, 4);
                int size = BitConverter.ToInt32(b, i + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(b, i + 10);
                    rate = BitConverter.ToInt32(b, i + 12);
                    bits = BitConverter.ToInt16(b, i + 22);
                }
                else if (id == "data")
                {
                    dataSize = Math.Min(size, b.Length - i - 8);
                    break;
                }
                i += 8 + size + (size & 1);
            }
            int samples = dataSize / Math.Max(1, channels * bits / 8);
            return AudioClip.Create(name, samples, channels, rate, false);
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_cache))
            {
                if (kv.Value == assetToUnload)
                {
                    s_cache.Remove(kv.Key);
                }
            }
        }

        /// <summary>
        /// Frees nothing and returns an operation that is already done, unlike Unity, which unloads
        /// unreferenced assets and finishes over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.m_progress = 1f;
            op.m_isDone = true;
            return op;
        }
    }
}
