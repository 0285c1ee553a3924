// Stands in for Unity's asset loading: Resources, TextAsset, AssetBundle, WWW (file:// and http://) and Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    // Text assets come from <root>/<path>.txt; the art that is not here comes back as blank placeholders
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static string s_Root;
        private static bool s_RootSet;

        // CALRIVEX_RESOURCES if set, else the first Resources folder found walking up from the current
        // directory, then from the program's directory
        public static string root
        {
            get
            {
                if (!s_RootSet)
                {
                    s_Root = Environment.GetEnvironmentVariable("CALRIVEX_RESOURCES");
                    if (string.IsNullOrEmpty(s_Root))
                    {
                        s_Root = FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory);
                    }
                    s_RootSet = true;
                }
                return s_Root;
            }
            set
            {
                s_Root = value;
                s_RootSet = true;
            }
        }

        private static string FindUp(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        // A text file if there is one; else a placeholder whose kind is the type asked for, or without a type
        // the game's Resources folders: Audio and Music hold clips, Texture textures, Data text (null when
        // the file is missing, as Unity answers), the rest prefabs; no path names no asset: null
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            if (systemTypeInstance == null || systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
            {
                string file = root == null ? null : FindFile(path + ".txt");
                if (file != null)
                {
                    return new TextAsset(File.ReadAllBytes(file), NameOf(path));
                }
            }
            Type type = systemTypeInstance ?? KindOf(path);
            if (type == typeof(TextAsset))
            {
                return null;
            }
            string key = type.FullName + ":" + path.ToLowerInvariant();
            Object asset;
            if (!s_Cache.TryGetValue(key, out asset) || asset == null)
            {
                asset = Placeholder(path, type);
                if (asset is GameObject && top(path) == "scene")
                {
                    ((GameObject)asset).m_Scene = true;
                }
                s_Cache[key] = asset;
            }
            return asset;
        }

        // Unity's resource paths ignore case: "data/vip" is Data/vip.txt
        private static string FindFile(string path)
        {
            string file = Path.Combine(root, path);
            if (File.Exists(file))
            {
                return file;
            }
            file = root;
            foreach (string part in path.Split('/'))
            {
                if (!Directory.Exists(file))
                {
                    return null;
                }
                file = Array.Find(Directory.GetFileSystemEntries(file), e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
                if (file == null)
                {
                    return null;
                }
            }
            return File.Exists(file) ? file : null;
        }

        private static string top(string path)
        {
            return path.Split('/')[0].ToLowerInvariant();
        }

        private static Type KindOf(string path)
        {
            switch (top(path))
            {
                case "audio":
                case "music":
                    return typeof(AudioClip);
                case "texture":
                    return typeof(Texture);
                case "data":
                    return typeof(TextAsset);
                default:
                    return typeof(GameObject);
            }
        }

        private static string NameOf(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        // A prefab (or a component of one), built from its layout if it has one, or a blank asset of that type
        private static Object Placeholder(string path, Type type)
        {
            string name = NameOf(path);
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(name);
                go.m_Asset = true;
                go.m_Placeholder = true;
                string layout = root == null ? null : FindFile(path + ".layout");
                if (layout != null)
                {
                    Layout.Build(go, layout);
                }
                return typeof(Component).IsAssignableFrom(type) ? (Object)go.GetComponent(type) : go;
            }
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_Cache))
            {
                // Unlike Unity, whose UnloadAsset frees the asset's memory, this stub only drops
                // the cache entries holding that object, so the next Load of the same path builds
                // a new placeholder.
                if (ReferenceEquals(kv.Value, assetToUnload))
                {
                    s_Cache.Remove(kv.Key);
                }
            }
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes, string name)
        {
            m_Bytes = bytes;
            this.name = name;
        }

        public string text
        {
            get { return Decode(m_Bytes); }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        // UTF-8, or what a byte order mark says
        internal static string Decode(byte[] bytes)
        {
            using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }
    }

    // A downloaded bundle: a zip archive whose first entry is the main asset; Load(name) is the entry
    // "<name>.txt" (in any case) as a text asset, the same object each time; null when the bundle does not hold it
    public class AssetBundle : Object
    {
        private readonly ZipArchive m_Zip;
        private readonly Dictionary<string, TextAsset> m_Loaded = new Dictionary<string, TextAsset>();

        internal AssetBundle(byte[] bytes)
        {
            m_Zip = new ZipArchive(new MemoryStream(bytes));
        }

        public Object mainAsset
        {
            get { return Load(m_Zip.Entries[0]); }
        }

        public Object Load(string name)
        {
            return Load(name, typeof(Object));
        }

        public Object Load(string name, Type type)
        {
            ZipArchiveEntry entry = new List<ZipArchiveEntry>(m_Zip.Entries).Find(e => string.Equals(e.FullName, name + ".txt", StringComparison.OrdinalIgnoreCase));
            return entry == null || !type.IsAssignableFrom(typeof(TextAsset)) ? null : Load(entry);
        }

        private TextAsset Load(ZipArchiveEntry entry)
        {
            TextAsset asset;
            if (!m_Loaded.TryGetValue(entry.FullName, out asset))
            {
                MemoryStream bytes = new MemoryStream();
                using (Stream stream = entry.Open())
                {
                    stream.CopyTo(bytes);
                }
                asset = new TextAsset(bytes.ToArray(), Path.GetFileNameWithoutExtension(entry.Name));
                m_Loaded[entry.FullName] = asset;
            }
            return asset;
        }
    }

    // Reads file:// URLs and fetches http:// ones (the whole download before the constructor returns)
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_Http = new HttpClient();
        private readonly byte[] m_Bytes;
        private readonly string m_Error;

        public WWW(string url)
        {
            string path = url.Split('?')[0];
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(7);
                while (path.StartsWith("//"))
                {
                    path = path.Substring(1);
                }
                if (path.Length > 2 && path[0] == '/' && path[2] == ':')
                {
                    path = path.Substring(1);
                }
                if (File.Exists(path))
                {
                    m_Bytes = File.ReadAllBytes(path);
                }
                else
                {
                    m_Error = "Couldn't open file " + path;
                }
            }
            else
            {
                try
                {
                    using (HttpResponseMessage response = s_Http.GetAsync(url).Result)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            m_Bytes = response.Content.ReadAsByteArrayAsync().Result;
                        }
                        else
                        {
                            m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    m_Error = e.GetBaseException().Message;
                }
            }
        }

        /// <summary>
        /// The crc argument is ignored here, while Unity verifies a nonzero CRC, and the file is
        /// downloaded again on every call instead of coming from a disk cache.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0)
        {
            WWW www = new WWW(url);
            if (www.m_Error == null)
            {
                Caching.s_Cached.Add(url + "#" + version);
            }
            return www;
        }

        public bool isDone
        {
            // Always true because the constructor has already finished the whole download, unlike
            // Unity's WWW, which fills in over later frames.
            get { return true; }
        }

        public float progress
        {
            get { return 1f; }
        }

        public string error
        {
            get { return m_Error; }
        }

        public string text
        {
            get { return m_Bytes == null ? "" : TextAsset.Decode(m_Bytes); }
        }

        public AssetBundle assetBundle
        {
            get { return m_Bytes == null ? null : new AssetBundle(m_Bytes); }
        }

        /// <summary>
        /// Empty here, while Unity's Dispose stops a running download and releases its data.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public static class Caching
    {
        /// <summary>
        /// Kept only in memory for this run, unlike Unity's cache, which persists on disk across
        /// runs, so IsVersionCached is false again after a restart.
        /// </summary>
        internal static readonly HashSet<string> s_Cached = new HashSet<string>();

        public static bool IsVersionCached(string url, int version)
        {
            return s_Cached.Contains(url + "#" + version);
        }
    }
}
