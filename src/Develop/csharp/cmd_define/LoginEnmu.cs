/*
 * Maps login and role outcomes to integer codes: failures take explicit negative values in two
 * bands, while the later block counts up implicitly from LOGIN_OK = 1. An int cast to this type
 * matches a named member only if it is listed, so values in gaps such as -15 to -987 stay unnamed.
 */
namespace USocket.Cmd
{
    public enum LoginEnmu
    {
        // 登录服务器----------------------------------

        //1. 失败定义
        LOGIN_ACCOUNT_NOT_ACTIVE = -13,
        /// <summary>
        /// Because each failure member carries an explicit value, declaration order is free:
        /// LOGIN_ACCOUNT_NOT_ACTIVE above still holds -13 though declared before -10.
        /// </summary>
        LOGIN_NOTCDKEY = -10,                           //此用户未激活
        LOGIN_ACCOUNT_IS_LOCKED = -11,                  //密码帐号被冻结
        LOGIN_PASSWORDERROR = -12,                      //密码错误
        LOGIN_REJECTED = -14,                           //服务器拒绝玩家登陆

        /// <summary>
        /// Second failure band, -1000 through -988, kept well apart from the -10 to -14 band; every
        /// member here is explicit.
        /// </summary>
        LOGIN_WAIT_INIT_FINISH = -1000,                 //还没有从DB上加载玩家数据
        LOGIN_DB_COM_ERROR = -999,                      //DB通信错误
        LOGIN_CANT_CONN_DB = -998,                      //不能连接DB
        LOGIN_DB_OPT_FAILED = -997,                     //DB操作失败
        LOGIN_LOCAL_DB_FAILED = -996,                   //无法成功加载玩家数据
        LOGIN_WORLD_SERVER_BE_CLOSED = -995,            //游戏服务器更新中暂时无法登陆
        LOGIN_NOTENOUGH_HEALTHY_TIME = -994,            //没有完成保守游戏时间，不允许登陆游戏
        SECURITY_OPERATE_LOST = -993,                   //游戏外挂（非法地址读取、写入......）
        LOGIN_IP_LOGIN_MAX_SAME_CDKEY = -992,           //IP地址登陆达到最大值
        LOGIN_IP_LOGIN_NIMIETY_CDKEY = -991,            //IP地址登陆达到九十个CDKey
        LOGIN_IP_CREATE_MAX = -990,                     //IP地址创建帐号达到最大值
        LOGIN_MODE_ERROR = -989,                        //游戏模式错误【未获取到游戏模式或者模式不符合服务器模式】
        LOGIN_AuthBusiness_ERROR = -988,                //AuthBusiness模块失败

        //2. 成功定义
        LOGIN_OK = 1,
        /// <summary>
        /// From here each member is one more than the one before, so this is 2, LOGIN_GAMESERVEROK
        /// is 3 and LOGIN_VERSIONERROR is 4.
        /// </summary>
        LOGIN_LOGINSERVEROK,                             //服务器认可此次登陆
        LOGIN_GAMESERVEROK,                              //游戏服务器认可客户端登陆
        LOGIN_VERSIONERROR,                              //客户端版本不符合
        LOGIN_CHECKOUT,                                  //token校验
        LOGIN_NOTLOGINSERVER,                            //向LoginServer登陆，却未连上LoginServer！
        LOGIN_LOGINSERVERPLAYERFULL,                     //LoginServer频道满员
        LOGIN_PLAYER_ALREAD_IN_GAME,                     //玩家已在游戏中
        LOGIN_PLAYER_LOAD_ERROR,                         //玩家数据加载失败
        LOGIN_PLAYER_IN_OTHER_SERVER,                    //玩家已经登录在别的服务器上
        LOGIN_PLAYER_NO_REGION,                          //玩家数据加载失败#UE_PLAYER_NO_REGION#
        WORLD_REQUESTRGIONSERVEROK,                      //向RgionServer发起连接成功
        LOGIN_CDKEY_IN_OTHER_SERVER,                     //CDKEY已经登录在别的服务器上
        /// <summary>
        /// Counted on from LOGIN_OK this is 14; inserting a member anywhere above it shifts this
        /// and every later value by one.
        /// </summary>
        LOGIN_BEBANED,                                   //账号被封
        LOGIN_CDKEYDISABLE,                              //账号不可用
        LOGIN_IP_FORBID,                                 //IP被禁止登陆游戏
        LOGIN_DELETEROLE_FAILED,                         //删除玩家角色失败
        LOGIN_DELETEROLE_SUCCEED,                        //删除玩家角色成功
        LOGIN_RESTOREROLE_SUCCEED,                       //恢复玩家角色成功
        LOGIN_RESTOREROLE_FAILED,                        //恢复玩家角色失败
        LOGIN_CREATEROLE_NAMEEXIST,                      //创建玩家角色失败，角色名已存在
        LOGIN_CREATEROLE_DBERROR,                        //创建玩家角色失败，数据库错误
        LOGIN_CREATEROLE_FULL,                           //创建玩家角色失败，已经创建角色达到最大值
        LOGIN_CREATEROLE_NAMEINVALID,                    //创建玩家角色失败，非法的玩家角色名
        LOGIN_CREATEROLE_SUCCEED,                        //创建玩家角色成功
        LOGIN_QUEST_PLAYERDATA_FAILED,                   //请求玩家角色数据失败，玩家角色未数据化
        LOGIN_QUEST_PLAYERDATA_SUCCEED,                  //请求玩家角色数据成功，玩家角色已经数据化
        LOGIN_CREATEROLE_FAILED,                         //创建玩家角色失败
        /// <summary>
        /// Last implicit member, value 29; the positive block also holds members whose comments
        /// describe refusals, so a positive code alone does not mean success.
        /// </summary>
        LOGIN_QUEST_PLAYERDATA_SIGNCODE_ERROR,           //请求玩家角色数据失败，签名验证失败
    };
}
