// Stands in for the prefabs' saved hierarchy: Resources/<path>.layout, the objects of a prefab that the game's code
// walks by index or iteration or binds, built into its placeholder before the placeholder rules make the rest.
using System;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    // One line per object: its path under the prefab's root, then its components ("Grid/0 UISprite BoxCollider"),
    // engine and NGUI types by name, game scripts by their name in CalriVex, each followed by the fields the prefab
    // sets on it ("UIToggle group=1 startsActive=True", "TweenRotation enabled=False"); the word "inactive" marks an
    // object that the prefab saves hidden ("RewardPage inactive"); "#" starts a comment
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
                Component c = null;
                for (int i = 1; i < words.Length; i++)
                {
                    if (words[i] == "inactive")
                    {
                        go.SetActive(false);
                        continue;
                    }
                    string[] kv = words[i].Split('=');
                    if (kv.Length == 2)
                    {
                        Set(c, kv[0], kv[1]);
                        continue;
                    }
                    Type type = TypeOf(words[i]);
                    c = go.Existing(type) ?? go.Make(type);
                }
            }
        }

        // A field or property of the component before it, as the prefab saved it ("UIToggle group=1")
        private static void Set(Component c, string name, string value)
        {
            FieldInfo f = c.GetType().GetField(name);
            PropertyInfo p = f == null ? c.GetType().GetProperty(name) : null;
            Type type = f != null ? f.FieldType : p.PropertyType;
            object v = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            if (f != null)
            {
                f.SetValue(c, v);
            }
            else
            {
                p.SetValue(c, v);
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
