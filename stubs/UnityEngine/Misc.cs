// Stands in for Unity's small services: Time, UnityException, Debug, Input, Application, SystemInfo, Screen, PlayerPrefs, LayerMask, Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    // Driven by Frames
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        internal static void LogException(Exception e)
        {
            Console.WriteLine("Exception: " + e);
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 rawPosition;
        public Vector2 deltaPosition;
    }

    // A desktop without touches whose mouse is pressed only by the player stand-in's tap or swipe
    public static class Input
    {
        internal static GameObject s_Tapped;        // the object under the tap
        private static int s_TapFrame = -2;         // the frame the mouse is down in
        private static Vector3 s_DownPosition;      // where the mouse is until it goes up (a swipe's first point)
        private static Vector3 s_UpPosition;        // where it goes up and stays (a swipe's second point)

        // Stand-in addition (not in Unity), the player stand-in's tap: the mouse goes down on the object in the next
        // frame and up in the one after
        public static void Tap(GameObject go)
        {
            s_Tapped = go;
            s_DownPosition = s_UpPosition;
            s_TapFrame = Time.frameCount + 1;
        }

        // Stand-in addition (not in Unity), the player stand-in's swipe: the mouse goes down at one screen point in
        // the next frame and up at another in the one after, over no object
        public static void Swipe(Vector3 from, Vector3 to)
        {
            s_Tapped = null;
            s_DownPosition = from;
            s_UpPosition = to;
            s_TapFrame = Time.frameCount + 1;
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Vector3 mousePosition
        {
            get { return Time.frameCount <= s_TapFrame ? s_DownPosition : s_UpPosition; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException("index", "Index out of bounds.");
        }

        public static bool GetMouseButton(int button)
        {
            return GetMouseButtonDown(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_TapFrame == Time.frameCount;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_TapFrame + 1 == Time.frameCount;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        private static string s_PersistentDataPath;

        // A Windows desktop build: the Android and iOS branches are skipped
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.WindowsPlayer; }
        }

        // The folder that holds the Resources folder, as the editor's Assets folder does (else the current one)
        public static string dataPath
        {
            get { return Resources.root == null ? Directory.GetCurrentDirectory() : Path.GetDirectoryName(Path.GetFullPath(Resources.root).TrimEnd('/', '\\')); }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        // A folder in the user's temp dir unless set
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "CalriVex");
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        // No browser here
        public static void OpenURL(string url)
        {
        }

        // The player stand-in decides when to stop
        public static void Quit()
        {
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        // Stable for this machine and user
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    // Kept in a file under Application.persistentDataPath, one "key<TAB>value" a line
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();
        private static string s_File;

        private static Dictionary<string, string> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (file != s_File)
            {
                s_File = file;
                s_Values.Clear();
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0)
                        {
                            s_Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                        }
                    }
                }
            }
            return s_Values;
        }

        private static void Set(string key, string value)
        {
            Values()[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in s_Values)
            {
                lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
            }
            File.WriteAllLines(s_File, lines);
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string s;
            int v;
            return Values().TryGetValue(key, out s) && int.TryParse(s, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString());
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string s;
            float v;
            return Values().TryGetValue(key, out s) && float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string s;
            return Values().TryGetValue(key, out s) ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }
    }

    public struct LayerMask
    {
        private static readonly List<string> s_Layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        private int m_Mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int mask)
        {
            LayerMask m = new LayerMask();
            m.m_Mask = mask;
            return m;
        }

        // Unity's built-in layers, then the project's own layers numbered from 8 in the order first asked for
        public static int NameToLayer(string layerName)
        {
            lock (s_Layers)
            {
                int i = s_Layers.IndexOf(layerName);
                if (i < 0 && s_Layers.Count < 32)
                {
                    while (s_Layers.Count < 8)
                    {
                        s_Layers.Add("");
                    }
                    s_Layers.Add(layerName);
                    i = s_Layers.Count - 1;
                }
                return i;
            }
        }
    }

    public enum Space
    {
        World,
        Self
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    // No system clipboard here
    public class TextEditor
    {
        public GUIContent content = new GUIContent("");

        public void OnFocus()
        {
        }

        public void Copy()
        {
        }
    }

    // Only reached on Android: plain objects
    public class AndroidJavaObject
    {
        public void Call(string methodName, params object[] args)
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            return default(T);
        }
    }
}
