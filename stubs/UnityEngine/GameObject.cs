// Stands in for UnityEngine.GameObject: components, active state, lookup, messages, cloning and placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        private readonly Transform m_Transform;
        private bool m_ActiveSelf = true;
        // stands in for art that is not here: a missing child or component is made when looked up
        internal bool m_Placeholder;
        internal bool m_Scene;              // a placeholder scene (from Resources "Scene/..."): the art that is not here
        // a loaded prefab: never active in the scene
        internal bool m_Asset;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = (Transform)Attach(typeof(Transform));
            Frames.s_Objects.Add(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                return !m_Destroyed && !m_Asset && m_ActiveSelf
                    && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            List<KeyValuePair<GameObject, bool>> before = CaptureActive();
            m_ActiveSelf = value;
            ApplyActive(before);
        }

        // The active state of this object and its descendants, to call OnEnable/OnDisable on what changed
        internal List<KeyValuePair<GameObject, bool>> CaptureActive()
        {
            List<KeyValuePair<GameObject, bool>> list = new List<KeyValuePair<GameObject, bool>>();
            CaptureActive(list);
            return list;
        }

        private void CaptureActive(List<KeyValuePair<GameObject, bool>> list)
        {
            list.Add(new KeyValuePair<GameObject, bool>(this, activeInHierarchy));
            foreach (Transform child in m_Transform.m_Children)
            {
                child.gameObject.CaptureActive(list);
            }
        }

        internal static void ApplyActive(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (KeyValuePair<GameObject, bool> kv in before)
            {
                GameObject go = kv.Key;
                bool now = go.activeInHierarchy;
                if (now == kv.Value || go.m_Destroyed)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed)
                    {
                        continue;
                    }
                    if (now)
                    {
                        mb.Activate();
                    }
                    else if (mb.enabled && mb.m_Awoken)
                    {
                        mb.CallLife(MonoBehaviour.OnDisableIndex);
                    }
                }
            }
        }

        // Creates and links a component without any lifecycle call
        internal Component Attach(Type type)
        {
            Component c;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            else
            {
                c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            }
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Frames.s_Behaviours.Add(mb);
            }
            return c;
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType.IsAbstract)
            {
                Debug.LogError("Cannot add component of abstract type " + componentType.Name);
                return null;
            }
            Component c = Attach(componentType);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy)
            {
                mb.Activate();
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component c = Existing(type);
            // Unity's GetComponent returns null when the object has no such component, but in this
            // stub a placeholder that is not destroyed gets one made by Make, if the type is
            // concrete and comes from the same assembly as GameObject.
            if (c == null && m_Placeholder && !m_Destroyed && !type.IsAbstract && type.Assembly == typeof(GameObject).Assembly)
            {
                c = Make(type);
            }
            return c;
        }

        // A component of the art that is not here (an engine or NGUI one unless a layout names it); a renderer
        // has a blank material
        internal Component Make(Type type)
        {
            Component c = AddComponent(type);
            Renderer r = c as Renderer;
            if (r != null)
            {
                r.sharedMaterial = new Material();
            }
            return c;
        }

        // The component of that type, never made for a placeholder
        internal Component Existing(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            CollectComponents(found, false);
            if (found.Count > 0)
            {
                return found[0];
            }
            // When nothing is found, Unity returns null, but in this stub a placeholder falls back
            // to GetComponent and so may get a component made on itself.
            return m_Placeholder ? GetComponent<T>() : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            List<T> found = new List<T>();
            CollectComponents(found, includeInactive);
            return found.ToArray();
        }

        private void CollectComponents<T>(List<T> found, bool includeInactive) where T : Component
        {
            if (!includeInactive && !activeInHierarchy && !m_Asset)
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                T t = c as T;
                if (t != null && !c.m_Destroyed)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                if (!child.m_Destroyed)
                {
                    child.gameObject.CollectComponents(found, includeInactive);
                }
            }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        // Calls the named method on every MonoBehaviour of this object (not sent to inactive objects)
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            // With no options argument, this acts like Unity's
            // SendMessageOptions.DontRequireReceiver. Unity's default, RequireReceiver, logs an
            // error when no component has the method; here nothing is logged.
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed)
                {
                    continue;
                }
                MethodInfo m = Frames.FindMethod(mb.GetType(), methodName, value != null);
                if (m != null)
                {
                    Frames.Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { value });
                }
            }
        }

        // An active object by name, or by path "a/b" (a leading "/" anchors the path at a root; a trailing "/"
        // is ignored); under a placeholder root (a scene that is not here) the rest of the path is made
        public static GameObject Find(string name)
        {
            string path = name.Trim('/');
            string[] parts = path.Split('/');
            foreach (GameObject go in Frames.s_Objects)
            {
                if (go.activeInHierarchy && go.name == parts[parts.Length - 1] && go.MatchesPath(parts, name.StartsWith("/")))
                {
                    return go;
                }
            }
            if (parts.Length > 1)
            {
                foreach (GameObject go in Frames.s_Objects)
                {
                    if (go.m_Placeholder && go.m_Transform.parent == null && go.activeInHierarchy && go.name == parts[0])
                    {
                        Transform t = go.m_Transform.Find(path.Substring(parts[0].Length + 1));
                        return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
                    }
                }
            }
            GameObject scene = null;
            foreach (GameObject go in Frames.s_Objects)
            {
                if (go.m_Scene && go.m_Transform.parent == null && go.activeInHierarchy && !go.m_Asset)
                {
                    scene = go;
                }
            }
            // a bare name missing from the loaded placeholder scene is one of its objects that is not here
            return scene != null && parts.Length == 1 ? scene.m_Transform.Find(path).gameObject : null;
        }

        private bool MatchesPath(string[] parts, bool fromRoot)
        {
            Transform t = m_Transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
                t = t.parent;
            }
            return !fromRoot || t == null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // Unity throws a UnityException for a tag that is not defined; this stub accepts any
            // string, and an unknown tag gives an empty array.
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Frames.s_Objects)
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }

        internal override void DestroyObject(bool immediate)
        {
            TearDown(activeInHierarchy);
            if (immediate)
            {
                m_Transform.Detach();
            }
            else
            {
                Frames.s_Detach.Add(this);
            }
        }

        private void TearDown(bool wasActive)
        {
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (!child.m_Destroyed)
                {
                    child.gameObject.TearDown(wasActive && child.gameObject.m_ActiveSelf);
                }
            }
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    mb.TearDown(wasActive);
                }
                c.m_Destroyed = true;
            }
            m_Destroyed = true;
        }

        // Unity's Instantiate of a hierarchy: the clone's components get the serialized fields, then Awake/OnEnable
        internal GameObject CloneTree()
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneNode(map);
            foreach (KeyValuePair<Object, Object> kv in map)
            {
                Component src = kv.Key as Component;
                if (src != null && !(src is Transform))
                {
                    CopySerializedFields(src, (Component)kv.Value, map);
                }
            }
            clone.name = name + "(Clone)";
            if (clone.activeInHierarchy)
            {
                clone.m_ActiveSelf = false;
                clone.SetActive(true);
            }
            return clone;
        }

        private GameObject CloneNode(Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(name);
            go.m_ActiveSelf = m_ActiveSelf;
            go.m_Placeholder = m_Placeholder;
            go.m_Scene = m_Scene;
            go.layer = layer;
            go.tag = tag;
            map[this] = go;
            map[m_Transform] = go.m_Transform;
            go.m_Transform.CopyLocal(m_Transform);
            foreach (Component c in m_Components)
            {
                if (!(c is Transform) && !c.m_Destroyed)
                {
                    Component copy = go.Attach(c.GetType());
                    Behaviour b = c as Behaviour;
                    if (b != null)
                    {
                        ((Behaviour)copy).m_Enabled = b.m_Enabled;
                    }
                    map[c] = copy;
                }
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                if (!child.m_Destroyed)
                {
                    child.gameObject.CloneNode(map).m_Transform.SetParent(go.m_Transform, false);
                }
            }
            return go;
        }
    }
}
