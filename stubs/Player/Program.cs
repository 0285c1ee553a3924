// Stand-in for the Unity player: makes the start object as the first scene does, runs frames, plays commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

namespace CalriVex.Player
{
    public static class Program
    {
        private const float FrameTime = 1f / 30;

        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double nextFrame;

        // usage: Player [Resources folder]; commands: click <path>, type <path> <text>, tap <scene object path>,
        // swipe <x1> <y1> <x2> <y2>, wait <seconds>, show [path], quit
        static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : "Resources");
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();
            while (!lines.IsCompleted)
            {
                string line;
                if (!lines.TryTake(out line))
                {
                    Frame();
                }
                else if (!Do(line))
                {
                    break;
                }
            }
        }

        // What the first scene does: the Resources folder, then the start object (the patcher, which makes Game)
        public static void Start(string resources)
        {
            Resources.root = Path.GetFullPath(resources);
            new GameObject("Patcher").AddComponent<Patcher>();
        }

        // One frame of game time, paced in real time so that the socket's replies arrive as they would
        private static void Frame()
        {
            // Each frame advances game time by exactly 1/30 s, unlike the Unity player, which
            // steps by the measured frame time; when behind, the schedule restarts from now
            // instead of catching up.
            Frames.Step(FrameTime);
            nextFrame += FrameTime;
            double ahead = nextFrame - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
            else
            {
                nextFrame = clock.Elapsed.TotalSeconds;
            }
        }

        // One command line; false on quit
        public static bool Do(string line)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line.Trim());
            }
            GameObject go = words.Length > 1 ? Find(words[1]) : GameObject.Find("UIRoot");
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    double end = clock.Elapsed.TotalSeconds + double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
                    while (clock.Elapsed.TotalSeconds < end)
                    {
                        Frame();
                    }
                    return true;
                case "tap":
                    go = GameObject.Find(words[1]);
                    break;
                case "swipe":
                    string[] xy = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Input.Swipe(Point(xy[1], xy[2]), Point(xy[3], xy[4]));
                    Frame();
                    Frame();
                    return true;
                case "click":
                case "type":
                case "show":
                    break;
                default:
                    Console.WriteLine("commands: click <path>, type <path> <text>, tap <scene object path>, swipe <x1> <y1> <x2> <y2>, wait <seconds>, show [path], quit");
                    return true;
            }
            if (go == null)
            {
                Console.WriteLine("no active object " + (words.Length > 1 ? words[1] : "UIRoot"));
            }
            else if (words[0] == "click")
            {
                // Unlike a touch on a device, this calls OnClick straight on the object, with no
                // raycast or touch.
                go.SendMessage("OnClick");
                Frames.EndOfFrame();
            }
            else if (words[0] == "tap")
            {
                Input.Tap(go);
                Frame();
            }
            else if (words[0] == "show")
            {
                Show(go.transform, "");
            }
            else if (Own<UIInput>(go).Length == 0)
            {
                Console.WriteLine("no input at " + words[1]);
            }
            else
            {
                Own<UIInput>(go)[0].value = words.Length > 2 ? words[2] : "";
            }
            return true;
        }

        // A screen point (pixels from the bottom left) from a command's numbers
        private static Vector3 Point(string x, string y)
        {
            return new Vector3(float.Parse(x, System.Globalization.CultureInfo.InvariantCulture), float.Parse(y, System.Globalization.CultureInfo.InvariantCulture), 0);
        }

        // The first active object under the UI root whose path ends with the given path ("Login/UserName" or "UserName");
        // none before Game has made the root
        public static GameObject Find(string path)
        {
            GameObject root = GameObject.Find("UIRoot");
            return root == null ? null : Find(root.transform, "/" + path.Trim('/'));
        }

        private static GameObject Find(Transform t, string path)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return null;
            }
            if (PathOf(t).EndsWith(path))
            {
                return t.gameObject;
            }
            foreach (Transform child in t)
            {
                GameObject go = Find(child, path);
                if (go != null)
                {
                    return go;
                }
            }
            return null;
        }

        private static string PathOf(Transform t)
        {
            return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;
        }

        // The active tree: names, label texts, "[sprite]", "<input value>"
        private static void Show(Transform t, string indent)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            StringBuilder sb = new StringBuilder(indent + t.name);
            foreach (UILabel label in Own<UILabel>(t.gameObject))
            {
                sb.Append(" \"" + label.text.Replace("\n", "\\n") + "\"");
            }
            foreach (UISprite sprite in Own<UISprite>(t.gameObject))
            {
                sb.Append(" [" + sprite.spriteName + "]");
            }
            foreach (UIInput input in Own<UIInput>(t.gameObject))
            {
                sb.Append(" <" + input.value + ">");
            }
            Console.WriteLine(sb);
            foreach (Transform child in t)
            {
                Show(child, indent + "  ");
            }
        }

        // The object's own components of that kind (GetComponent would add a missing one to a placeholder)
        private static T[] Own<T>(GameObject go) where T : Component
        {
            return Array.FindAll(go.GetComponentsInChildren<T>(true), c => c.gameObject == go);
        }
    }
}
