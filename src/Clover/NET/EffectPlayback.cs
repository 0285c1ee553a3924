/*
 * Spawns one visual effect by loading a named resource, cloning it at a position and turning it to
 * face a direction. A positive start delay keeps the clone hidden until Update has counted past
 * the delay. The flying constructor also gives it an arcing path, which UpdateFly advances each
 * frame once the delay is over. Destroy removes the clone.
 */
using System;
using BaseDef;
using UnityEngine;

namespace CalriVex
{
    public class EffectPlayback
    {
        private UnityEngine.Object obj0;							//克隆体引用
        public GameObject obj;                  //已经被克隆出来的
        public float lastTime;
        public float timer;
        public bool isFly;
        float flySpeed;
        float fSpeed_y;
        float fA_y = 3.0f;

        float fDely;
        float fTimer;

        public EffectPlayback(string effectName, Vector3 pos, Vector3 dir, float lastTime,float fDely)
        {
            // lastTime holds the whole lifetime with the delay included, e.g. a 1.5 s effect with
            // a 0.5 s delay gives 2.0.
            this.lastTime = lastTime+fDely;
            flySpeed = 0;
            timer = 0;
            isFly = false;

            this.fDely = fDely;
            fTimer = 0;
            Play(effectName, pos, dir);
        }

        //飞的
        public EffectPlayback(string effectName, Vector3 pos, Vector3 dir, float lastTime, float flySpeed, float flySpeedY,float fDely)
        {
            this.lastTime = lastTime+fDely;
            this.flySpeed = flySpeed;
            this.fSpeed_y = flySpeedY;
            // The downward pull is sized from the flight time without the delay, so after lastTime
            // the vertical speed has gone from +fSpeed_y to -fSpeed_y. For example, fSpeed_y 4 and
            // lastTime 2 give fA_y 4, and the effect lands back at its launch height.
            this.fA_y = 2 * (fSpeed_y / lastTime);

            timer = 0;
            isFly = true;

            this.fDely = fDely;
            fTimer = 0;
            Play(effectName, pos, dir,isFly);
        }

        public void Destroy()
        {
            if (obj)
            {
                UnityEngine.Object.Destroy(obj);
            }
        }

        void Play(string effectName, Vector3 pos, Vector3 dir,bool isFly=false)
        {
            obj0 = ResourcesManager.GetInstance().Load(effectName);
			if(null == obj0)
			{
				DebugUtil.GetInstance().Log("没有"+effectName);
			}
            obj = UnityEngine.Object.Instantiate(obj0) as GameObject;

            obj.transform.position = pos;
            // Only the yaw is taken from dir; pitch and roll are put back to the clone's starting
            // values, and flying effects get up to 5 degrees of random yaw scatter.
            Vector3 fPriAngel = obj.transform.eulerAngles;
            obj.transform.forward = dir;
            if (isFly)
            {
                obj.transform.eulerAngles = new Vector3(fPriAngel.x, obj.transform.eulerAngles.y + UnityEngine.Random.Range(-5.0f, 5.0f), fPriAngel.z);
            }
            else
            {
                obj.transform.eulerAngles = new UnityEngine.Vector3(fPriAngel.x, obj.transform.eulerAngles.y, fPriAngel.z);
            }

            // Delayed effects start inactive; Update turns them on.
            if (fDely > 0)
            {
                obj.SetActive(false);
            }
        }

        public void UpdateFly()
        {
            if (flySpeed > 0&&fDely==0)
            {
                fSpeed_y -=  fA_y * Time.deltaTime;
                // Once the effect is below height 0.5, its vertical speed is zeroed each frame, so
                // it stops sinking but keeps moving forward.
                if (obj.transform.position.y < 0.5f)
                {
                    fSpeed_y = 0.0f;
                }
                Vector3 tVec3 = new Vector3(0, fSpeed_y, flySpeed);
                // The move is in the clone's own axes, so flySpeed always acts along its facing.
                obj.transform.Translate(tVec3*Time.deltaTime, Space.Self);
            }
        }

        public void Update()
        {
            if (fDely > 0&& obj)
            {
                fTimer += Time.deltaTime;

                if (fTimer > fDely)
                {
                    // Zeroing fDely here is also what lets UpdateFly start moving the effect.
                    fDely = 0;
                    fTimer = 0;
                    obj.SetActive(true);
                }
            }
        }
    }
}
