/*
 * Instantiates a UI prefab under the UI camera or its parent, makes sure it carries the requested
 * page script, and optionally initializes and hides it. The static fields remember each page's
 * selected tab across openings.
 */
using UnityEngine;

namespace CalriVex
{
    //创建界面：加载预设，放到UI根节点下，取得界面脚本并初始化
    public class UIFactory
    {
        //各界面当前选中的分页
        public static byte cActivityPage = 1;
        public static byte cQuestPage = 1;
        public static BaseDef.eRankType cRankPage = BaseDef.eRankType.RT_SHOOT;
        public static byte cRewardPagePre = 1;
        public static byte cTimeLimitActPage = 10;
        public static byte cUnionPage = 1;

        //bUnderCamera：放在UI摄像机下，否则放在UI根节点下；bInit：执行InitPage；bHide：创建后先隐藏
        public static T Creator<T>(string strPath, string strName, bool bUnderCamera = true, bool bInit = true, bool bHide = false) where T : UIPage
        {
            // Either path form works: "UI/" or "UI" joined with "Shop" both load "UI/Shop".
            string strFile = strPath.EndsWith("/") ? strPath + strName : strPath + "/" + strName;
            GameObject prefab = ResourcesManager.GetInstance().Load(strFile) as GameObject;
            Transform camera = Game.GetInstance().GetUICamera().transform;
            GameObject parent = bUnderCamera ? camera.gameObject : camera.parent.gameObject;

            GameObject go = NGUITools.AddChild(parent, prefab);
            // Naming the instance strName lets name lookups such as CloverUtils.GetUIObjByName
            // find it.
            go.name = strName;
            T page = go.GetComponent<T>();
            if (page == null)
            {
                page = go.AddComponent<T>();
            }
            // InitPage runs before the optional hide, so it sees an active object.
            if (bInit)
            {
                page.InitPage();
            }
            if (bHide)
            {
                go.SetActive(false);
            }
            return page;
        }
    }
}
