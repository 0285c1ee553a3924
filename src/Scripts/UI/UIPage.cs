/*
 * Base for UI pages: provides two UIDataManager caches and a deferred refresh, where DelyUpdate
 * restarts a timer and Update calls UpdateView4Dely once the timer exceeds 0.1 seconds.
 */
using UnityEngine;

namespace CalriVex
{
    public abstract class UIPage : MonoBehaviour
    {
        private const float delyTime = 0.1f;
        public string uiID;
        //节省使用时的查找任务量，缓存UI的查找，用UIName做索引，缓存当前UI所有的控件
        //内容符文信息等
        protected UIDataManager data = null;
        //有关文字信息的 固定信息
        protected UIDataManager dM4Text = null;
        //延迟加载的bool
        private bool delyUpdate = false;
        //更新的Timer
        private float timer = 0;

        public UIPage()
        {
            data = new UIDataManager();
            dM4Text = new UIDataManager();
        }

        /// <summary>
        /// Repeated calls before the delay expires restart the timer, so a burst of requests
        /// produces a single refresh.
        /// </summary>
        public void DelyUpdate()
        {
            timer = 0;
            delyUpdate = true;
        }

        protected virtual void UpdateView4Dely()
        {
        }

        protected void Update()
        {
            if (delyUpdate)
            {
                if (timer > delyTime)
                {
                    delyUpdate = false;
                    UpdateView4Dely();
                }
                timer += Time.deltaTime;
            }
        }

        public abstract void InitPage();

        public abstract void DestroyPage();
    }
}
