/*
 * Both overloads pass the path, and the optional type, unchanged to the ResourcesUtil singleton
 * and return its result.
 */
using UnityEngine;

namespace CalriVex
{
    //游戏里所有资源的加载入口：补丁包里有的从补丁包读，其余从 Resources（ResourcesUtil）
    public class ResourcesManager : Singleton<ResourcesManager>
    {
        public Object Load(string strPath)
        {
            return ResourcesUtil.GetInstance().Load(strPath);
        }

        public Object Load(string strPath, System.Type type)
        {
            return ResourcesUtil.GetInstance().Load(strPath, type);
        }
    }
}
