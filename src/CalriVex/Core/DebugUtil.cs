/*
 * Forwards a message to Unity's console log.
 */
using UnityEngine;

namespace CalriVex
{
    public class DebugUtil : Singleton<DebugUtil>
    {
        public void Log(string strMsg)
        {
            Debug.Log(strMsg);
        }
    }
}
