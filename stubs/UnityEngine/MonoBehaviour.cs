// Stands in for UnityEngine.MonoBehaviour: lifecycle messages found by reflection, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal const int AwakeIndex = 0, OnEnableIndex = 1, StartIndex = 2, UpdateIndex = 3, LateUpdateIndex = 4,
            FixedUpdateIndex = 5, OnDisableIndex = 6, OnDestroyIndex = 7;
        private static readonly string[] s_LifeNames = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "FixedUpdate", "OnDisable", "OnDestroy" };
        private static readonly Dictionary<Type, MethodInfo[]> s_LifeMethods = new Dictionary<Type, MethodInfo[]>();

        internal bool m_Awoken;
        internal bool m_Started;

        internal MethodInfo Life(int index)
        {
            MethodInfo[] methods;
            lock (s_LifeMethods)
            {
                if (!s_LifeMethods.TryGetValue(GetType(), out methods))
                {
                    methods = new MethodInfo[s_LifeNames.Length];
                    for (int i = 0; i < methods.Length; i++)
                    {
                        methods[i] = Frames.FindMethod(GetType(), s_LifeNames[i], false);
                    }
                    s_LifeMethods[GetType()] = methods;
                }
            }
            return methods[index];
        }

        internal void CallLife(int index)
        {
            MethodInfo m = Life(index);
            if (m == null)
            {
                return;
            }
            IEnumerator routine = Frames.Call(this, m, null) as IEnumerator;
            if (routine != null)
            {
                StartCoroutine(routine);
            }
        }

        // Awake the first time the object is active, then OnEnable when enabled
        internal void Activate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                CallLife(AwakeIndex);
            }
            if (enabled && !m_Destroyed)
            {
                CallLife(OnEnableIndex);
            }
        }

        internal void TearDown(bool wasActive)
        {
            if (wasActive && enabled && m_Awoken)
            {
                CallLife(OnDisableIndex);
            }
            if (m_Awoken)
            {
                CallLife(OnDestroyIndex);
            }
        }

        internal override void DestroyObject(bool immediate)
        {
            // OnDisable and OnDestroy run right away here, even for a plain Destroy. Unity instead
            // calls them when it destroys the object after the current frame's update loop.
            TearDown(gameObject.activeInHierarchy);
            base.DestroyObject(immediate);
        }

        public void Invoke(string methodName, float time)
        {
            Frames.AddInvoke(this, methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Frames.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Frames.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Frames.CancelInvoke(this, methodName);
        }

        public bool IsInvoking()
        {
            return Frames.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Frames.IsInvoking(this, methodName);
        }

        // Runs the routine up to its first yield now, then steps it each frame
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Frames.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.m_Done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Frames.s_Coroutines)
            {
                if (c.m_Owner == this)
                {
                    c.m_Done = true;
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    // A running routine: a stack of nested IEnumerators and what the top one waits for
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private double m_ResumeAt;
        internal int m_Frame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (m_Wait is WaitForSeconds)
                {
                    return Frames.s_Time + 1e-5 >= m_ResumeAt;
                }
                if (m_Wait is Coroutine)
                {
                    return ((Coroutine)m_Wait).m_Done;
                }
                if (m_Wait is WWW)
                {
                    return ((WWW)m_Wait).isDone;
                }
                return true;
            }
        }

        internal void Advance()
        {
            m_Frame = Time.frameCount;
            while (!m_Done)
            {
                if (m_Stack.Count == 0)
                {
                    m_Done = true;
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    continue;
                }
                IEnumerator nested = top.Current as IEnumerator;
                if (nested != null)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Wait = top.Current;
                WaitForSeconds w = m_Wait as WaitForSeconds;
                if (w != null)
                {
                    m_ResumeAt = Frames.s_Time + w.m_Seconds;
                }
                return;
            }
        }
    }
}
