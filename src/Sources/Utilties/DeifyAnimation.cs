/*
 * Bakes a prefab's animations into plain vertex snapshots so they can be replayed without
 * skinning. Convert instantiates the prefab once per name and merges every skinned and static mesh
 * into one mesh to capture the shared uv, normals and triangles. It then samples each known clip
 * at fixed time steps and stores the merged vertex positions of every sample. Results are cached
 * by prefab name in a singleton and exposed through GetMeshAnimData.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

namespace CalriVex
{
    public class DeifyAnimation
    {
        private static DeifyAnimation instance = null;

        /// <summary>
        /// Clip names Convert looks for; each must also parse, ignoring case, as an AnimName value.
        /// </summary>
        public static string[] animNames =
            new string[6] {"Run", "Attack", "Idle", "SpecialIdle", "Skill", "Die" };
               
        public static DeifyAnimation GetInstance()
        {
            if (instance == null)
            {
                instance = new DeifyAnimation();
            }
            return instance;
        }

        private Dictionary<string, MeshAnimData> madDic;
        private DeifyAnimation()
        {
            madDic = new Dictionary<string, MeshAnimData>();
        }

        /// <summary>
        /// A name that was already converted is skipped, and a missing prefab only logs.
        /// </summary>
        public void Convert(string prefabName, float stepTime)
        {
            if (madDic.ContainsKey(prefabName))
            {
                return;
            }

            Object prefabObj = ResourcesManager.GetInstance().Load(prefabName);
            if (null == prefabObj)
            {
                DebugUtil.GetInstance().Log("没有该兵种模型:" + prefabName);
                return;
            }

            GameObject go = Object.Instantiate(prefabObj) as GameObject;
            Animation anim = go.animation;
            Object.DontDestroyOnLoad(go);

            MeshAnimData mad = new MeshAnimData();

            SkinnedMeshRenderer[] smrs = go.GetComponentsInChildren<SkinnedMeshRenderer>();
            MeshFilter[] mfs = go.GetComponentsInChildren<MeshFilter>();

            anim.Stop();
            Mesh combination = new Mesh();
            // Skinned meshes fill the first slots and mesh filters the rest, so every baked frame
            // lists its parts in the same order as this topology mesh.
            CombineInstance[] combine = new CombineInstance[smrs.Length + mfs.Length];
            int i = 0;
            for (i = 0; i < smrs.Length; i++)
            {
                Mesh m = new Mesh();
                smrs[i].BakeMesh(m);

                combine[i].mesh = m;
                combine[i].transform = smrs[i].transform.localToWorldMatrix;

                // Unity defers Object.Destroy to the end of the frame, so the baked mesh still
                // exists when CombineMeshes reads it below.
                Object.Destroy(m);
            }
            int meshCount = smrs.Length;
            for (int index = 0; index < mfs.Length; index++)
            {
                combine[index + meshCount].mesh = mfs[index].sharedMesh;
                combine[index + meshCount].transform = mfs[index].transform.localToWorldMatrix;
            }
            combination.CombineMeshes(combine);

            mad.uv = combination.uv;
            mad.normals = combination.normals;
            mad.triangles = combination.triangles;
            mad.delta = stepTime;

            Object.Destroy(combination);

            for(int j = 0; j < animNames.Length; j++)
            {
                AnimationState clip = anim[animNames[j]];
                if (null == clip)
                {
                    continue;
                }
                AnimData ad = new AnimData();
                ad.wrapMode = clip.wrapMode;

                anim.Play(clip.name);

                // Samples at 0, stepTime, 2*stepTime and so on up to the clip length; for example,
                // a 1-second clip with stepTime 0.25 gives up to five frames.
                for (float f = 0; f <= clip.length;f += stepTime)
                {
                    clip.time = f;
                    anim.Sample();
                    
                    Mesh m1 = new Mesh();
                    CombineInstance[] combine1 = new CombineInstance[smrs.Length + mfs.Length];
                    int j1 = 0;
                    for (j1 = 0; j1 < smrs.Length; j1++)
                    {
                        Mesh m = new Mesh();
                        smrs[j1].BakeMesh(m);

                        combine1[j1].mesh = m;
                        combine1[j1].transform = smrs[j1].transform.localToWorldMatrix;

                        Object.Destroy(m);
                    }
                    int meshCount1 = smrs.Length;
                    for (int index = 0; index < mfs.Length; index++)
                    {
                        combine1[index + meshCount1].mesh = mfs[index].sharedMesh;
                        combine1[index + meshCount1].transform = mfs[index].transform.localToWorldMatrix;
                    }
                    m1.CombineMeshes(combine1);

                    FrameData md = new FrameData();
                    md.vertices = m1.vertices;

                    ad.frameList.Add(md);

                    Object.Destroy(m1);
                }

                // A clip name with no matching AnimName makes Enum.Parse throw.
                mad.adDic.Add((AnimName)Enum.Parse(typeof(AnimName), clip.name, true), ad);

                anim.Stop();
            }


            madDic.Add(prefabName, mad);

            Object.Destroy(go);
        }

        public void ReleaseData()
        {

        }

        public Dictionary<string, MeshAnimData> GetMeshAnimData()
        {
            return madDic;
        }
    }


    /// <summary>
    /// Per-prefab result: uv, normals and triangles are shared by every frame, delta is the
    /// sampling step in seconds, and adDic holds each baked clip.
    /// </summary>
    public class MeshAnimData
    {
        public Vector2[] uv;
        public Vector3[] normals;
        public int[] triangles;

        public float delta;
        public Dictionary<AnimName, AnimData> adDic = new Dictionary<AnimName, AnimData>();
    }

    public class AnimData
    {
        public WrapMode wrapMode;
        public List<FrameData> frameList = new List<FrameData>();
    }

    /// <summary>
    /// Vertex positions of the merged mesh at one sample time, in the topology mesh's vertex order.
    /// </summary>
    public class FrameData
    {
        public Vector3[] vertices;
    }
}
