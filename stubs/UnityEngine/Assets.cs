// Stands in for Unity's asset types: Texture, AudioClip, Material, AnimationClip, Mesh and CombineInstance.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    // A blank clip lasts no time
    public class AudioClip : Object
    {
        public float length
        {
            get { return 0f; }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public class AnimationClip : Object
    {
        public WrapMode wrapMode;

        /// <summary>
        /// Always 0 in this stub, unlike Unity, where it is the clip's duration in seconds.
        /// </summary>
        public float length
        {
            get { return 0f; }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        // One mesh of all the instances, each moved by its matrix
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> v = new List<Vector3>();
            List<Vector3> n = new List<Vector3>();
            List<Vector2> u = new List<Vector2>();
            List<int> t = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                {
                    continue;
                }
                int offset = v.Count;
                foreach (Vector3 p in ci.mesh.vertices)
                {
                    v.Add(ci.transform.MultiplyPoint3x4(p));
                }
                foreach (Vector3 d in ci.mesh.normals)
                {
                    n.Add(ci.transform.MultiplyVector(d).normalized);
                }
                u.AddRange(ci.mesh.uv);
                foreach (int i in ci.mesh.triangles)
                {
                    t.Add(i + offset);
                }
            }
            vertices = v.ToArray();
            normals = n.ToArray();
            uv = u.ToArray();
            triangles = t.ToArray();
        }
    }
}
