// Stands in for UnityEngine.Object: names, Destroy, Instantiate and Unity's null comparison of destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Unity's rule: a destroyed object is equal to null
        private static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b))
            {
                return !Alive(a) && !Alive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // Destroyed at the end of the frame (after t seconds when t > 0); it compares equal to null at once
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!Alive(obj))
            {
                return;
            }
            if (t > 0f)
            {
                Frames.DestroyLater(obj, t);
                return;
            }
            // From here on the object compares equal to null. In Unity an undelayed Destroy takes
            // effect only after the current frame's update loop, so until then it still compares
            // unequal to null.
            obj.DestroyObject(false);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (Alive(obj))
            {
                obj.DestroyObject(true);
            }
        }

        internal virtual void DestroyObject(bool immediate)
        {
            m_Destroyed = true;
        }

        // No scene is ever unloaded here, so every object already survives
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            if (go != null)
            {
                return go.CloneTree();
            }
            Component comp = original as Component;
            if (comp != null)
            {
                GameObject clone = comp.gameObject.CloneTree();
                return clone.m_Components[comp.gameObject.m_Components.IndexOf(comp)];
            }
            // This is a shallow copy, so array, list and other reference fields are shared with
            // the original. Unity's copy goes through serialization.
            Object copy = (Object)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject ? ((GameObject)copy).transform : copy is Component ? ((Component)copy).transform : null;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        // Copies the fields Unity serializes (public ones; all of the stand-in's own state; not readonly or
        // [NonSerialized]) into a cloned component; references into the cloned hierarchy point at the clones
        internal static void CopySerializedFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializedType(f.FieldType))
                    {
                        continue;
                    }
                    // Private fields of the game's own types are skipped even with
                    // [SerializeField], which Unity would copy.
                    if (f.IsPublic || t.Assembly == typeof(Object).Assembly)
                    {
                        f.SetValue(dst, Remap(f.GetValue(src), map));
                    }
                }
            }
        }

        private static bool IsSerializedType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializedType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializedType(t.GetGenericArguments()[0]);
            }
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Array arr = value as Array;
            if (arr != null)
            {
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(Remap(arr.GetValue(i), map), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // [Serializable] class instances come back unchanged, so clone and original share
            // them. Unity gives the clone its own copy.
            return value;
        }
    }
}
