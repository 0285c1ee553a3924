/*
 * Lists numeric error codes; members without an explicit value count up from the previous one.
 */
namespace USocket.Cmd
{
    public enum ErrorDefine
    {
        NO_ERROR = 0x00,                           //没有差错
        ILLEAGE_LOGIN,                             //非法登陆
        REPEAT_LOGIN,                              //重复登陆
        MORE_CONNECT,                              //太多连接
        UNKNOW_USER = 29,                          //未知的玩家
        /// <summary>
        /// Follows 29, so this is 30; 31 is left unnamed.
        /// </summary>
        UNSUPPORT_FUNCTION,                        //不支持的功能
        SYSTEM_FAIL = 32,                          //系统差错
    };
}
