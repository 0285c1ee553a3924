// Stands in for the prefabs' saved hierarchy: Resources/<path>.layout, the objects of a prefab that the game's code
// walks by index or iteration or binds, built into its placeholder before the placeholder rules make the rest.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    // One line per object: its path under the prefab's root, then its components ("Grid/0 UISprite BoxCollider"),
    // engine and NGUI types by name, game scripts by their name in CalriVex; "#" starts a comment
    internal static class Layout
    {
        internal static void Build(GameObject root, string file)
        {
            foreach (string line in File.ReadAllLines(file))
            {
                string[] words = line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                GameObject go = root.transform.Find(words[0]).gameObject;
                for (int i = 1; i < words.Length; i++)
                {
                    Type type = TypeOf(words[i]);
                    if (go.Existing(type) == null)
                    {
                        go.Make(type);
                    }
                }
            }
        }

        private static Type TypeOf(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name) ?? a.GetType("CalriVex." + name);
                if (t != null)
                {
                    return t;
                }
            }
            throw new ArgumentException("No component type " + name);
        }
    }
}
