/*
 * Keeps named countdown values that drop by one per elapsed second. GetInstance lazily creates a
 * GameObject carrying this component and keeps it across scene loads. SetTimer stores or
 * overwrites a value under a key, and GetTimer reads it back. FixedUpdate adds up frame time and,
 * once a second has passed, lowers every positive value by one and floors it at zero.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    public class TimerUtils : MonoBehaviour {

        private static TimerUtils instance;
        private static GameObject obj;
        Dictionary<string, float> timeDic;

	    public static TimerUtils GetInstance()
	    {
		    if (null == instance)
		    {
			    obj = new GameObject("TimerUtils");
			    instance = obj.AddComponent(typeof(TimerUtils)) as TimerUtils;
      
			    // Keeps the object, and so every stored timer, alive when scenes change.
			    DontDestroyOnLoad(obj);
		    }
		    return instance;
	    }

        public TimerUtils()
        {
            // Unity runs this constructor when AddComponent creates the component, so the
            // dictionary exists before any SetTimer call.
            timeDic = new Dictionary<string, float>();
        }

        float fTimer = 0;

        /// <summary>
        /// 缓存时间计时函数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetTimer(string key,float value)
        {
            if(timeDic.ContainsKey(key))
            {
                timeDic[key] = value;
                return;
            }

            timeDic.Add(key,value);
        }

        /// <summary>
        /// 据健取值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public float GetTimer(string key)
        {
            if(timeDic.ContainsKey(key))
            {
                return timeDic[key];
            }

            // A missing key reads as 0, the same as a timer that has run out.
            return 0;
        }

        /// <summary>
        /// 据健判断是否存在
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Exsit(string key)
        {
            return timeDic.ContainsKey(key);
        }

        void FixedUpdate()
        {
            fTimer+=Time.deltaTime;
            if(fTimer>=1)//1秒执行一次计时
            {
                // Resetting to zero rather than subtracting one drops the overshoot; for example,
                // 1.02 accumulated becomes 0, not 0.02.
                fTimer = 0;

                // A snapshot of the keys lets the loop rewrite values without enumerating the live
                // dictionary.
                List<string> lstKeys = new List<string>(timeDic.Keys);

                for(int i=0;i<lstKeys.Count;++i)
                {
                    if(timeDic[lstKeys[i]]>0)
                    {
                        timeDic[lstKeys[i]] = timeDic[lstKeys[i]] - 1;
                    }

                    // A value between 0 and 1, such as 0.5, becomes -0.5 after the decrement and
                    // is set to 0 here.
                    if(timeDic[lstKeys[i]]<0)
                    {
                        timeDic[lstKeys[i]] = 0;
                    }
                }
            }
        }
    }
}
