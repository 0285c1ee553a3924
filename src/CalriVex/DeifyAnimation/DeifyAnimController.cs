/*
 * Plays vertex animations on a mesh by swapping in precomputed vertex arrays from DeifyAnimation
 * data. Init builds the mesh from the prefab's data and must run before Play. Play(name) selects a
 * clip and its start delay, and Update advances frames on a timer. Pause and Play() only toggle
 * that timer, and a Die clip destroys the object two seconds after it starts.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    public class DeifyAnimController : MonoBehaviour
    {
        private MeshFilter meshFilter;              // 精灵返回 MeshFilter
        /// <summary>
        /// Seconds per displayed frame; Init replaces it with the data's frame time multiplied by
        /// frameStep.
        /// </summary>
        private float delta = 0.033f;               // 每两帧贴图之间的 时间
        private float scale = 1;                    // 帧速
        private string prefabName;                  // 动画精灵 ID 

        private AnimName playingAnimName = AnimName.NULL;       // 正在播放动画名称 开始动画为空

        private float timer;                        // 用来计算当前帧
        private float fDelyInit;                    // 初始化 两个不同动画之间 延迟播放时间
        private float delay;                        // 延迟播放时间
        private bool delayFlag;                     // 播放延迟标记
        private int frameIndex;                     // 当前播放帧索引
        /// <summary>
        /// 1 or 2, picked at random in Init; frames advance by this many at a time.
        /// </summary>
        private int frameStep = 1;                  // 播放步长

        private MeshAnimData mad;                   // 数据
        private List<FrameData> fdList;             // 一个动画的列表

        private bool isPlaying;                     // 播放开关

        private float sensitivity;                  // 灵敏度

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(string prefabName, Material material, float fDely)
        {
            // The mesh and renderer are added here, and the shared UVs, normals and triangles come
            // from the prefab's data. Vertices start at the first Idle frame, so the data must
            // have an Idle clip.
            this.meshFilter = base.gameObject.AddComponent<MeshFilter>();
            base.gameObject.AddComponent<MeshRenderer>();

            this.prefabName = prefabName;
            this.fDelyInit = fDely;
            this.mad = DeifyAnimation.GetInstance().GetMeshAnimData()[prefabName];
            // Random.Range with integer arguments excludes the top value, so the step is 1 or 2.
            this.frameStep = UnityEngine.Random.Range(1, 3);
            this.delta = this.mad.delta * this.frameStep;

            this.meshFilter.mesh.vertices = this.mad.adDic[AnimName.Idle].frameList[0].vertices;
            this.meshFilter.mesh.uv = this.mad.uv;
            this.meshFilter.mesh.normals = this.mad.normals;
            this.meshFilter.mesh.triangles = this.mad.triangles;
            this.meshFilter.renderer.sharedMaterial = material;
        }

        public void Play(AnimName aName)
        {
            if (this.mad.adDic.ContainsKey(aName))
            {
                // Asking for the clip that is already playing does nothing, so repeated calls do
                // not restart it.
                if (this.playingAnimName == aName)
                {
                    return;
                }

                this.playingAnimName = aName;
                this.fdList = this.mad.adDic[aName].frameList;
                this.frameIndex = 0;
                this.timer = 0;
                this.meshFilter.mesh.vertices = this.fdList[0].vertices;//赋值动画动作单个顶点
                this.delayFlag = true;

                // Die and Idle start at once; every other clip waits fDelyInit seconds first.
                if (aName == AnimName.Die)
                {
                    this.delay = 0;
                    // The object is destroyed two seconds after Die starts, however far the clip
                    // has got.
                    StartCoroutine(this.WaitForDie());
                }
                else if (aName == AnimName.Idle)
                {
                    this.delay = 0;
                }
                else
                {
                   this.delay = fDelyInit;
                }

                isPlaying = true;
            }
            else
            {
                // An unknown clip stops playback but keeps the current clip name and frame.
                UnityEngine.Debug.LogError(aName + " 没有该动画");
                isPlaying = false;
            }
        }

        private System.Collections.IEnumerator WaitForDie()
        {
            yield return new WaitForSeconds(2.0f);
            UnityEngine.Object.Destroy(this.gameObject);
        }

        void OnDestroy()
        {
            // The mesh built through meshFilter.mesh belongs to this object, so it is destroyed
            // here along with it.
            if (this.meshFilter != null && this.meshFilter.sharedMesh != null)
            {
                UnityEngine.Object.Destroy(this.meshFilter.sharedMesh);
            }
        }

        public void Pause()
        {
            this.isPlaying = false;
        }

        public void Play()
        {
            // Resumes from the current frame; only Play(name) resets a clip.
            this.isPlaying = true;
        }

        void Update()
        {
            if (this.isPlaying)
            {
                if (this.playingAnimName == AnimName.NULL)
                {
                    UnityEngine.Debug.LogError("播放动画名为空");
                    this.isPlaying = false;
                    return;
                }
                // The timer first counts the start delay; once the delay has passed, it restarts
                // at zero for frame timing.
                if (this.delayFlag && this.timer >= this.delay)
                {
                    this.delayFlag = false;
                    this.timer = 0.0f; 
                }

                if (!this.delayFlag && this.timer > delta)
                {
                    // Frames advance by the number of whole deltas elapsed times frameStep. With a
                    // data delta of 0.033 and a step of 2, delta is 0.066, and a timer of 0.14
                    // moves 2 × 2 = 4 frames forward. Leftover time is dropped.
                    this.frameIndex += (int)(this.timer / this.delta) * this.frameStep;

                        this.timer = 0;
                        if (this.frameIndex >= this.fdList.Count)
                        {
                            // A looping clip restarts at frame 0 rather than at the overflow
                            // remainder. Any other clip ends on its last shown pose and clears the
                            // name, so Play can start it again.
                            if (this.mad.adDic[this.playingAnimName].wrapMode == UnityEngine.WrapMode.Loop)
                            {
                                this.frameIndex = 0;
                            }
                            else
                            {
                                this.playingAnimName = AnimName.NULL;
                                this.isPlaying = false;
                                return;
                            }
                        }
                        if (this.frameIndex < this.fdList.Count)
                        {
                            this.meshFilter.mesh.vertices = this.fdList[this.frameIndex].vertices;
                        }
                }

                // The timer grows after the checks, scaled by scale, so a frame advances on the
                // update after its time is reached.
                this.timer += UnityEngine.Time.deltaTime * this.scale;
            }
        }
    }
}
