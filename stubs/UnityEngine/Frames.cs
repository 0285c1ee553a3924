// Stand-in addition (not in Unity): the frame loop that the player stand-in and the tests drive.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Frames
    {
        /// <summary>
        /// The fixed step is a constant in this stub; in Unity, Time.fixedDeltaTime starts at 0.02
        /// but can be changed.
        /// </summary>
        private const float FixedDeltaTime = 0.02f;

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> s_Detach = new List<GameObject>();
        private static readonly List<Invocation> s_Invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, double>> s_LateDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();
        internal static double s_Time;
        private static double s_FixedTime;

        private class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double time;
            public float repeat;
        }

        // One frame: Start, FixedUpdate at 50 Hz, Update, invokes, coroutines, LateUpdate, then the end-of-frame destroys
        public static void Step(float deltaTime)
        {
            s_Time += deltaTime;
            Time.time = (float)s_Time;
            // In this stub this is game time, so it moves only when Step runs and by exactly
            // deltaTime; in Unity it is the real wall-clock time since startup.
            Time.realtimeSinceStartup = (float)s_Time;
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            MonoBehaviour[] list = s_Behaviours.ToArray();
            foreach (MonoBehaviour mb in list)
            {
                if (!mb.m_Started && Runs(mb))
                {
                    mb.m_Started = true;
                    mb.CallLife(MonoBehaviour.StartIndex);
                }
            }
            Time.deltaTime = FixedDeltaTime;
            // There is no upper bound on the catch-up here, so a single Step(1f) runs FixedUpdate
            // 50 times; Unity caps the catch-up in one frame through Time.maximumDeltaTime.
            while (s_FixedTime + FixedDeltaTime <= s_Time + 1e-6)
            {
                s_FixedTime += FixedDeltaTime;
                RunLife(list, MonoBehaviour.FixedUpdateIndex);
            }
            Time.deltaTime = deltaTime;
            RunLife(list, MonoBehaviour.UpdateIndex);
            RunInvokes();
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy)
                {
                    c.m_Done = true;
                }
                if (!c.m_Done && c.m_Frame != Time.frameCount && c.Ready)
                {
                    c.Advance();
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
            RunLife(list, MonoBehaviour.LateUpdateIndex);
            foreach (KeyValuePair<Object, double> kv in s_LateDestroys.ToArray())
            {
                if (kv.Value <= s_Time + 1e-6)
                {
                    s_LateDestroys.Remove(kv);
                    Object.Destroy(kv.Key);
                }
            }
            EndOfFrame();
        }

        // The end of the frame: the objects destroyed in it leave their parents (the player ends the frame of a click
        // with it, as NGUI clicks within a frame)
        public static void EndOfFrame()
        {
            foreach (GameObject go in s_Detach)
            {
                go.transform.Detach();
            }
            s_Detach.Clear();
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            s_Objects.RemoveAll(go => go.m_Destroyed);
        }

        // Steps frames until that much game time has passed
        public static void Run(float seconds, float deltaTime = 1f / 30)
        {
            double end = s_Time + seconds;
            while (s_Time + 1e-6 < end)
            {
                Step(deltaTime);
            }
        }

        // Destroys every object and sets the clock back to zero
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.parent == null)
                {
                    Object.DestroyImmediate(go);
                }
            }
            EndOfFrame();
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_LateDestroys.Clear();
            Resources.s_Cache.Clear();
            s_Time = 0;
            s_FixedTime = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.realtimeSinceStartup = 0f;
            Time.frameCount = 0;
        }

        private static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        private static void RunLife(MonoBehaviour[] list, int index)
        {
            foreach (MonoBehaviour mb in list)
            {
                if (mb.m_Started && Runs(mb))
                {
                    mb.CallLife(index);
                }
            }
        }

        internal static void DestroyLater(Object obj, float t)
        {
            s_LateDestroys.Add(new KeyValuePair<Object, double>(obj, s_Time + t));
        }

        // The engine refuses a schedule made before the component has its object: in its constructor
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            if (owner.m_GameObject == null)
            {
                throw new UnityException("Invoke is not allowed to be called from a MonoBehaviour constructor, call it in Awake or Start instead.");
            }
            s_Invokes.Add(new Invocation { owner = owner, method = method, time = s_Time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(i => i.owner == owner && (method == null || i.method == method));
        }

        private static void RunInvokes()
        {
            s_Invokes.RemoveAll(i => i.owner.m_Destroyed);
            List<Invocation> due = s_Invokes.FindAll(i => i.time <= s_Time + 1e-5);
            due.Sort((a, b) => a.time.CompareTo(b.time));
            foreach (Invocation i in due)
            {
                if (!s_Invokes.Contains(i))
                {
                    continue;
                }
                if (i.repeat > 0f)
                {
                    i.time += i.repeat;
                }
                else
                {
                    s_Invokes.Remove(i);
                }
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, false);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                    continue;
                }
                Call(i.owner, m, null);
            }
        }

        // The named method of a MonoBehaviour type, private or public, declared by it or a base class:
        // the one taking an argument when hasArg and there is one, else the one taking none
        internal static MethodInfo FindMethod(Type type, string name, bool hasArg)
        {
            MethodInfo[] found;
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            lock (s_Methods)
            {
                if (!s_Methods.TryGetValue(key, out found))
                {
                    found = new MethodInfo[2];
                    for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                    {
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            int n = m.GetParameters().Length;
                            if (m.Name == name && n < 2 && found[n] == null && !m.IsGenericMethodDefinition)
                            {
                                found[n] = m;
                            }
                        }
                    }
                    s_Methods[key] = found;
                }
            }
            return hasArg && found[1] != null ? found[1] : found[0];
        }

        // Unity logs what a message throws and goes on
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }
}
