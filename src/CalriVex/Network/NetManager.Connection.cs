/*
 * Runs the client side of the game-server connection: outgoing requests for union features, login
 * and session control, the per-frame loop that reads the socket and routes incoming messages, and
 * the handling of battle replies. Each request method builds a UMessage with a command code,
 * appends its arguments in call order and passes it to the shared socket. Update runs every frame.
 * While connected it calls OnMessage, which copies the socket's queue, resets the heartbeat state
 * for each message and dispatches by command category. It also sends a ping after 30 seconds
 * without traffic, and it reconnects or shows a disconnect box when replies stop. The flags
 * bConnect, bMsgOpen, bNetState, bSendPing and nPingTimes are shared by Update, the ping helpers,
 * OnLostNet and OnDisconnect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook;

namespace CalriVex
{
    public partial class NetManager : MonoBehaviour
    {
        //公共变量
        public bool isHideTips = true;

        //获取工会击杀日志记录，刚由战斗结束回来时显示奖励
        void ShowBossReward()
        {
            // Finds the UnionPage object by name. Unlike ShowRobReward, this refreshes the boss
            // result table whenever the object exists, even if it is inactive.
            GameObject obj = CloverUtils.GetUIObjByName("UnionPage");
			if(obj){
				obj.GetComponent<UnionPage>().UpdateBossResultTable();
			}
		}

        //获取工会防守日志记录
        void ShowRobReward()
        {
            GameObject obj = CloverUtils.GetUIObjByName("UnionPage");
            // Needs both a found object and activeSelf, so a hidden UnionPage is not updated here.
            if (obj && obj.activeSelf)
            {
                obj.GetComponent<UnionPage>().UpdateDefendResultTable();
            }
        }

        //创建、入会、踢人等事件后需要触发的方法
        void RefreshUnionManagePage()
        {
            GameObject obj = CloverUtils.GetUIObjByName("UnionManagePage");
            if (obj)
            {
                UnionManagePage script = obj.GetComponent<UnionManagePage>();
                script.RefreshRes();
                script.RefreshHead();
                // Resources and header are always refreshed. The defend list is rebuilt only when
                // cUnionSelect is 2.
                if (script.cUnionSelect == 2)
                {
                    script.UpdateDefend();
                }
            }
        }

        /// <summary>
        /// Starts a union rob battle from the reply stored in UnionDataReader.msg. OnBattleMessage
        /// stores that reply only when pktype is PK_UNION_HARASS. The cooldown for the current
        /// target is added first. Then a random battle scene is chosen and the dungeon ID is set to
        /// -1 before InitTroop decodes the stored message, so this depends on that reply having
        /// arrived.
        /// </summary>
        void Sure2Fight()
        {
            Singleton<UnionDataReader>.GetInstance().AddCDTime4CurRobUnion();
            Battlefield.GetInstance().SetSceneID(Singleton<SceneManager>.GetInstance().GetRandomBattleScene());
            Battlefield.GetInstance().SetDungeonID(-1);
            Battlefield.GetInstance().InitTroop(Singleton<UnionDataReader>.GetInstance().msg);
        }

        /// <summary>
        /// Backs out of a pending fight. With pktype at PK_NULL, a later BATTLE_READY reply is
        /// dropped by OnBattleMessage. With msg cleared, Sure2Fight has no stored reply to use.
        /// </summary>
        void IDontWantFight()
        {
            Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_NULL;
            isSendBattleReadyFlag = false;
            Singleton<UnionDataReader>.GetInstance().msg = null;
        }

        //创建工会
        public void Confirm2CreateUnion(string unionName, ushort icon)
        {
            // Fields go onto the message in the order they are added, so the name comes before the
            // ushort icon.
            USocket.Messages.UMessage msg =
                        new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_CREATE);
            msg.Add(unionName);
            msg.Add(icon);
            // Like the other request methods, this sends through whatever socket is current
            // without checking bConnect.
            socket.Send(msg);
        }

        //解散工会
        public void Confirm2DismissUnion()
        {
            USocket.Messages.UMessage msg =
                        new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_DEL);
            socket.Send(msg);
        }

        //申请加入工会
        public void Apply4JoinUnion(Guid tagUnionGuid)
        {
            USocket.Messages.UMessage msg =
                        new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_APPLY);
            msg.Add(tagUnionGuid);
            socket.Send(msg);
        }

        //同意申请
        public void Agree4JoinApply(Guid tagPlayerGuid)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_APPLY_AGREE);
            msg.Add(tagPlayerGuid);
            socket.Send(msg);
        }

        //删除申请
        public void Delete4JoinApply(Guid tagPlayerGuid)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_APPLY_DEL);
            msg.Add(tagPlayerGuid);
            socket.Send(msg);
        }

        //请求工会防御数据
        public void Quest4UnionResDefData()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_DEFEND_INFO);
            socket.Send(msg);
        }

        //修复防御
        public void MendUnionDefend()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_DEFEND);
            socket.Send(msg);
            // The local repair counter goes up as soon as the request is sent, before any reply
            // arrives.
            Singleton<UnionDataReader>.GetInstance().mendTime++;
        }

        //重置dataflag4Def
        void ResetFlag4DeffendData()
        {
            // Only clears the flag; no request is sent.
            Singleton<UnionDataReader>.GetInstance().flag4DefendData = false;
        }

        // 领取工会福利
        public void GetUnionWelfare(byte type)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_INCOME);
            // The type byte is passed through as given, with no range check here.
            msg.Add(type);
            socket.Send(msg);
        }

        //退出公会
        public void ExitUnion()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_EXIT);
            socket.Send(msg);
        }

        //踢出工会
        public void KickOutUnion(Guid tagPlayerGuid)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_KICKOUT);
            msg.Add(tagPlayerGuid);
            socket.Send(msg);
        }

        //修改职位
        public void ChangePlayerPosition(Guid tagPlayerGuid)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_JOB_CHANGE);
            msg.Add(tagPlayerGuid);
            socket.Send(msg);
        }

        //修改工会头像
        public void ChangeUnionIcon(ushort iconIndex)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_CHANGE_ICON);
            msg.Add(iconIndex);
            socket.Send(msg);
        }

        //禅让工会长
        public void InheritLeader2Player(Guid tagPlayerGuid)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_INHERIT);
            msg.Add(tagPlayerGuid);
            socket.Send(msg);
        }

        // 工会升级
        public void UpGradeUnion()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_LEVEL_UP);
            socket.Send(msg);
        }

        //获取工会基础数据
        public void Quest4UnionAllInfo()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_ALL_INFO);
            socket.Send(msg);
        }

        //获取个人工会数据
        public void Quest4UnionPlayerData()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_MEMBER_DATA);
            socket.Send(msg);
        }

        //获取工会商店实时数据
        public void Quest4UnionProData()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_APPLY_DATA);
            socket.Send(msg);
        }

        //获取工会战报数据
        public void Quest4UnionNews()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_POST_INFO);
            socket.Send(msg);
        }

        //公会捐赠
        public void Donate2Union(byte type)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_CONTRIBUTE);
            msg.Add(type);
            socket.Send(msg);
        }

        //公会商店兑换
        public void UnionShopping(byte rowNum)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_SHOPPING);
            // rowNum is a byte, so only rows 0 to 255 can be addressed.
            msg.Add(rowNum);
            socket.Send(msg);
        }

        public void Quest4UnionSelfBossInfo()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_BOSS_INFO);
            socket.Send(msg);
        }

        public void UnionSBossFeed()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_BOSS_FEED);
            socket.Send(msg);
        }

        public void UnionSelfBossBattleReady()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_BOSS_READY);
            socket.Send(msg);
        }

        public void UnionSelfBossBattleBegin()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_BOSS_BATTLE_BEGIN);
            // Appends a fixed uint 0 after the command; UnionWorldBossBattleBegin sends the same
            // zero field.
            uint equ = (uint)0;
            msg.Add(equ);
            socket.Send(msg);
        }

        public void UnionSelfBossBattleEnd()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_BOSS_BATTLE_END);
            socket.Send(msg);
        }

        public void Quest4UnionSelfBossRank()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_BOSS_RANK);
            socket.Send(msg);
        }

        //刷新自身BOSS页面成绩数据
        void ResetFlag4SelfBossRank()
        {
            // The flag is cleared only while sBossState equals 1; in any other state it keeps its
            // value.
            if (Singleton<UnionDataReader>.GetInstance().sBossState == 1)
            {
                Singleton<UnionDataReader>.GetInstance().flag4SelfBossRData = false;
            }
        }

        public void BuyBuff4UnionWorldBoss(uint buffID)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_SHOP_BUFF);
            msg.Add(buffID);
            socket.Send(msg);
        }

        public void Quest4UnionWorldBossInfo()
        {
            USocket.Messages.UMessage msg =
           new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_MANOR_INFO);
            socket.Send(msg);
        }

        public void UnionWorldBossBattleBegin()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_MANOR_BEGIN);
            // Same fixed uint 0 field as in the self-boss begin request.
            uint equ = (uint)0;
            msg.Add(equ);
            socket.Send(msg);
        }

        public void Quest4UnionWBossRankUData()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_RANK);
            socket.Send(msg);
        }

        //刷新全服排名
        void ResetFlag4UnionRankData()
        {
            // Cleared only while wBossState equals 1; other states leave the rank flag unchanged.
            if (Singleton<UnionDataReader>.GetInstance().wBossState == 1)
            {
                Singleton<UnionDataReader>.GetInstance().flag4UnionRankData = false;
            }
        }

        public void Quest4UnionWBossPData()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_PLAYER_RANK);
            socket.Send(msg);
        }

        //刷新个人排名信息
        void ResetFlag4UnionWBossPRankData()
        {
            // Same gate as the union rank flag: only a wBossState of 1 clears the private rank
            // flag.
            if (Singleton<UnionDataReader>.GetInstance().wBossState == 1)
            {
                Singleton<UnionDataReader>.GetInstance().flag4PrivateRankData = false;
            }
        }

        public void Ready4RobTagUnion(Guid tagGuid)
        {
            // Set before sending. It is cleared again by the BATTLE_READY reply in
            // OnBattleMessage, by IDontWantFight or by ClearFlag.
            isSendBattleReadyFlag = true;
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_ROB_READY);
            msg.Add(tagGuid);
            socket.Send(msg);
        }

        public void Went2Harass(Guid tagGuid)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_UNION_HARASS);
            msg.Add(tagGuid);
            socket.Send(msg);
        }


        public void QuestAllUnionData4FirstLogin()
        {
            // Nothing is sent unless the "Union" feature check passes. Otherwise five requests go
            // out back to back in this order, without waiting for replies in between.
            if (!CloverUtils.IsOpen("Union", false))
                return;
            Quest4UnionAllInfo();
            Quest4UnionPlayerData();
            Quest4UnionProData();
            Quest4UnionSelfBossInfo();
            Quest4UnionWorldBossInfo();
        }

        //公共函数
        public static NetManager getInstance()
        {
            // Creates the instance lazily. On the first call a new GameObject named NetManager
            // gets this component, and DontDestroyOnLoad keeps it across scene loads. Later calls
            // return the stored instance.
            if (instance == null)
            {
                Container = new GameObject();
                Container.name = "NetManager";
                instance = (NetManager)Container.AddComponent(typeof(NetManager));
                GameObject.DontDestroyOnLoad(Container);
            }
            return instance;
        }

        public void ClearFlag()
        {
            // Resets all four flags together, so the next battle flow starts with no request
            // marked as pending.
            isHideTips = true;
            isBattleReadyPage = false;
            isSendBattleReadyFlag = false;
            isSendBattleBeigenFlag = false;
        }
        void Update()
        {
            // Messages are processed only while bConnect is true; the timing checks below still
            // run when it is false.
            if(bConnect)
                OnMessage();
            // All heartbeat and polling timers compare against local DateTime.Now, so they measure
            // wall-clock time on the device.
            DateTime currenttime = DateTime.Now;
            TimeSpan continueTime = currenttime.Subtract(lastchecktime);
            // CheckNetState runs at most once every 10 seconds, and only while bNetState is true.
            // OnLostNet sets it to false and OnDisconnect sets it back to true, so polling pauses
            // while the lost-network box is open.
            if (continueTime.TotalSeconds > 10 && bNetState)//监测网络状况
            {
                Platform.GetInstance().CheckNetState();
                lastchecktime = DateTime.Now;
            }
            // Heartbeat handling starts only once the game has left GameState.NONE.
            if (Game.GetInstance().GetGameState() != GameState.NONE)
            {
                DateTime currenttime2 = DateTime.Now;
                continueTime = currenttime2.Subtract(lastpingtime);
                // A ping is due 30 seconds after lastpingtime. RestPingParam restarts lastpingtime
                // on every incoming message, so pings go out only after 30 seconds of silence.
                // OnSendPing returns early while a ping is still outstanding.
                if (continueTime.TotalSeconds > 30)
                {
                    OnSendPing();
                }
                // 心跳包超时
                if (bSendPing && nPingTimes > 0)
                {
                    // Timeouts are measured from lastpingreturn. Example: the first ping sets
                    // nPingTimes to 1. At 10 seconds without a reply, OnReconnect raises it to 2.
                    // A second timeout raises it to 3 through another reconnect. The third timeout
                    // finds 3 and shows the disconnect box instead, so two reconnects are tried
                    // before giving up.
                    TimeSpan subTimes = DateTime.Now.Subtract(lastpingreturn);
                    if (subTimes.TotalSeconds > 10)
                    {
                        // The waiting page from the 3-second stage is closed first. Setting
                        // bSendPing to false means each timeout is handled only once per attempt.
                        CloverUtils.CloseWaitingPage();
                        bSendPing = false;
                        if (nPingTimes < 3)
                        {
                            OnReconnect();
                        }
                        else
                        {
                            // With bSendPing false and nPingTimes left at 3, this branch does not
                            // repeat on later frames. OnSendPing also stays blocked until an
                            // incoming message resets the counters.
                            MessageBox msgBox = CloverUtils.OpenMessageBox(StringUtil.GetInstance().GetString(1, 2), BaseDef.MSGBOX_TYPE.MSG_OK, OnDisconnect, null);
                            // While Guide.isGuide is set, the box's UIPanel is raised to depth 15
                            // and its Confirm child is moved to the Topmost layer.
                            if (Guide.isGuide && msgBox)
                            {
                                var panel = msgBox.gameObject.GetComponent<UIPanel>();
                                panel.depth = 15;
                                msgBox.transform.Find("Confirm").gameObject.layer = LayerMask.NameToLayer("Topmost");
                            }
                        }
                    }
                    else if (subTimes.TotalSeconds > 3)
                    {
                        // From 3 to 10 seconds without a reply, the waiting page is requested
                        // every frame with zero delay and empty text.
                        CloverUtils.OpenWaitingPage(0.0f, String.Empty);
                    }
                }
            }
            // Catches a socket that has dropped while bConnect still reads true. Once bMsgOpen is
            // set, later frames return here, and since this is the last block nothing else is
            // skipped.
            if (bConnect && !socket.Connected())
            {
                CloverUtils.CloseWaitingPage();
                if (bMsgOpen)
                {
                    return;
                }
                MessageBox msgBox = CloverUtils.OpenMessageBox(StringUtil.GetInstance().GetString(1, 2), BaseDef.MSGBOX_TYPE.MSG_OK, OnDisconnect, null);
                // Same guide-mode adjustment as in the ping-timeout branch.
                if (Guide.isGuide && msgBox)
                {
                    var panel = msgBox.gameObject.GetComponent<UIPanel>();
                    panel.depth = 15;
                    msgBox.transform.Find("Confirm").gameObject.layer = LayerMask.NameToLayer("Topmost");
                }
                // Set after the box opens, so the next frame's check returns early instead of
                // opening another box.
                bMsgOpen = true;
            }
        }
        /// <summary>
        /// Called for every non-null incoming message, so any server traffic counts as a live
        /// connection. The ping counter goes back to 0, both timestamps restart and any waiting
        /// page is closed.
        /// </summary>
        private void RestPingParam()
        {
            bSendPing = false;
            lastpingreturn = DateTime.Now;
            lastpingtime = DateTime.Now;
            nPingTimes = 0;
            CloverUtils.CloseWaitingPage();
        }
        public void OnSendPing()
        {
            // Only one ping may be outstanding; a call while nPingTimes is above 0 sends nothing.
            if (nPingTimes > 0)
                return;
            SendPingMsg();
            lastpingtime = DateTime.Now;
            nPingTimes++;
            lastpingreturn = DateTime.Now;
            bSendPing = true;
        }
        private void OnReconnect()
        {
            // Counts as another ping attempt, so the next 10-second timeout is measured from this
            // reconnect. A new socket is opened to strGSIP and nGSPort. Only if that succeeds is a
            // reconnect login sent with nSingCode and the main shape ID. On failure only the
            // counters change, and the next timeout moves on to the next stage.
            lastpingtime = DateTime.Now;
            nPingTimes++;
            lastpingreturn = DateTime.Now;
            bSendPing = true;
            if (ResetServer(strGSIP, nGSPort))
            {
                USocket.Messages.UMessage rMsg = new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_LOGIN_RECONNECT);
                rMsg.Add(nSingCode);
                rMsg.Add(Game.GetInstance().mainShape.ID);
                socket.Send(rMsg);
            }
        }
        public void OnLostNet()
        {
            // Ignored during LOADING and while a box is already open. Clearing bNetState stops
            // CheckNetState polling in Update until OnDisconnect restores it.
            if (Game.GetInstance().GetGameState() == GameState.LOADING)
                return;
            if (bMsgOpen)
            {
                return;
            }
            bNetState = false;
            MessageBox msgBox = CloverUtils.OpenMessageBox(StringUtil.GetInstance().GetString(1, 3), BaseDef.MSGBOX_TYPE.MSG_OK, OnDisconnect, null);
            bMsgOpen = true;

            // Same guide-mode adjustment as in the ping-timeout branch.
            if (Guide.isGuide && msgBox)
            {
                var panel = msgBox.gameObject.GetComponent<UIPanel>();
                panel.depth = 15;
                msgBox.transform.Find("Confirm").gameObject.layer = LayerMask.NameToLayer("Topmost");
            }
        }
        private void OnDisconnect()
        {
            // OK handler for every lost-connection box. It clears bMsgOpen so a later failure can
            // open a new box and re-enables net-state polling. It always closes the socket, and
            // inside an active session it also quits the game and calls ChangeRgn(0).
            bMsgOpen = false;
            bNetState = true;
            if (Game.GetInstance().GetGameState() != GameState.NONE)
            {
                Disconnect();
                Game.GetInstance().QuitGame();
                Game.GetInstance().ChangeRgn(0);
            }
            else
            {
                Disconnect();
            }
        }

        /// <summary>
        /// 链接服务器
        /// </summary>
        /// <returns></returns>
        public bool ConnectServer()
        {
            // Connects with the stored strIP and port. bNetState is set to true only on success; a
            // failure leaves it unchanged.
            bConnect = socket.SocketConnection(strIP, port);
            if (bConnect)
            {
                bNetState = true;
            }
            return bConnect;
        }
        public bool ResetServer(string Ip, int nPort)
        {
            // The old socket is closed and replaced by a new UnitySocket. OnMessage reads the
            // socket field, so messages still queued in the old object are no longer read.
            // bNetState is not touched here.
            Disconnect();
            socket = null;
            socket = new USocket.Net.UnitySocket();
            bConnect = socket.SocketConnection(Ip, nPort);
            return bConnect;
        }
        public void Disconnect()
        {
            // bConnect goes false before the socket is closed, so Update stops calling OnMessage
            // and skips its dropped-socket check.
            bConnect = false;
            socket.close();
        }
        /// <summary>
        /// 连接状态
        /// </summary>
        /// <returns></returns>
        public bool GetIsConnect()
        {
            return bConnect;
        }

        /// <summary>
        /// 登录服务器
        /// </summary>
        /// <param name="name">账号名称</param>
        /// <param name="psw">密码</param>
        public void LoginServer(string name, string psw)
        {
            // An empty or null psw leaves _psw as an empty string rather than hashing it.
            string _psw = "";
            if (!string.IsNullOrEmpty(psw))
            {
                _psw = MD5Helper.GetMd5String(psw);//密码加密成32位md5
            }
            string text = "1.0.0";
            // The version string, the mode as a ushort and the name are always sent. After that
            // come the hashed password only for LM_OURS and the password as given for any mode
            // other than LM_DEFAULT and LM_OURS. LM_RK additionally sends the ushort channel ID
            // after the password. LM_DEFAULT sends no password field.
            USocket.Messages.UMessage msg = new USocket.Messages.UMessage(65281u);
            msg.Add(text);
            msg.Add((ushort)Platform.GetInstance().eLoginMode);
            msg.Add(name);
            if (Platform.GetInstance().eLoginMode == BaseDef.eLoginMode.LM_OURS)
            {
                msg.Add(_psw);
            }
            if (Platform.GetInstance().eLoginMode != BaseDef.eLoginMode.LM_DEFAULT
                && Platform.GetInstance().eLoginMode != BaseDef.eLoginMode.LM_OURS)
            {
                msg.Add(psw);
            }
            if (Platform.GetInstance().eLoginMode == BaseDef.eLoginMode.LM_RK)
            {
                ushort channelId = Platform.GetInstance().ChannelId;
                msg.Add(channelId);
                DebugUtil.GetInstance().Log("渠道号:" + channelId);
            }
            socket.Send(msg);
        }

        /// <summary>
        /// 发送心跳包
        /// </summary>
        private void SendPingMsg()
        {
            USocket.Messages.UMessage msg = new USocket.Messages.UMessage((uint)USocket.Cmd.Command.MSG_C2S_LOGIN_PING);
            socket.Send(msg);
        }

        /// <summary>
        /// 查询角色的基础数据
        /// </summary>
        public void QuestPlayerBaseData()
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage(65282u);
            socket.Send(msg);
        }

        /// <summary>
        /// 进入游戏场景
        /// </summary>
        public void QuestEnterGame(int serverID, Guid guid)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage(65283u);
            msg.Add(serverID);
            msg.Add(guid);
            socket.Send(msg);
        }

        /// <summary>
        /// 发送退出包
        /// </summary>
        public void SendExitToLoginServer(int Flag = 0)
        {
            USocket.Messages.UMessage msg =
            new USocket.Messages.UMessage(65284u);
            msg.Add(Flag);//0=玩家主动退出,1=中断退出
            socket.Send(msg);
        }

        /// <summary>
        /// 监听服务器消息
        /// </summary>
        public void OnMessage()
        {
            // Takes a copy of the received messages and works through it in queue order, so
            // everything received so far is handled within one Update call. Null entries are
            // skipped without resetting the heartbeat.
            Queue<USocket.Messages.IScsMessage> msgQueue = socket.CopyMessage();
            while (msgQueue.Count > 0)
            {
                USocket.Messages.UMessage msg = (USocket.Messages.UMessage)msgQueue.Dequeue();
                if (msg == null)
                    continue;
                // Each received message resets the heartbeat state, so steady server traffic keeps
                // pings from being sent.
                RestPingParam();
                uint cmd = msg.GetMsgType();
                // Clearing the low 8 bits of the type gives the category; for example, 0x0A07
                // becomes 0x0A00. The full type stays in msg for the category handler. PLAYER and
                // SKILL categories are matched but ignored, and categories not listed match no
                // case and are dropped.
                switch ((USocket.Cmd.Command)(cmd - (cmd & 0xff)))
                {
                    //##角色部分####################################################################
                    case USocket.Cmd.Command.MSG_S2C_PLAYER:
                        break;
                    //##技能部分####################################################################
                    case USocket.Cmd.Command.MSG_S2C_SKILL:
                        break;
                    //##登陆服务器部分#############################################################
                    case USocket.Cmd.Command.MSG_S2C:
                    case USocket.Cmd.Command.MSG_L2C:
                        // Both login categories go to the same handler.
                        OnLoginMessage(msg);
                        break;
                    //##场景#######################################################################
                    case USocket.Cmd.Command.MSG_S2C_RGN:
                        OnRgnMessage(msg);
                        break;
                    //##杂项#######################################################################
                    case USocket.Cmd.Command.MSG_S2C_OTHER:
                        OnOtherMessage(msg);
                        break;
                    //##生物####################################################
                    case USocket.Cmd.Command.MSG_S2C_SHAPE:
                        OnShapeMessage(msg);
                        break;
                    //##道具#######################################################################
                    case USocket.Cmd.Command.MSG_S2C_GOODS:
                        OnGoodsMessage(msg);
                        break;
                    //##任务#######################################################################
                    case USocket.Cmd.Command.MSG_S2C_QUEST:
                        OnQuestMessage(msg);
                        break;
                    //##战斗#######################################################################
                    case USocket.Cmd.Command.MSG_S2C_BATTLE:
                        OnBattleMessage(msg);
                        break;
                    //##商店_神秘商店_活动商店_充值##############################################################
                    case USocket.Cmd.Command.MSG_S2C_SHOP:
                        OnShopMessage(msg);
                        break;
                    //##好友#######################################################################
                    case USocket.Cmd.Command.MSG_S2C_FRIEND:
                        OnFriendMessage(msg);
                        break;
                    //##兵种#######################################################################
                    case USocket.Cmd.Command.MSG_S2C_ARMY:
                        OnTroopMessage(msg);
                        break;
                    //##招募#######################################################################
                    case USocket.Cmd.Command.MSG_S2C_RECRUIT:
                        OnRecruitMessage(msg);
                        break;
                    //##排行榜#######################################################################
                    case USocket.Cmd.Command.MSG_S2C_RANK:
                        OnRankMessage(msg);
                        break;
                    //##邮件#######################################################################
                    case USocket.Cmd.Command.MSG_S2C_MAIL:
                        OnMailMessage(msg);
                        break;
                    //##竞技场#####################################################################
                    case USocket.Cmd.Command.MSG_S2C_ASYN:
                        OnPVPMessage(msg);
                        break;
                    //##通天塔#####################################################################
                    case USocket.Cmd.Command.MSG_S2C_GATE:
                        OnGateMessage(msg);
                        break;
                    //##世界boss###################################################################
                    case USocket.Cmd.Command.MSG_S2C_BOSS:
                        OnBossMessage(msg); // BaseWorldBoss.cs 
                        break;
                    //##边境据点###################################################################
                    case USocket.Cmd.Command.MSG_S2C_MANOR:
                        OnBorderlandsMessage(msg);
                        break;
                    //##无尽试炼###################################################################
                    case USocket.Cmd.Command.MSG_S2C_CAPTURE:
                        OnCaptureMessage(msg);
                        break;
                    //##公会起义##################################################################
                    case USocket.Cmd.Command.MSG_S2C_UNION:
                        OnUnionMessage(msg); // OnUnionMessage.cs
                        break;
                    //##征兵#######################################################################
                    case USocket.Cmd.Command.MSG_S2C_CONSCRIPTION:
                        OnConscriptionMessage(msg);// OnConscriptionMessage.cs
                        break;


                }
            }
        }
        public void OnBattleMessage(USocket.Messages.UMessage msg)
        {
            // Switches on the full message type, not the category. Each case reads its fields one
            // after another, so adding or reordering a read shifts every field after it.
            USocket.Cmd.Command sub = (USocket.Cmd.Command)msg.GetMsgType();
            switch (sub)
            {
                case USocket.Cmd.Command.MSG_S2C_BATTLE_READY:
                    // Clears the pending flag set by Ready4RobTagUnion, then pktype decides what
                    // happens. PK_UNION_HARASS stores the message for Sure2Fight, PK_NULL and
                    // PK_SPECIAL drop it, and any other type sets up troops at once.
                    isSendBattleReadyFlag = false;
                    if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_UNION_HARASS)
                    {
                        Singleton<UnionDataReader>.GetInstance().msg = msg;
                        break;
                    }
                    if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_NULL)
                        break;
                    if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_SPECIAL)
                    {
                        break;
                    }
                    //普通战
                    Battlefield.GetInstance().InitTroop(msg);
                    break;

                //战斗结束
                case USocket.Cmd.Command.MSG_S2C_BATTLE_END:
                    {
                        // open ResultPage
                        BattleResultPage resultPage = Battlefield.GetInstance().resultPage;
                        // Reuses Battlefield's result page if there is one, otherwise creates it.
                        // The page is filled and scheduled for update before the dungeon state
                        // changes. Outside the BATTLE state, the page is destroyed right after
                        // decoding, so it does not stay on screen.
                        if (resultPage == null)
                        {
                            resultPage = UIFactory.Creator<BattleResultPage>("UI/Battle/", "BattleResultPage", true, true, false);
                        }
                        resultPage.DecodeFormData(msg);
                        resultPage.DelyUpdate();
                        Battlefield.GetInstance().UpdateDungeon();
                        Battlefield.GetInstance().init = false;

                        if (Game.GetInstance().GetGameState() != GameState.BATTLE)
                        {
                            UnityEngine.Object.Destroy(resultPage.gameObject);
                        }
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_BATTLE_ROLL_PRE:
                    {
                        //重置
                        ushort leftTime = msg.ReaduShort();
                        ushort cost4EraseCD = msg.ReaduShort();
                        // leftTime is in seconds and is added to server time to get an absolute
                        // end; for example, 90 at server time 12:00:00 gives a cdTime of 12:01:30.
                        // Both fields are read before the page check, so they are consumed even
                        // when RaidsPage is closed.
                        GameObject activeObj = CloverUtils.GetUIObjByName("RaidsPage");
                        if (activeObj)
                        {
                            SDPage tmpSD = activeObj.GetComponent<SDPage>();
                            tmpSD.cdTime = Game.GetInstance().GetServerTime().AddSeconds((double)leftTime);
                            tmpSD.UpdateCost4EraseCD(cost4EraseCD);
                        }
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_BATTLE_ROLL:
                    {
                        //扫荡
                        uint dungeonID = msg.ReadUInt();
                        // The dungeon's remaining count is decreased whether or not RaidsPage is
                        // open, and the dungeonDic lookup needs the ID to be present. Rewards and
                        // the draw count are read and applied only when the page is open.
                        Game.GetInstance().mainShape.dungeonDic[(int)dungeonID].DecreaseTimes();
                        GameObject activeObj = CloverUtils.GetUIObjByName("RaidsPage");
                        if (activeObj)
                        {
                            SDPage tmpSD = activeObj.GetComponent<SDPage>();
                            tmpSD.rewardList.Clear();
                            tmpSD.dungeonData = Game.GetInstance().mainShape.dungeonDic[(int)dungeonID];
                            //奖品处理
                            ushort rows = msg.ReaduShort();
                            // The row count comes first, followed by pairs of a uint goods ID and
                            // a ushort type. With rows = 2, the reads are ID, type, ID, type.
                            for (int i = 0; i < rows; i++)
                            {
                                uint iGoodsID = msg.ReadUInt();
                                ushort uType = msg.ReaduShort();
                                Goods tmpGoods = Singleton<GoodsReader>.GetInstance().FindGoods(iGoodsID);
                                EachGoods tmpGood = new EachGoods(uType, tmpGoods);
                                tmpSD.AddToGoodsList(tmpGood);
                            }
                            tmpSD.AppendData((int)dungeonID);
                            //临时处理
                            ushort drawTimes = msg.ReaduShort();
                            // A nonzero drawTimes adds that many lottery draws to the main shape
                            // and shows a tip.
                            if (drawTimes != 0)
                            {
                                Game.GetInstance().mainShape.AddLottery(drawTimes);
                                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 87), null, 0, true, 0.8f);
                            }
                        }
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_BATTLE_ROLL_ERASE_CD:
                    {
                        GameObject activeObj = CloverUtils.GetUIObjByName("RaidsPage");
                        if (activeObj)
                        {
                            SDPage tmpSD = activeObj.GetComponent<SDPage>();
                            tmpSD.ResetSdCDTime();
                        }
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_BATTLE_CHAPTER_RESET:
                    {
                        int dungeonID = msg.ReadInt();
                        // The dungeon ID here is read as an int, unlike the uint in the sweep
                        // reply.
                        Singleton<DungeonDataReader>.GetInstance().ResetTagDungeonTimes(dungeonID);
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_BATTLE_DOLOTTERY_PRE:
                    {
                        // The VIP draw count comes from a signed short read, and the ActivityPage
                        // refresh happens only if that page is open.
                        Game.GetInstance().mainShape.dwVipLotTimes = msg.ReadShort();
                        GameObject activeObj = CloverUtils.GetUIObjByName("ActivityPage");
                        if (activeObj)
                        {
                            ActivityPage tmpAP = activeObj.GetComponent<ActivityPage>();
                            tmpAP.SpecialUpdate();
                        }
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_BATTLE_LOTTERY:
                    {
                        byte type = msg.ReadByte();
                        ushort itemID = msg.ReaduShort();
                        ushort costID = msg.ReaduShort();
                        uint goodsID = msg.ReadUInt();
                        int count = msg.ReadInt();

                        // Type 1 calls DecreaseLottery with itemID, type 2 calls
                        // DecreaseVipLotTimes, and other types change neither. With LottoPage
                        // open, the result goes to the page with costID cast to a byte, so 300
                        // would arrive as 44. Otherwise a tip is shown and a line such as "Gem  X
                        // 3" followed by a newline is appended to lotResult.
                        if (type == 1)
                            Game.GetInstance().mainShape.DecreaseLottery(itemID);
                        else if (type == 2)
                            Game.GetInstance().mainShape.DecreaseVipLotTimes();
                        GameObject activeObj = CloverUtils.GetUIObjByName("LottoPage");
                        if (activeObj)
                        {
                            LottoPage lottoPage = activeObj.GetComponent<LottoPage>();
                            lottoPage.getNew = true;
                            lottoPage.SetResult((byte)costID, goodsID, count);
                        }
                        else
                        {
                            Goods targetGood = Singleton<GoodsReader>.GetInstance().FindGoods(goodsID);
                            if (targetGood != null)
                            {
                                Game.GetInstance().ShowTips(targetGood.strName, targetGood.strImage, count, true, 0.8f);
                                Game.GetInstance().mainShape.lotResult += targetGood.strName + "  X " + count + "\n";
                            }
                        }
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_BATTLE_RELIEF: // 通用暴击&暴击次数
                    {
                        // Both fields are read and discarded; nothing else is done with this
                        // reply.
                        msg.ReaduShort();
                        msg.ReadInt();
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_BATTLE_CHAPTER_STAR:
                    {
                        ushort chapterID = msg.ReaduShort();
                        ushort goalID = msg.ReaduShort();
                        // Records the reward for the chapter and goal, then refreshes DungeonPage
                        // only if it is open.
                        Singleton<ChapterDataReader>.GetInstance().UpdateReward(chapterID, goalID);
                        // now refresh ui
                        GameObject activeUI = CloverUtils.GetUIObjByName("DungeonPage");
                        if (activeUI)
                        {
                            DungeonPage dPage = activeUI.GetComponent<DungeonPage>();
                            dPage.DelyUpdate();
                        }
                    }
                    break;

                case USocket.Cmd.Command.MSG_S2C_BATTLE_CHAPTER_STATE:
                    {
                        ushort rows = msg.ReaduShort();
                        // The count is followed by that many (typeID, targetID) pairs, each passed
                        // to UpdateRewardState.
                        for (ushort i = 0; i < rows; i++)
                        {
                            ushort typeID = msg.ReaduShort();
                            ushort targetID = msg.ReaduShort();
                            Singleton<ChapterDataReader>.GetInstance().UpdateRewardState(typeID, targetID);
                        }

                    }
                    break;

                case USocket.Cmd.Command.MSG_S2C_BATTLE_FAIL:
                    // 战斗异常型失败
                    Battlefield.GetInstance().ForceEnd();
                    break;
                case USocket.Cmd.Command.MSG_S2C_BATTLE_AUTO:
                    {
                        byte isWin = msg.ReadByte();
                        // Any nonzero byte counts as a win. In the GT4 state, the ready flag is
                        // cleared, the enemy is removed, the result is stored as an sbyte, and
                        // ResultOP runs only on a loss. In the BATTLE state, the quick ending runs
                        // only for PK_GATE or PK_NULL; other pk types only keep isWin.
                        if (isWin == 0)
                            Battlefield.GetInstance().isWin = false;
                        else
                            Battlefield.GetInstance().isWin = true;

                        if (Game.GetInstance().GetGameState() == GameState.GT4)
                        {
                            isSendBattleReadyFlag = false;
                            Singleton<GT4>.GetInstance().DestroyEnemy();
                            Singleton<GT4>.GetInstance().cLastResult = (sbyte)isWin;
                            if (isWin == 0)
                            {
                                Singleton<GT4>.GetInstance().ResultOP();
                            }
                        }
                        else if (Game.GetInstance().GetGameState() == GameState.BATTLE)
                        {
                            // 通天塔特殊处理
                            if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_GATE)
                            {
                                Battlefield.GetInstance().isQuickResult = true;
                                Battlefield.GetInstance().init = false;
                                // PK_GATE and PK_NULL take the same steps: isQuickResult is set,
                                // init is cleared, then BattleEnd runs.
                                Battlefield.GetInstance().BattleEnd();
                            }
                            else
                            {
                                if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_NULL)//跳转到结果UI
                                {
                                    Battlefield.GetInstance().isQuickResult = true;
                                    Battlefield.GetInstance().init = false;
                                    Battlefield.GetInstance().BattleEnd();
                                }
                            }
                        }
                    }
                    break;
                case USocket.Cmd.Command.MSG_S2C_BATTLE_INVALID:
                    // An invalid battle is ended the same way as an abnormal failure.
                    Battlefield.GetInstance().ForceEnd();
                    break;
                case USocket.Cmd.Command.MSG_S2C_BATTLE_RESULT:
                case USocket.Cmd.Command.MSG_S2C_BATTLE_FINISH:
                    // Result and finish replies are accepted without handling, and unknown types
                    // fall through to the empty default.
                    break;
                default:
                    break;
            }
        }
    }

}
