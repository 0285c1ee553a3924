/*
 * Two lazily created singletons: MBSingleton adds T as a component to a new persistent GameObject
 * named after the type, while Singleton<T> simply constructs a plain T on first call.
 */
using UnityEngine;

public class MBSingleton<T> : MonoBehaviour where T : class, new()
{
    static T instance = null;
    static GameObject obj = null;

    public static T GetInstance()
    {
        if (instance == null)
        {
            obj = new GameObject(typeof(T).ToString());
            // AddComponent creates the instance, so the T constructor is run by Unity rather than
            // called here.
            instance = obj.AddComponent(typeof(T)) as T;
            GameObject.DontDestroyOnLoad(obj);
        }
        return instance;
    }
}

namespace CalriVex
{
    public class Singleton<T> where T : class, new()
    {
        static T instance = null;

        public static T GetInstance()
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}
