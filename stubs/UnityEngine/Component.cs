// Stands in for UnityEngine.Component and Behaviour: what every component shares with its GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        /// <summary>
        /// A destroyed component still returns its GameObject here, because DestroyObject leaves
        /// m_GameObject set and gameObject checks nothing; Unity instead throws a
        /// MissingReferenceException when gameObject is read on a destroyed component.
        /// </summary>
        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return m_GameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null)
        {
            m_GameObject.SendMessage(methodName, value);
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }

        public ParticleSystem particleSystem
        {
            get { return GetComponent<ParticleSystem>(); }
        }

        internal override void DestroyObject(bool immediate)
        {
            m_Destroyed = true;
            m_GameObject.m_Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && mb.m_Awoken && !m_Destroyed && gameObject.activeInHierarchy)
                {
                    mb.CallLife(value ? MonoBehaviour.OnEnableIndex : MonoBehaviour.OnDisableIndex);
                }
            }
        }
    }
}
