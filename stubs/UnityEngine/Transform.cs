// Stands in for UnityEngine.Transform: the hierarchy (parent, children, Find) and local/world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        internal void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent))
            {
                return;
            }
            List<KeyValuePair<GameObject, bool>> before = gameObject.CaptureActive();
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
                gameObject.m_Asset = p.gameObject.m_Asset;
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                m_LocalScale = p == null ? ws : Divide(ws, p.lossyScale);
            }
            GameObject.ApplyActive(before);
        }

        // Leaves the parent for good (the end of a Destroy)
        internal void Detach()
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent = null;
            }
        }

        internal void CopyLocal(Transform t)
        {
            m_LocalPosition = t.m_LocalPosition;
            m_LocalRotation = t.m_LocalRotation;
            m_LocalScale = t.m_LocalScale;
        }

        internal override void DestroyObject(bool immediate)
        {
            Debug.LogError("Destroying the transform component is not allowed.");
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        // On a placeholder the missing children up to index are made (named by their index)
        public Transform GetChild(int index)
        {
            // For an index past the end, Unity throws "Transform child out of bounds"; here a
            // placeholder grows children up to that index, and any other object throws from the
            // List instead.
            while (gameObject.m_Placeholder && index >= m_Children.Count)
            {
                MakeChild(m_Children.Count.ToString());
            }
            return m_Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        // A child by name or path "a/b"; on a placeholder the missing children are made
        public Transform Find(string name)
        {
            Transform cur = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in cur.m_Children)
                {
                    if (!child.m_Destroyed && child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    // Unity's Find returns null when a name is missing; this stub does so only for
                    // objects that are not placeholders, and on a placeholder it creates the
                    // missing child.
                    if (!cur.gameObject.m_Placeholder)
                    {
                        return null;
                    }
                    next = cur.MakeChild(part);
                }
                cur = next;
            }
            return cur;
        }

        // A missing child of a placeholder
        private Transform MakeChild(string name)
        {
            GameObject go = new GameObject(name);
            go.m_Placeholder = true;
            go.layer = gameObject.layer;
            go.transform.SetParent(this, false);
            return go.transform;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (m_Parent != null)
            {
                point = m_Parent.InverseTransformPoint(point);
            }
            return Divide(Quaternion.Inverse(m_LocalRotation) * (point - m_LocalPosition), m_LocalScale);
        }

        private static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }

        public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self)
            {
                m_LocalRotation = m_LocalRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                m_LocalRotation = m_LocalRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position);
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(dir, Vector3.up);
            }
        }
    }
}
