/*
 * Drives the first scene's update screen. Start kicks off ResourcesUtil, and each frame polls it,
 * logging either its error or its current step with a percent. Once the util reports done, this
 * object destroys itself.
 */
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 第一个场景的启动对象（更新界面）：ResourcesUtil 读补丁和服务器列表，显示进度，出错时显示错误；完成后由 Game 接手
    /// </summary>
    public class Patcher : MonoBehaviour
    {
        private string strShown;

        void Start()
        {
            ResourcesUtil.GetInstance().Init();
        }

        void Update()
        {
            ResourcesUtil util = ResourcesUtil.GetInstance();
            if (util.isDone)
            {
                Destroy(gameObject);
                return;
            }
            string str = util.strError;
            // An error takes precedence, so progress text is built only when there is no error and
            // a step name exists.
            if (string.IsNullOrEmpty(str) && util.GetProcess() != "")
            {
                // Progress is clamped to 0..1 and truncated, so 0.456 shows as 45%.
                str = util.GetProcess() + " (" + (int)(Mathf.Clamp01(util.GetProgress0()) * 100) + "%)";
            }
            // Logging only on change keeps a message from repeating every frame.
            if (!string.IsNullOrEmpty(str) && str != strShown)
            {
                strShown = str;
                Debug.Log(str);
            }
        }
    }
}
