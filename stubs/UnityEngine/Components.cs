// Stands in for Unity's built-in components (renderers, camera, animation, audio, particles, colliders) and Physics: state only, nothing is drawn.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        private bool m_OwnMaterial;

        // This renderer's own copy of the shared material, made on first use
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    sharedMaterial = sharedMaterial == null ? new Material() : (Material)Instantiate(sharedMaterial);
                    m_OwnMaterial = true;
                }
                return sharedMaterial;
            }
        }

        // The world box round the mesh of this object's MeshFilter (an empty box at the object without one)
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = (MeshFilter)gameObject.Existing(typeof(MeshFilter));
                Vector3[] vertices = mf != null && mf.sharedMesh != null ? mf.sharedMesh.vertices : new Vector3[0];
                if (vertices.Length == 0)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Vector3 min = transform.TransformPoint(vertices[0]);
                Vector3 max = min;
                foreach (Vector3 v in vertices)
                {
                    Vector3 p = transform.TransformPoint(v);
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;

        // The current pose is the mesh as it is
        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh != null)
            {
                mesh.vertices = (Vector3[])sharedMesh.vertices.Clone();
                mesh.normals = (Vector3[])sharedMesh.normals.Clone();
                mesh.uv = (Vector2[])sharedMesh.uv.Clone();
                mesh.triangles = (int[])sharedMesh.triangles.Clone();
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        // Unity makes a mesh for a filter that has none
        public Mesh mesh
        {
            get { return sharedMesh ?? (sharedMesh = new Mesh()); }
            set { sharedMesh = value; }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int cullingMask = -1;

        // The enabled camera of an active object tagged "MainCamera"; in a placeholder scene (art that is not
        // here, tags included) the scene's camera
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Frames.s_Objects)
                {
                    Transform root = go.transform;
                    while (root.parent != null)
                    {
                        root = root.parent;
                    }
                    bool bMain = go.tag == "MainCamera" || root.gameObject.m_Scene;
                    Camera cam = go.activeInHierarchy && bMain ? (Camera)go.Existing(typeof(Camera)) : null;
                    if (cam != null && cam.enabled)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public float fov
        {
            get { return fieldOfView; }
            set { fieldOfView = value; }
        }

        // Pixels per unit at distance 1 in front of the camera
        private float Focal
        {
            get { return Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        // Perspective projection onto the screen; z is the distance in front of the camera
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = p.z == 0f ? 1e-5f : p.z;
            return new Vector3(Screen.width * 0.5f + p.x * Focal / z, Screen.height * 0.5f + p.y * Focal / z, p.z);
        }

        // The point position.z in front of the camera that shows at that screen point
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = new Vector3((position.x - Screen.width * 0.5f) * position.z / Focal, (position.y - Screen.height * 0.5f) * position.z / Focal, position.z);
            return transform.position + transform.rotation * p;
        }

        // From the camera through that screen point
        public Ray ScreenPointToRay(Vector3 position)
        {
            position.z = 1f;
            Ray ray = new Ray(transform.position, ScreenToWorldPoint(position) - transform.position);
            ray.m_Screen = true;
            return ray;
        }
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float time;
        public WrapMode wrapMode;

        public float length
        {
            get { return clip.length; }
        }
    }

    // Play keeps a state playing until its clip's length has passed (or until Stop when it loops)
    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();
        private AnimationState m_Playing;
        public AnimationClip clip;
        private float m_PlayStart;

        public IEnumerator GetEnumerator()
        {
            return m_States.ToArray().GetEnumerator();
        }

        // On a placeholder the missing state is made with a blank clip
        private AnimationState State(string name)
        {
            foreach (AnimationState s in m_States)
            {
                if (s.name == name)
                {
                    return s;
                }
            }
            if (gameObject != null && gameObject.m_Placeholder)
            {
                AnimationClip blank = new AnimationClip();
                blank.name = name;
                AddClip(blank, name);
                return m_States[m_States.Count - 1];
            }
            return null;
        }

        public AnimationState this[string name]
        {
            get { return State(name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = new AnimationState();
            s.clip = clip;
            s.name = newName;
            s.wrapMode = clip.wrapMode;
            m_States.RemoveAll(x => x.name == newName);
            m_States.Add(s);
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = State(name);
            return s == null ? null : s.clip;
        }

        // The default clip
        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState s = State(animation);
            if (s == null)
            {
                Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_Playing = s;
            s.time = 0f;
            m_PlayStart = Time.time;
            return true;
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void Stop()
        {
            m_Playing = null;
        }

        public void Stop(string name)
        {
            if (m_Playing != null && m_Playing.name == name)
            {
                m_Playing = null;
            }
        }

        // The pose at the states' times: nothing is posed here
        public void Sample()
        {
        }

        public bool isPlaying
        {
            get
            {
                if (m_Playing == null)
                {
                    return false;
                }
                if (m_Playing.wrapMode == WrapMode.Loop || m_Playing.wrapMode == WrapMode.PingPong)
                {
                    return true;
                }
                return Time.time - m_PlayStart < m_Playing.length;
            }
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && m_Playing.name == name;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }
    }

    // Playing until the clip's length has passed, or until Stop when it loops
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        private bool m_Playing;
        private float m_PlayStart;

        public void Play()
        {
            m_Playing = clip != null;
            m_PlayStart = Time.time;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public bool isPlaying
        {
            get { return m_Playing && (loop || Time.time - m_PlayStart < clip.length); }
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 5f;

        // Nothing is drawn
        public void Play()
        {
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    // Nothing collides here, so a move goes all the way
    public class CharacterController : Collider
    {
        public void Move(Vector3 motion)
        {
            transform.position += motion;
        }
    }

    public class Rigidbody : Component
    {
    }

    public class GUITexture : Behaviour
    {
        public Color color = Color.gray;
        public Rect pixelInset;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        internal bool m_Screen;         // from a camera through a screen point

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Transform transform;
    }

    // A ray from a camera through the mouse while the player stand-in's tap holds it down hits the tapped object,
    // if its layer is in the mask (art that is not here has no layer: a placeholder on Default takes any mask);
    // nothing else is ever hit
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, ~(1 << 2));
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            GameObject go = Input.s_Tapped;
            if (!ray.m_Screen || !Input.GetMouseButtonDown(0) || go == null || !go.activeInHierarchy
                || ((1 << go.layer) & layerMask) == 0 && !(go.m_Placeholder && go.layer == 0))
            {
                return false;
            }
            hitInfo.transform = go.transform;
            hitInfo.point = go.transform.position;
            return true;
        }
    }
}
