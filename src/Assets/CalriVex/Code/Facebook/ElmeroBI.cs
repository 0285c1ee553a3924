/*
 * Forwards a BI event with its id, type and total to the native SendBIEvent call, but only when
 * the platform type is PT_RK. The Platform instance is fetched once in the constructor and reused.
 */
using UnityEngine;

namespace CalriVex
{
    public class ElmeroBI : Singleton<ElmeroBI>
    {
        private Platform platform = null;
        public ElmeroBI()
        {
            platform = Platform.GetInstance();

        }

        public void SendEvent(string id, string type, int total)
        {
            if (platform.pType == PlatformType.PT_RK)
            {
                platform.CallNativeAPI("SendBIEvent", id, type, total);
            }
        }


        public void SendRegisterEvent()
        {
        }


        public void SendPayForEvent()
        {
        }


    }
}
