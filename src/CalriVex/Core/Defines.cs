/*
 * Numeric codes shared with data tables and the server: union string IDs, short-info types, device
 * platforms and a channel ID, plus a login alias for GameState.
 */
namespace CalriVex
{
    //联盟文字表（StringType.STRING_UNION）里的编号，突袭结果的文字从 UNION_INFO_RAIDE_START 开始按结果类型排
    public enum UnionStr
    {
        UNION_CREATE_SUCESS = 1,
        UNION_CREATE_SUCESS_MSG = 2,
        UNION_JOIN_SUCESS = 3,
        UNION_INFO_DEFENSE = 4,
        UNION_INFO_WORLD_BOSS_WIN = 5,
        UNION_INFO_COUNTER = 9,
        UNION_INFO_RAIDE_START = 10,
    }

    //简报类型（ShortInfo表的类型）
    public enum ShortInfoType
    {
        Union_Apply = 1,
        Union_Enter = 2,
        HWorker_Lazy = 5,
    }

    //发给服务器的设备平台
    public enum DevicePlatform
    {
        PLATFORM_ANDROID = 1,
        /// <summary>
        /// Implicit numbering makes PLATFORM_IOS 2 and PLATFORM_IOS_BREAK 3.
        /// </summary>
        PLATFORM_IOS,
        PLATFORM_IOS_BREAK,
    }

    public enum PlatformChannelId
    {
        RK_HUAWEI = 1,
    }

    public static class eGameState
    {
        //在登录界面（还没进入游戏）
        public const GameState IN_LOGIN = GameState.NONE;
    }
}
