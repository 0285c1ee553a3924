/*
 * Handles the login-flow and mail messages a server sends, and builds the matching requests.
 * OnLoginMessage reads the command type of each UMessage and then reads that message's fields in a
 * fixed order. It writes the results into the Game singleton's mainShape, other singletons and the
 * UI. A successful validation either enters the game directly or opens role selection. The enter
 * reply points the connection at a game server and sends SendPlayerEnter. PLAYERDATA then creates
 * the MainPlayer that most later login cases and OnMailMessage read without a null check. The Send
 * methods each put a command and its fields into a UMessage, in order, and pass it to socket.Send.
 */
using System;
using UnityEngine;
using USocket.Messages;
using USocket.Cmd;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace CalriVex
{
    public partial class NetManager : MonoBehaviour
    {
        #region 登陆处理

        /// <summary>
        /// LoginServer Back Data
        /// </summary>
        /// <param name="msg"></param>
        public void OnLoginMessage(UMessage msg)
        {
            // Each case reads its payload in exactly the server's write order, so reading one
            // field more or fewer misaligns every later field of that message.
            Command cmd = (Command)msg.GetMsgType();
            switch (cmd)
            {
                case Command.MSG_L2C_LOGIN_VALID://服务器端数据的返回
                    {
                        // A ret of 1 carries a role list and realm list, 3 means the account was
                        // logged in elsewhere, and any other value is only logged.
                        int ret = msg.ReadInt();
                        if (1 == ret)
                        {
                            {
                                // The role count is followed by that many guid and name pairs. A
                                // negative count gives zero passes, because both sides compare as
                                // int. A repeated guid makes Dictionary.Add throw, so the rest of
                                // the message is not read.
                                short num = msg.ReadShort();
                                Dictionary<Guid, string> lstRoleInfo = new Dictionary<Guid, string>();
                                // This stays Guid.Empty when the count is 0, and that empty guid
                                // is what the direct-enter path passes on.
                                Guid firstRoleId = Guid.Empty;
                                for (ushort i = 0; i < num; ++i)
                                {
                                    Guid roleId = msg.ReadGuid();
                                    if (i == 0)
                                    {
                                        firstRoleId = roleId;
                                    }
                                    string roleName = msg.ReadString();
                                    lstRoleInfo.Add(roleId, roleName);
                                }
                                // Each realm entry is an int id and an int level, and only the
                                // last id survives the loop. For example, entries (5,10) and (7,3)
                                // leave realm_id at 7. With no entries, realm_id stays 0.
                                int realm_id = 0;
                                short nRealm = msg.ReadShort();
                                for (short i = 0; i < nRealm; i++)
                                {
                                    realm_id = msg.ReadInt();
                                    int nLv = msg.ReadInt();
                                }

                                MyCard_SDK_Plugin.GetInstance().ChangeRealm(realm_id.ToString(), "test server");
                                // With 0 roles isOpening becomes true, which later sends
                                // PLAYERDATA down its first-time branch. With exactly 1 role, that
                                // role's guid is used. With 2 or more, the login page is replaced
                                // by the role select page.
                                if (num <= 1)//no role on list. Quest enter game directly
                                {
                                    Game.GetInstance().isOpening = (0 == num);
                                    getInstance().QuestEnterGame(realm_id, firstRoleId);
                                }
                                else//switch to RoleSelectPanel
                                {
                                    GameObject obj = CloverUtils.GetUIObjByName("LoginPage");
                                    if (obj != null)
                                    {
                                        GameObject.Destroy(obj);
                                    }
                                    // The page receives the whole role dictionary and the last
                                    // realm id read above.
                                    RoleSelectPage roleSelectPage = UIFactory.Creator<RoleSelectPage>("UI/RoleSelect/", "RoleSelectPage");
                                    roleSelectPage.Decode(lstRoleInfo);
                                    roleSelectPage.servID = realm_id;
                                }
                            }
                        }
                        else if (3 == ret)//账号在其他平台登录，踢下线,重新返回到login界面
                        {
                            // ReLogin is only called when a LoginPage object is still found; the
                            // implicit bool test on the GameObject also fails for a destroyed
                            // object.
                            Disconnect();
                            GameObject login = CloverUtils.GetUIObjByName("LoginPage");
                            if (login)
                                login.GetComponent<LoginPage>().ReLogin();
                        }
                        else
                        {
                            DebugUtil.GetInstance().Log("登陆游戏失败,Code:" + ret);
                        }
                        // This runs after every ret value, so the waiting page closes on success,
                        // kick-out and failure alike.
                        CloverUtils.CloseWaitingPage();
                        break;
                    }
                case Command.MSG_L2C_LOGIN_ENTER://连接GameServer
                    {
                        // nSingCode is kept on the instance before the status byte is checked, and
                        // it is later passed back in SendPlayerEnter. Only the status value 0x19
                        // reads the server fields that follow.
                        nSingCode = msg.ReadInt();
                        int ret = msg.ReadByte();
                        if (ret == 0x19)
                        {
                            string CDKey = msg.ReadString();
                            Guid playerGuid = msg.ReadGuid();
                            strGSIP = msg.ReadString();
                            nGSPort = msg.ReadShort();
                            string webIp = msg.ReadString();
                            short webPort = msg.ReadShort();
                            // ResetServer gets the game server address and port just stored in
                            // strGSIP and nGSPort. Only a true result sends the enter request with
                            // the code, guid and CDKey from this message. A false result falls
                            // back to SendExitToLoginServer(0), as does a non-matching status.
                            bool boSucc = ResetServer(strGSIP, nGSPort);
                            if (boSucc)
                            {
                                SendPlayerEnter(nSingCode, playerGuid, CDKey);
                            }
                            else
                            {
                                this.SendExitToLoginServer(0);
                                Debug.Log("游戏服务器连接失败");
                            }
                        }
                        else
                        {
                            DebugUtil.GetInstance().Log("MSG_L2C_LOGIN_ENTER:Return Code:" + ret);
                            this.SendExitToLoginServer(0);
                        }
                        break;
                    }
                case Command.MSG_S2C_LOGIN_PLAYERDATA://进入游戏,玩家数据下发
                    {
                        // The fields arrive as guid, name, map int, then x and y floats, and the
                        // rest is read by DecodeFormBaseData. The GOODS, ARMY, QUEST, OTHER,
                        // STBUFF, PARTER, ARMY_FORM and mail cases all use mainShape without a
                        // null check, so they depend on this object existing.
                        Guid id = msg.ReadGuid();
                        string name = msg.ReadString();
                        int mapid = msg.ReadInt();     //玩家地图编号
                        float x = msg.ReadSingle();     //玩家的x坐标 
                        float y = msg.ReadSingle();     //玩家坐标的y值
                        Game.GetInstance().mainShape = null;
                        Game.GetInstance().mainShape = new MainPlayer();
                        Game.GetInstance().mainShape.ID = id;
                        Game.GetInstance().mainShape.name = name;
                        Game.GetInstance().mainShape.SetPosition(x, y);
                        Game.GetInstance().mainShape.DecodeFormBaseData(msg);

                        // For an existing role, the role login is reported with server name, id
                        // and level. The client then changes to the map id from the message, and
                        // Facebook or Google logins also set the bind flag. For a new account, the
                        // map id is ignored: a registration event is sent and fixed dungeon and
                        // region values are set instead.
                        if (!Game.GetInstance().isOpening)
                        {
                            Platform.GetInstance().UCLoginRole(Game.GetInstance().CurServerName,
                                            Game.GetInstance().CurServerId.ToString(), "1", Game.GetInstance().mainShape.name, Game.GetInstance().mainShape.tagPPty.wLevel.ToString());

                            Game.GetInstance().ChangeRgn(mapid);
                            if (Platform.GetInstance().eLoginMode == BaseDef.eLoginMode.LM_FACEBOOK ||
                                    Platform.GetInstance().eLoginMode == BaseDef.eLoginMode.LM_GOOGLE)
                            {
                                Platform.GetInstance().SetBand(true);
                            }
                        }
                        else
                        {
                            Singleton<AppsFlyer>.GetInstance().SendEvent(EVENT_TYPE.registration);

                            Battlefield.GetInstance().nCurrentPassDungeonID = 11;

                            Game.GetInstance().thereisnospoon = false;
                            Game.GetInstance().ChangeRgn(13);
                        }
                        // These steps run for both branches.
                        MyCard_SDK_Plugin.GetInstance().ChangeCharacter(id.ToString(), name);

                        Platform.GetInstance().InitProduct();

                        RestPingParam();

                        // SubscribeDate is reset on every player data load; only the
                        // MSG_S2C_LOGIN_MONTH case sets it again.
                        Game.GetInstance().SubscribeDate = 0;

                        // The PT_RK account gets the level just decoded, so this must stay after
                        // DecodeFormBaseData.
                        if (Platform.GetInstance().pType == PlatformType.PT_RK)
                        {
                            Platform.GetInstance().account.SetLevel(Game.GetInstance().mainShape.tagPPty.wLevel);
                            Platform.GetInstance().account.SetGameServer(Game.GetInstance().CurServerId.ToString());
                        }
                        break;
                    }
                case Command.MSG_S2C_LOGIN_PLAYER_GOODS://新玩家数据下发,货币
                    {
                        // These four cases hand the remaining bytes to the mainShape decoders,
                        // which must consume exactly their own section.
                        Game.GetInstance().mainShape.DecodeGoodsData(msg);
                        break;
                    }
                case Command.MSG_S2C_LOGIN_PLAYER_ARMY://新玩家数据下发,勇者
                    {
                        Game.GetInstance().mainShape.DecodeTroopData(msg);
                        break;
                    }
                case Command.MSG_S2C_LOGIN_PLAYER_QUEST://新玩家数据下发,副本
                    {
                        Game.GetInstance().mainShape.DecodeDungeonData(msg);
                        break;
                    }
                case Command.MSG_S2C_LOGIN_PLAYER_OTHER://新玩家数据下发,其他
                    {
                        Game.GetInstance().mainShape.DecodeOtherData(msg);
                        break;
                    }
                case Command.MSG_S2C_LOGIN_CREATE://创建人物返回
                    {
                        // Only code 23 counts as success. Codes 19 and 22 and every other value
                        // each show a different tip, and all of them clear CreateRolePage.isSure.
                        char error = msg.ReadChar();
                        if (23 == error)
                        {
                            //mark old user
                            Game.GetInstance().isOpening = false;

                            // On success the sex byte comes before the name. Both are applied to
                            // the existing mainShape, so PLAYERDATA must have created it first.
                            byte sex = msg.ReadByte();
                            string roleName = msg.ReadString();
                            Game.GetInstance().mainShape.name = roleName;
                            Game.GetInstance().mainShape.SetSex(sex);
                            if (Platform.GetInstance().pType == PlatformType.PT_RK)
                            {
                                SendLoadingInfo(2, 1);
                            }

                            Game.GetInstance().ChangeRgn(2);
                            Singleton<RandomName>.GetInstance().Clear();

                            if (Platform.GetInstance().eLoginMode == BaseDef.eLoginMode.LM_DEFAULT)
                            {
                                // For the default login mode, a PlayerPrefs int keyed by the
                                // device's unique identifier is set to 1.
                                PlayerPrefs.SetInt(SystemInfo.deviceUniqueIdentifier, 1);
                            }
                            if (Platform.GetInstance().eLoginMode == BaseDef.eLoginMode.LM_FACEBOOK ||
                                    Platform.GetInstance().eLoginMode == BaseDef.eLoginMode.LM_GOOGLE)
                            {
                                Platform.GetInstance().SetBand(true);
                            }

                            Singleton<AppsFlyer>.GetInstance().SendEvent(EVENT_TYPE.registration);

                            MyCard_SDK_Plugin.GetInstance().ChangeCharacter(Game.GetInstance().mainShape.ID.ToString(), roleName);

                            if(Platform.GetInstance().pType == PlatformType.PT_RK)
                            {
                                Dictionary<string, object> info = new Dictionary<string,object>();
                                info.Add("角色名", roleName);
                                Platform.GetInstance().OnRegiter_TD(roleName);
                                Platform.GetInstance().UCCreateRole(Game.GetInstance().CurServerName,
                                            Game.GetInstance().CurServerId.ToString(), "1", roleName);
                            }
                            
                        }
                        else if (19 == error)
                        {
                            CreateRolePage.isSure = false;
                            Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 169));
                        }
                        else if (22 == error)
                        {
                            CreateRolePage.isSure = false;
                            Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 173));
                        }
                        else
                        {
                            CreateRolePage.isSure = false;
                            Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 170));
                        }
                        break;
                    }
                // Both ping and reconnect reset the ping parameters; reconnect also calls
                // ClearFlag.
                case Command.MSG_S2C_LOGIN_PING:
                    RestPingParam();
                    break;
                case Command.MSG_S2C_LOGIN_RECONNECT:
                    {
                        RestPingParam();
                        ClearFlag();
                        break;
                    }
                case Command.MSG_S2C_LOGIN_MANOR_INFO:
                    {
                        // The first list holds stage, troop guid and end time for training troops.
                        // The second list holds manor id, stage and state; note that
                        // UpdateBorderState takes state before stage. A final byte sets isAward,
                        // where any non-zero value means true.
                        ushort num = msg.ReaduShort();
                        for (int i = 0; i < num; i++)
                        {
                            ushort stage = msg.ReaduShort();
                            Guid troopID = msg.ReadGuid();
                            uint endTime = msg.ReadUInt();
                            Singleton<BorderlandsReader>.GetInstance().AddTrainingTroop(troopID, stage, endTime);
                        }

                        num = msg.ReaduShort();
                        for (int i = 0; i < num; i++)
                        {
                            ushort manorID = msg.ReaduShort();
                            ushort stage = msg.ReaduShort();
                            byte state = msg.ReadByte();
                            Singleton<BorderlandsReader>.GetInstance().UpdateBorderState(manorID, state, stage);
                        }

                        byte isAward = msg.ReadByte();
                        Singleton<BorderlandsReader>.GetInstance().isAward = (isAward == 0) ? false : true;
                    }
                    break;
                case Command.MSG_S2C_LOGIN_REPEAT:
                    // A repeated login only shows an OK message box; the connection is left as it
                    // is here.
                    CloverUtils.OpenMessageBox(StringUtil.GetInstance().GetString(11, 262), BaseDef.MSGBOX_TYPE.MSG_OK);
                    break;
                case Command.MSG_S2C_LOGIN_BIND:
                    {
                        // A result of 0 only shows tip 263. Any other value shows tip 264, sets
                        // the bind flag, and hides the bind control on the main UI when that UI
                        // exists.
                        Byte bandRet = msg.ReadByte();
                        if (bandRet == 0)
                            Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 263));
                        else
                        {
                            Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 264));
                            Platform.GetInstance().SetBand(true);
                            if (Game.GetInstance().mainUI != null)
                            {
                                Game.GetInstance().mainUI.SetBandVisible(false);
                            }
                        }
                        Debug.Log(bandRet);
                        break;
                    }
                case Command.MSG_S2C_LOGIN_STBUFF:
                    {
                        // tecList is rebuilt from scratch for each message, so entries from an
                        // earlier message do not remain.
                        Game.GetInstance().mainShape.tecList.Clear();

                        ushort listSize = msg.ReaduShort();
                        for (int i = 0; i < listSize; i++)
                        {
                            uint id = msg.ReadUInt();
                            TechnologyData tec = Singleton<TroopDataReader>.GetInstance().GetTecData(id);
                            // For an unknown id, the level and exp that follow are still read and
                            // discarded, so the next entry starts at the right byte.
                            if (tec == null)
                            {
                                DebugUtil.GetInstance().Log("科技buffID:" + id + "无效");
                                msg.ReaduShort();
                                msg.ReadUInt();
                                continue; ;
                            }
                            tec.wLevel = msg.ReaduShort();
                            tec.dwCurExp = msg.ReadUInt();

                            Game.GetInstance().mainShape.tecList.Add(tec);
                        }

                        // bShowFight is turned off only for the recalculation and restored after
                        // it. An exception inside CalcTotalTecFight would leave it false.
                        CloverUtils.bShowFight = false;
                        Singleton<TroopDataReader>.GetInstance().CalcTotalTecFight(true);
                        CloverUtils.bShowFight = true;
                    }
                    break;
                case Command.MSG_S2C_LOGIN_CONFIG:
                    Singleton<QuestManager>.GetInstance().DecodeAllReward(msg);
                    break;
                case Command.MSG_S2C_LOGIN_HBBUFF:
                    Singleton<GameAtlasManeger>.GetInstance().DecordMsg(msg);
                    break;
                case Command.MSG_S2C_LOGIN_SYSTEM_STATE:
                {
                    // The signed int is stored as uint, so -1 becomes 4294967295.
                    int state = msg.ReadInt();
                    Game.GetInstance().uActivityConfig = (uint)state;
                    break;
                }
                case Command.MSG_S2C_LOGIN_MONTH:
                {
                    byte date = msg.ReadByte();
                    Game.GetInstance().SubscribeDate = date;
                    break;
                }
                case Command.MSG_S2C_LOGIN_MONTHCAR_GOODS:
                    Singleton<QuestManager>.GetInstance().DecodeMonthCardGoods(msg);
                    break;
                case Command.MSG_S2C_LOGIN_TIGER:
                    Singleton<HuanHuanLeDate>.GetInstance().DecodeMsg(msg);
                    break;
                case Command.MSG_S2C_LOGIN_ASYN_INFO:
                    Singleton<PVPDataReader>.GetInstance().DecodePVPWinTimeRewardData(msg);
                    break;
                case Command.MSG_S2C_LOGIN_PARTER:
                    {
                        // 先锁定
                        ushort count = msg.ReaduShort();
                        // Troops missing from mainShape are skipped. The matching troops are
                        // marked as partners before any fight value is recalculated, because the
                        // recalculation below reads those marks.
                        for (int i = 0; i < count; i++)
                        {
                            Guid troopID = msg.ReadGuid();
                            ushort pos = msg.ReaduShort();
                            TroopSelf troop = Game.GetInstance().mainShape.GetTroop(troopID);
                            if (troop != null)
                            {
                                troop.bPartner = true;
                                troop.wPartnerPos = pos;
                            }
                        }

                        // isHideTips is set here and is not reset anywhere in this method.
                        getInstance().isHideTips = true;
                        Singleton<ArmyDataReader>.GetInstance().CalcAllCombSkill4FightPro(true);
                        // 再计算
                        CloverUtils.bShowFight = false;
                        // Every troop in m_mapTroop is recalculated, not only the partners, with
                        // bShowFight off for the duration.
                        foreach (TroopSelf troop in Game.GetInstance().mainShape.m_mapTroop.Values)
                        {
                            troop.CalcTotalFightPro(true, null, true);
                        }
                        CloverUtils.bShowFight = true;
                    }
                    break;
                case Command.MSG_S2C_LOGIN_ARMY_FORM:
                    {
                        // The activated form id is reset and then set by each entry whose flag is
                        // 1, so the last such entry wins. If no entry is active, it stays 0.
                        Game.GetInstance().mainShape.wActivatedArmyformID = 0;
                        ushort count = msg.ReaduShort();
                        for (int i = 0; i < count; i++)
                        {
                            ushort wFormID = msg.ReaduShort();
                            ushort wLevle = msg.ReaduShort();
                            ushort wActived = msg.ReaduShort();
                            if( 1 == wActived )
                            {
                                Game.GetInstance().mainShape.wActivatedArmyformID = wFormID;
                            }
                            // The star cost for each form's level is subtracted from
                            // mainShape.wStar. Handling this message twice would subtract the
                            // costs twice.
                            ushort costStar = Singleton<ArmyDataReader>.GetInstance().GetArmyformData(wFormID).GetCostStar(wLevle);
                            Game.GetInstance().mainShape.wStar -= costStar;
                            Game.GetInstance().mainShape.SetArmyfromLevel(wFormID, wLevle);
                        }
                        Singleton<ArmyDataReader>.GetInstance().UpdateArmyformState(true);
                    }
                    break;
                case Command.MSG_S2C_LOGIN_ASYN_SHOP:
                    {
                        Singleton<PVPExchangeDataReader>.GetInstance().DecodeAsynExchangeShopData(msg);
                    }
                    break;
                case Command.MSG_S2C_LOGIN_FRIENDLINK:
                    {
                        Game.GetInstance().mainShape.DecodeInviteReward(msg);
                    }
                    break;
                case Command.MSG_S2C_LOGIN_RECHARGE_REWARD:
                    {
                        Singleton<LTActivityData>.GetInstance().DecodeChargeGiftConfig(msg);
                    }
                    break;
                case Command.MSG_S2C_LOGIN_MONEYRANK_INFO:
                    {
                        Singleton<LTActivityData>.GetInstance().DecodeChargeRankRewardConfig(msg);
                    }
                    break;
                // BASEINFO is accepted and ignored, while unknown types fall to the default and
                // are only written to the console.
                case Command.MSG_L2C_LOGIN_BASEINFO:
                    break;
                default:
                    Console.WriteLine("OnLoginMessage :type{0}", msg.GetMsgType());
                    break;
            }
        }
        #endregion

        #region 人物操作
        /// <summary>
        /// The code, guid and CDKey are written in this order; the MSG_L2C_LOGIN_ENTER case calls
        /// this with the values from its reply.
        /// </summary>
        public void SendPlayerEnter(int code, Guid guid, string CDKey)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_LOGIN_ENTER);
            msg.Add(code);
            msg.Add(guid);
            msg.Add(CDKey);
            socket.Send(msg);
        }

        /// <summary>
        /// 创建玩家
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sex"></param>
        public void CreatePlayer(string name, byte sex)
        {
            // The name is written before the sex byte; the MSG_S2C_LOGIN_CREATE case above reads a
            // create result.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_LOGIN_CREATE);
            msg.Add(name);
            msg.Add(sex);
            socket.Send(msg);
        }

        /// <summary>
        /// 请求其他玩家相关数据
        /// </summary>
        public void QuestOtherData()
        {
            // This request has no payload beyond its command.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_LOGIN_PLAYER_OTHER);
            socket.Send(msg);
        }

        #endregion

        /// <summary>
        /// 绑定游戏账号
        /// </summary>
        public void BandAccount(BaseDef.eLoginMode eBandType, string id, string token)
        {
            // Only the mode and id are logged, not the token. The mode goes on the wire as UInt16,
            // followed by id and token, and the MSG_S2C_LOGIN_BIND case above reads a bind result.
            DebugUtil.GetInstance().Log(eBandType.ToString() + ";" + id);
            UMessage msg = new UMessage((uint)Command.MSG_C2S_LOGIN_BIND);
            msg.Add((UInt16)eBandType);
            msg.Add(id);
            msg.Add(token);
            socket.Send(msg);
        }

        #region 客户端-邮件

        /// <summary>
        /// Mail Back Data
        /// </summary>
        /// <param name="msg"></param>
        public void OnMailMessage(UMessage msg)
        {
            // The switch has no default, so mail commands other than these four are silently
            // ignored.
            Command cmd = (Command)msg.GetMsgType();
            switch (cmd)
            {
                case Command.MSG_S2C_MAIL_INIT:
                    {
                        // INIT clears the local mail list and then reads a ushort count of
                        // records. Each DecodeData4Mail call must consume exactly one record for
                        // the next to line up. For example, a count of 3 means three calls.
                        Game.GetInstance().mainShape.ClearMail();
                        ushort wNum = msg.ReaduShort();
                        for (ushort i = 0; i < wNum; i++)
                        {
                            Game.GetInstance().mainShape.DecodeData4Mail(msg);
                        }
                        break;
                    }
                case Command.MSG_S2C_MAIL_ADD:
                    {
                        // ADD carries a single record in the same form as one INIT entry.
                        Game.GetInstance().mainShape.DecodeData4Mail(msg);
                    }                    
                    break;
                case Command.MSG_S2C_MAIL_DEL:
                    {
                        // DEL and REMARK carry only a uint mail id, which is passed to mainShape.
                        UInt32 nID = msg.ReadUInt();
                        Game.GetInstance().mainShape.DelMail(nID);
                    }
                    break;
                case Command.MSG_S2C_MAIL_REMARK:
                    {
                        UInt32 nID = msg.ReadUInt();
                        Game.GetInstance().mainShape.RemarkMail(nID);
                    }
                    break;          
            }
        }
                
        /// <summary>
        /// Both requests carry only the uint mail id. Neither changes local state itself, so the
        /// local list only changes when the MSG_S2C_MAIL_DEL or MSG_S2C_MAIL_REMARK cases run.
        /// </summary>
        public void SendReadMailMsg(UInt32 nID)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_MAIL_READ);
            msg.Add(nID);
            socket.Send(msg);
        }

        public void SendDelMailMsg(UInt32 nID)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_MAIL_DEL);
            msg.Add(nID);
            socket.Send(msg);
        }
        #endregion
    }



}
