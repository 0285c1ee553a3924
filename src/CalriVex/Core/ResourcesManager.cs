using UnityEngine;

namespace CalriVex
{
    //游戏里所有资源的加载入口
    public class ResourcesManager : Singleton<ResourcesManager>
    {
        public Object Load(string strPath)
        {
            return Resources.Load(strPath);
        }

        public Object Load(string strPath, System.Type type)
        {
            return Resources.Load(strPath, type);
        }
    }
}
