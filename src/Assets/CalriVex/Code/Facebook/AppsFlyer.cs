/*
 * Forwards an analytics event to the native SendAppsFlyerEvent call, using the enum value's name
 * and an optional value, but only when the platform type is PT_RK_HW.
 */
namespace CalriVex
{
    public class AppsFlyer : Singleton<AppsFlyer>
    {
        private Platform platform = null;
        public AppsFlyer()
        {
            platform = Platform.GetInstance();

        }

        public void SendEvent(EVENT_TYPE type, string value = "")
        {
            if (platform.pType == PlatformType.PT_RK_HW)
            {
                platform.CallNativeAPI("SendAppsFlyerEvent", type.ToString(), value);
            }
        }
    }
}
