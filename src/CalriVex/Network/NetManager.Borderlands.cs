/*
 * Decodes and sends the messages for two server-driven features, border holdings and capture, as
 * part of NetManager. OnBorderlandsMessage and OnCaptureMessage switch on the message's Command
 * and read fields in exact wire order. They write the results into the BorderlandsReader,
 * HRobDataReader and PVPDataReader singletons, then refresh whichever UI page can currently be
 * found. The other methods build a UMessage, append arguments in the order the server expects, and
 * send it on the shared socket. Battle-start requests set isSendBattleReadyFlag to block repeat
 * sends, and the two forbid messages clear it again. Full-data messages rebuild collections from
 * scratch, while add and delete messages patch them in place.
 */
using UnityEngine;
using System;
using USocket.Net;
using USocket.Messages;
using System.Collections.Generic;
using BaseDef;
using USocket.Cmd;

namespace CalriVex
{
    public partial class NetManager : MonoBehaviour
    {
        /// <summary>
        /// Static reference to the NetManager; the forbid handlers reach the battle flags through
        /// getInstance() rather than this.
        /// </summary>
        static private NetManager instance = null;
        public static GameObject Container;
        public string strIP;
        public int port;
        private string strGSIP;
        private int nGSPort;
        private int nSingCode;
        /// <summary>
        /// Every outgoing request in these methods goes through this one socket, so all sends share
        /// its connection state.
        /// </summary>
        private UnitySocket socket = new UnitySocket();
        private bool bConnect;
        public bool bNetState;
        private bool bMsgOpen;
        public List<string> listChat;
        private DateTime lastchecktime;
        private DateTime lastpingtime;
        private DateTime lastpingreturn;
        private int nPingTimes;
        private bool bSendPing;
        public bool isBattleReadyPage;
        /// <summary>
        /// Set to true by BattleReady4PVE, BattleReady4PVP and GetReady4Catch so a second tap
        /// cannot send another battle request. The forbid handlers for manor and capture reset it
        /// to false.
        /// </summary>
        public bool isSendBattleReadyFlag;
        /// <summary>
        /// Cleared alongside isSendBattleReadyFlag whenever the server forbids a border or capture
        /// battle.
        /// </summary>
        public bool isSendBattleBeigenFlag;
        private ushort cBuyTiliCount;
        private ushort wbTilitimes;
        private ushort wCost4BuyTili;
        public static ushort maxTimesA;
        public static ushort maxTimesB;

        #region Border
        /// <summary>
        /// Routes every border (manor) server message. Each case must consume exactly the fields
        /// the server wrote, in the same order, because UMessage reads are sequential.
        /// </summary>
        public void OnBorderlandsMessage(UMessage msg)
        {
            // The numeric message type is cast to Command. Values with no matching case fall
            // through to default and are ignored.
            Command cmdHeader = (Command)msg.GetMsgType();
            switch (cmdHeader)
            {
                case Command.MSG_S2C_MANOR_CHANGE_STATE:
                    {
                        // The holding ID and its new state byte are handed straight to
                        // UpdateBorderState. The log line only echoes them.
                        ushort wID = msg.ReaduShort();
                        byte cState = msg.ReadByte();
                        Singleton<BorderlandsReader>.GetInstance().UpdateBorderState(wID, cState);
                        Debug.Log("ID:" + wID + " state:" + cState);
                    }
                    break;
                case Command.MSG_S2C_MANOR_BASE_ACTIVE_DATA://攻打据点数据
                    {
                        // The reader decodes the rest of the payload itself, so this handler reads
                        // nothing from msg.
                        Singleton<BorderlandsReader>.GetInstance().DecodeBorderRobData(msg);
                    }
                    break;
                case Command.MSG_S2C_MANOR_PASSIVE_DATA://复仇数据
                    {
                        // The full revenge list replaces the old one, so it is cleared before the
                        // count-prefixed entries are read.
                        Singleton<BorderlandsReader>.GetInstance().revangeList.Clear();
                        // A count of 0 leaves the list empty, still marks the data as received,
                        // and does not light the notice icon below.
                        ushort wTotal = msg.ReaduShort();
                        for (int i = 0; i < wTotal; ++i)
                        {
                            RevangeData data = new RevangeData();
                            data.guid = msg.ReadGuid();
                            data.name = msg.ReadString();
                            data.wMilitaryRank = msg.ReaduShort();
                            data.cSex = msg.ReadByte();
                            data.dwRobTime = msg.ReadUInt();
                            data.level = msg.ReaduShort();
                            data.fight = msg.ReadUInt();

                            // Each entry ends with its own count-prefixed list of goods, given as
                            // ID and count pairs. A count of 0 leaves goodsList as constructed.
                            ushort wGoodsCount = msg.ReaduShort();
                            for (int m = 0; m < wGoodsCount; ++m)
                            {
                                BaseDef.tagDropGoods goods = new BaseDef.tagDropGoods();
                                goods.nGoodsID = msg.ReadUInt();
                                goods.nCount = msg.ReadUInt();
                                data.goodsList.Add(goods);
                            }
                            Singleton<BorderlandsReader>.GetInstance().revangeList.Add(data);
                        }

                        Singleton<BorderlandsReader>.GetInstance().bRevangeSend = true;//收到消息了
                        // The rob page is refreshed only if it currently exists. Otherwise it
                        // picks up revangeList whenever it next reads the reader.
                        GameObject robPage = CloverUtils.GetUIObjByName("BorderRobPage");
                        if (robPage != null)
                        {
                            robPage.GetComponent<BorderRobPage>().UpdateView();
                        }

                        GameObject borderPage = CloverUtils.GetUIObjByName("BorderlandsPage");
                        // For example, wTotal 3 turns the "BottomAnchor/RobRev/Notice" child on,
                        // while wTotal 0 leaves its current state alone. The Unity object's bool
                        // conversion treats a destroyed page as absent.
                        if (borderPage && wTotal > 0)
                        {
                            borderPage.transform.Find("BottomAnchor/RobRev/Notice").gameObject.SetActive(true);
                        }
                    }
                    break;
                case Command.MSG_S2C_MANOR_ADD_REVENGE_INFO:
                    {
                        // A single new revenge entry with the same layout as one entry of the
                        // passive list. It is appended rather than replacing the list.
                        RevangeData data = new RevangeData();
                        data.guid = msg.ReadGuid();
                        data.name = msg.ReadString();
                        data.wMilitaryRank = msg.ReaduShort();
                        data.cSex = msg.ReadByte();
                        data.dwRobTime = msg.ReadUInt();
                        data.level = msg.ReaduShort();
                        data.fight = msg.ReadUInt();
                        ushort wGoodsCount = msg.ReaduShort();
                        for (int m = 0; m < wGoodsCount; ++m)
                        {
                            BaseDef.tagDropGoods goods = new BaseDef.tagDropGoods();
                            goods.nGoodsID = msg.ReadUInt();
                            goods.nCount = msg.ReadUInt();
                            data.goodsList.Add(goods);
                        }
                        Singleton<BorderlandsReader>.GetInstance().revangeList.Add(data);

                        // dwRobTime arrives in the server's time format and is converted to a
                        // DateTime before it becomes a short-info entry of category 4.
                        DateTime dt = CloverUtils.CPlusTime2CSharp(data.dwRobTime);
                        Game.GetInstance().AddNewShortInfo(4, dt, data.name);
                        AudioContorller.GetInstance().Play("Audio/xiaoxi");
                        GameObject robPage = CloverUtils.GetUIObjByName("BorderRobPage");
                        if (robPage != null)
                        {
                            robPage.GetComponent<BorderRobPage>().UpdateView();
                        }
                        GameObject borderPage = CloverUtils.GetUIObjByName("BorderlandsPage");
                        // The notice is lit unconditionally here, since a new entry has just been
                        // added.
                        if (borderPage != null)
                        {
                            borderPage.transform.Find("BottomAnchor/RobRev/Notice").gameObject.SetActive(true);
                        }

                        string strMsg = string.Format(StringUtil.GetInstance().GetString(14, 850), data.name);//"%s攻陷了您的要塞"
                        Game.GetInstance().AddChatText(3, null, strMsg);
                    }
                    break;
                case Command.MSG_S2C_MANOR_LEVEL_UP:
                    {
                        ushort wID = msg.ReaduShort();
                        ushort wLevel = msg.ReaduShort();
                        // The new level is passed through the same UpdateBorderState call used for
                        // state changes.
                        Singleton<BorderlandsReader>.GetInstance().UpdateBorderState(wID, wLevel);
                        // Re-requests MSG_C2S_MANOR_DATA so that the MSG_S2C_MANOR_DATA reply can
                        // refresh rewards and times after the level-up.
                        QuestBorderData();
                        GameObject page = CloverUtils.GetUIObjByName("BorderlandsPage");
                        if (page != null)
                        {
                            page.GetComponent<BorderlandsPage>().SpecialUpdate();
                        }
                    }
                    break;
                case Command.MSG_S2C_MANOR_DATA:
                    {
                        // The page decodes the rest of msg itself. If the page is not found the
                        // payload is simply left unread.
                        GameObject page = CloverUtils.GetUIObjUnderCameraByName("BorderlandsPage");
                        if (page != null)
                        {
                            page.GetComponent<BorderlandsPage>().UpdateRewardAndTimes(msg);
                        }
                    }
                    break;
                case Command.MSG_S2C_MANOR_BATTLE_END:
                    {
                        // The count-prefixed drop list replaces the previous one. Each pair passes
                        // ReadUInt then ReadInt as Add's two arguments, which C# evaluates left to
                        // right, so the wire order is kept.
                        ushort wCount = msg.ReaduShort();
                        Singleton<BorderlandsReader>.GetInstance().dropGoodsList.Clear();
                        for (int i = 0; i < wCount; ++i)
                        {
                            Singleton<BorderlandsReader>.GetInstance().dropGoodsList.Add(msg.ReadUInt(), msg.ReadInt());
                        }
                        // The revenge target is removed only when Battlefield reports a win, but
                        // RobWin runs in both outcomes.
                        if (Battlefield.GetInstance().isWin)
                        {
                            Singleton<BorderlandsReader>.GetInstance().DeleteRevangeTarget();
                        }
                        Singleton<BorderlandsReader>.GetInstance().RobWin();
                    }
                    break;
                case Command.MSG_S2C_MANOR_TRAIN:
                    {
                        // All four fields are always read. Result 1 adds the troop at wPos, result
                        // 2 removes it, and any other result changes nothing.
                        System.Guid guid = msg.ReadGuid();
                        ushort wPos = msg.ReaduShort();
                        byte cType = msg.ReadByte();
                        byte result = msg.ReadByte();
                        if (1 == result)
                        {
                            Singleton<BorderlandsReader>.GetInstance().AddTrainingTroop(guid, wPos, cType);
                        }
                        else if (2 == result)
                        {
                            Singleton<BorderlandsReader>.GetInstance().RomoveTrainingTroop(guid, wPos);
                        }
                    }
                    break;
                case Command.MSG_S2C_MANOR_INCOME_GET:
                    {
                        GameObject page = CloverUtils.GetUIObjByName("BorderlandsPage");
                        if (page != null)
                        {
                            // As with MSG_S2C_MANOR_DATA, the page parses the income payload from
                            // msg.
                            page.GetComponent<BorderlandsPage>().UpdateReward(msg);
                        }
                    }
                    break;
                case Command.MSG_S2C_MANOR_FORBID_BATTLE:
                    {
                        // The server refused the battle. Both send flags are reset so a new
                        // BattleReady request is not blocked by the early-return guard.
                        getInstance().isSendBattleReadyFlag = false;
                        getInstance().isSendBattleBeigenFlag = false;

                        GameObject cardUI = CloverUtils.GetUIObjByName("BattleCardUI");
                        // If the card-selection UI is open it is backed out of and destroyed
                        // before the tip is shown, in that order.
                        if (cardUI)
                        {
                            DragCardsOn3D page = cardUI.GetComponent<DragCardsOn3D>();
                            page.Back();
                            page.DestroyPage();
                        }
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 205), null, 0);
                    }
                    break;
                case Command.MSG_S2C_MANOR_SHOP_PRE:
                    {
                        // Sets the absolute used count for each listed shop row. Shop IDs that
                        // GetTagRowBorderShopData cannot resolve are skipped without error.
                        ushort wRowNum = msg.ReaduShort();
                        for (int i = 0; i < wRowNum; ++i)
                        {
                            ushort wShopid = msg.ReaduShort();
                            ushort wTime = msg.ReaduShort();
                            BorderShopData data = Singleton<BorderlandsReader>.GetInstance().GetTagRowBorderShopData(wShopid);
                            if (data != null)
                            {
                                data.usedTime = wTime;
                            }
                        }
                        GameObject page = CloverUtils.GetUIObjUnderCameraByName("BorderShopPage");
                        // Only pages that are both found and active are refreshed, so a hidden
                        // shop page keeps stale item states until it refreshes itself.
                        if (page && page.activeSelf)
                        {
                            page.GetComponent<BorderShopPage>().UpdateAllItemState();
                        }
                        page = CloverUtils.GetUIObjUnderCameraByName("GateShopPage");
                        if (page && page.activeSelf)
                        {
                            page.GetComponent<GateShopPage>().Refresh();
                        }
                    }
                    break;
                case Command.MSG_S2C_MANOR_SHOP:
                    {
                        // One purchase confirmation. The local used count is increased by 1 rather
                        // than replaced with a server value, so it relies on
                        // MSG_S2C_MANOR_SHOP_PRE having set the base.
                        ushort wShopID = msg.ReaduShort();
                        BorderShopData data = Singleton<BorderlandsReader>.GetInstance().GetTagRowBorderShopData(wShopID);
                        if (data != null)
                        {
                            data.usedTime += 1;
                        }
                        GameObject page = CloverUtils.GetUIObjByName("BorderlandsPage");
                        if (page)
                        {
                            BorderlandsPage borderPage = page.GetComponent<BorderlandsPage>();
                            // Resources are updated first, and the embedded shop page is refreshed
                            // only while its GameObject is active.
                            borderPage.UpdateRes();
                            if (borderPage.shopPage.gameObject.activeSelf)
                            {
                                borderPage.shopPage.UpdateAllItemState();
                            }
                        }
                        page = CloverUtils.GetUIObjUnderCameraByName("GateShopPage");
                        if (page && page.activeSelf)
                        {
                            page.GetComponent<GateShopPage>().Refresh();
                        }
                    }
                    break;
                case Command.MSG_S2C_MANOR_SPEED_TRAIN:
                    {
                        // Sets the finish time for the training slot at wPos to the raw nTime
                        // value sent by the server.
                        ushort wPos = msg.ReaduShort();
                        uint nTime = msg.ReadUInt();
                        Singleton<BorderlandsReader>.GetInstance().SetTrainingFinishTime(wPos, nTime);
                    }
                    break;
                // Recognised but nothing is read from its payload.
                case Command.MSG_S2C_MANOR_ADD_ARMYTRAIN:
                    break;
                default:
                    break;
            }
        }
        #endregion


        #region Border
        /// <summary>
        /// Starts a PvE border battle against holding wID. It returns at once while a previous
        /// request is still pending, meaning isSendBattleReadyFlag is still set.
        /// </summary>
        public void BattleReady4PVE(ushort wID)
        {
            //防止多次发送需求背景
            if (isSendBattleReadyFlag)
                return;

            // Battlefield gets a random scene, dungeon ID -1 and the PK_BORDER_PVE type before
            // sending, so it is already configured when the reply arrives.
            Battlefield.GetInstance().SetSceneID(Singleton<SceneManager>.GetInstance().GetRandomBattleScene());
            Battlefield.GetInstance().SetDungeonID(-1);
            Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_BORDER_PVE;
            UMessage msgBusy = new UMessage((int)Command.MSG_C2S_MANOR_BATTLE_READY);
            // The target ID is stored in PVPDataReader as well as written into the request.
            Singleton<PVPDataReader>.GetInstance().wTargetID = wID;
            msgBusy.Add(wID);
            socket.Send(msgBusy);

            // The flag is raised only after Send returns. A forbid message from the server lowers
            // it again.
            isSendBattleReadyFlag = true;
        }

        /// <summary>
        /// Same pattern as BattleReady4PVE, for a revenge battle against the player guid. cFree is
        /// kept in BorderlandsReader and is not written into the message.
        /// </summary>
        public void BattleReady4PVP(System.Guid guid, byte cFree)
        {
            //防止多次发送需求背景
            if (isSendBattleReadyFlag)
                return;

            Singleton<BorderlandsReader>.GetInstance().cFreePK = cFree;
            Battlefield.GetInstance().SetSceneID(Singleton<SceneManager>.GetInstance().GetRandomBattleScene());
            Battlefield.GetInstance().SetDungeonID(-1);
            Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_BORDER_PVP;
            // Uses MSG_C2S_MANOR_BATTLE_REVENGE and stores the target guid in PVPDataReader.target
            // rather than wTargetID.
            UMessage msgBusy = new UMessage((int)Command.MSG_C2S_MANOR_BATTLE_REVENGE);
            Singleton<PVPDataReader>.GetInstance().target = guid;
            msgBusy.Add(guid);
            socket.Send(msgBusy);

            isSendBattleReadyFlag = true;
        }

        /// <summary>
        /// Sends MSG_C2S_MANOR_LOOK_OFFENSE with a single type byte as its only field.
        /// </summary>
        public void QuestBorderRobData(byte type)
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_MANOR_LOOK_OFFENSE);
            data.Add(type);
            socket.Send(data);
        }

        /// <summary>
        /// Sends MSG_C2S_MANOR_LOOK_DEFENSE with no body.
        /// </summary>
        public void QuestBorderRevengeData()
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_MANOR_LOOK_DEFENSE);
            socket.Send(data);
        }

        public void QuestBorderShopData()
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_MANOR_SHOP_DATA);
            socket.Send(data);
        }

        /// <summary>
        /// Requests a purchase of shop row rowNum, written as a ushort.
        /// </summary>
        public void ShopTagRowItem(ushort rowNum)
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_MANOR_SHOP_ITEM);
            data.Add(rowNum);
            socket.Send(data);
        }

        /// <summary>
        /// The slot number is written as a single byte, so values above 255 cannot be expressed
        /// here.
        /// </summary>
        public void IWantSpeedTraining(byte row)
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_MANOR_SPEED_TRAIN);
            data.Add(row);
            socket.Send(data);
        }

        /// <summary>
        /// Writes guid, wPos and cType in the same order as the first three fields of the
        /// MSG_S2C_MANOR_TRAIN message handled above.
        /// </summary>
        public void SendTraining(System.Guid guid, ushort wPos, byte cType)
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_MANOR_TRAIN);
            data.Add(guid);
            data.Add(wPos);
            data.Add(cType);
            socket.Send(data);
        }

        /// <summary>
        /// Sends a level-up request for holding wID. The MSG_S2C_MANOR_LEVEL_UP case above handles
        /// the message of that name.
        /// </summary>
        public void SendBorderLevelup(ushort wID)
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_MANOR_LEVEL_UP);
            data.Add(wID);
            socket.Send(data);
        }

        /// <summary>
        /// Also called from the level-up handler to re-fetch border data after a level change.
        /// </summary>
        public void QuestBorderData()
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_MANOR_DATA);
            socket.Send(data);
        }

        /// <summary>
        /// Sends MSG_C2S_MANOR_INCOME_GET with no body. The MSG_S2C_MANOR_INCOME_GET case above
        /// handles the message of that name.
        /// </summary>
        public void GetBorderReward()
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_MANOR_INCOME_GET);
            socket.Send(data);
        }

        #endregion

        #region capture
        /// <summary>
        /// Routes capture server messages. As with border messages, each case reads fields in
        /// strict wire order, and the layouts differ between message types even where the field
        /// names match.
        /// </summary>
        public void OnCaptureMessage(UMessage msg)
        {
            Command cmdHeader = (Command)msg.GetMsgType();
            switch (cmdHeader)
            {
                case Command.MSG_S2C_CAPTURE_INFO://开界面所有数据
                    {
                        // The received flag is raised before parsing, ahead of the field reads
                        // that follow.
                        Singleton<BorderlandsReader>.GetInstance().isSend4HworkerData = true;//都收到消息了

                        // The header carries two ushort values that go to different readers:
                        // robHTimes to BorderlandsReader and refreshTime to HRobDataReader.
                        Singleton<BorderlandsReader>.GetInstance().robHTimes = msg.ReaduShort();
                        Singleton<HRobDataReader>.GetInstance().refreshTime = msg.ReaduShort();
                        // Workers are rebuilt from scratch and keyed by posID.
                        Singleton<BorderlandsReader>.GetInstance().dicHWorker.Clear();
                        ushort wPosNum = msg.ReaduShort();
                        for (ushort i = 0; i < wPosNum; ++i)
                        {
                            hWorkerData hworker = new hWorkerData();
                            hworker.manState = msg.ReadByte();
                            hworker.posID = msg.ReaduShort();
                            hworker.hGuid = msg.ReadGuid();
                            hworker.goodsID = msg.ReadUInt();
                            hworker.ordNum = msg.ReaduShort();
                            hworker.escapeOffset = msg.ReadUInt();

                            uint workTime = msg.ReadUInt();//工作时长
                            // workTime arrives in the server's time format and is stored as a
                            // converted DateTime.
                            hworker.workCDTime = CloverUtils.CPlusTime2CSharp(workTime);
                            hworker.cmdName = msg.ReadString();
                            Singleton<BorderlandsReader>.GetInstance().dicHWorker.Add(hworker.posID, hworker);
                        }

                        // Both the info list and the rescue dictionary are replaced. Rescue
                        // entries go only into dicRescue, keyed by hGuid, and are not added to
                        // hwInfoList here.
                        Singleton<BorderlandsReader>.GetInstance().hwInfoList.Clear();
                        Singleton<BorderlandsReader>.GetInstance().dicRescue.Clear();
                        ushort wRescueNum = msg.ReaduShort();
                        for (ushort i = 0; i < wRescueNum; ++i)
                        {
                            HworkerInfoData hInfoData = new HworkerInfoData();
                            hInfoData.cmdGuid = msg.ReadGuid();
                            hInfoData.cmdName = msg.ReadString();
                            hInfoData.time = msg.ReadUInt();
                            hInfoData.hGuid = msg.ReadGuid();
                            hInfoData.goodsID = msg.ReadUInt();
                            hInfoData.msgType = hWorkerMsgType.HW_CANRESCUE;
                            Singleton<BorderlandsReader>.GetInstance().dicRescue.Add(hInfoData.hGuid, hInfoData);
                        }

                        // Info entries use a different layout from rescue entries: a type byte
                        // first, then name, goods ID and time, with no guids.
                        ushort wInfoNum = msg.ReaduShort();
                        for (ushort i = 0; i < wInfoNum; ++i)
                        {
                            HworkerInfoData hInfoData = new HworkerInfoData();
                            hInfoData.msgType = (hWorkerMsgType)msg.ReadByte();
                            hInfoData.cmdName = msg.ReadString();
                            hInfoData.goodsID = msg.ReadUInt();
                            hInfoData.time = msg.ReadUInt();

                            // An HW_ROBED entry becomes HW_CANRESCUE when CheckTagCanRescue
                            // reports a rescue is available, so the list shows it as actionable.
                            if (hInfoData.msgType == hWorkerMsgType.HW_ROBED && Singleton<BorderlandsReader>.GetInstance().CheckTagCanRescue(hInfoData))
                            {
                                hInfoData.msgType = hWorkerMsgType.HW_CANRESCUE;
                            }

                            Singleton<BorderlandsReader>.GetInstance().hwInfoList.Add(hInfoData);
                        }

                        // Only a page found under the UI camera is refreshed.
                        GameObject page = CloverUtils.GetUIObjUnderCameraByName("HWorkerPage");
                        if (page)
                        {
                            page.GetComponent<HWorkerPage>().UpdatePosConditions();
                        }
                    }
                    break;
                case Command.MSG_S2C_CAPTURE_ADD_MECAP://通知自己抓到了别人
                    {
                        // The capture counter is raised before the worker fields are read or
                        // checked for duplicates.
                        Singleton<BorderlandsReader>.GetInstance().robHTimes++;
                        hWorkerData hworker = new hWorkerData();
                        hworker.manState = msg.ReadByte();
                        hworker.posID = msg.ReaduShort();
                        hworker.hGuid = msg.ReadGuid();
                        hworker.goodsID = msg.ReadUInt();
                        hworker.ordNum = msg.ReaduShort();
                        hworker.escapeOffset = msg.ReadUInt();

                        uint workTime = msg.ReadUInt();//工作时长
                        hworker.workCDTime = CloverUtils.CPlusTime2CSharp(workTime);
                        hworker.cmdName = msg.ReadString();
                        // If the slot is already occupied locally, the handler logs an error and
                        // returns from the whole method, leaving dicHWorker, newHGirlPos and the
                        // page unchanged.
                        if (Singleton<BorderlandsReader>.GetInstance().dicHWorker.ContainsKey(hworker.posID))
                        {
                            Debug.LogError("该栏位客户端显示已经抓到了这个美女，要出错，快检查");
                            return;
                        }

                        Singleton<BorderlandsReader>.GetInstance().dicHWorker.Add(hworker.posID, hworker);
                        // Remembers the newly filled slot. The ushort posID is cast to short here.
                        Singleton<HRobDataReader>.GetInstance().newHGirlPos = (short)hworker.posID;
                        // If the captured one appears in the capture target list, its target entry
                        // is set to a rob state of false.
                        if (Singleton<BorderlandsReader>.GetInstance().dichRob.ContainsKey(hworker.hGuid))
                        {
                            Singleton<BorderlandsReader>.GetInstance().SetTagRobState(hworker.hGuid, false);
                        }

                        GameObject page = CloverUtils.GetUIObjByName("HWorkerPage");
                        if (page)
                        {
                            // The page selection moves to the new slot before the conditions are
                            // redrawn, so the redraw shows that slot.
                            page.GetComponent<HWorkerPage>().curSelectPos = hworker.posID;
                            page.GetComponent<HWorkerPage>().UpdatePosConditions();
                        }
                    }
                    break;
                case Command.MSG_S2C_CAPTUTE_ADD_CAPME://被追杀提示
                    {
                        // Rescue entries always get HW_CANRESCUE. Inserting at index 0 keeps
                        // hwInfoList newest-first, and the same object is also stored in dicRescue
                        // under hGuid.
                        HworkerInfoData hInfoData = new HworkerInfoData();
                        hInfoData.cmdGuid = msg.ReadGuid();
                        hInfoData.cmdName = msg.ReadString();
                        hInfoData.time = msg.ReadUInt();
                        hInfoData.hGuid = msg.ReadGuid();
                        hInfoData.goodsID = msg.ReadUInt();
                        hInfoData.msgType = hWorkerMsgType.HW_CANRESCUE;
                        Singleton<BorderlandsReader>.GetInstance().hwInfoList.Insert(0, hInfoData);
                        Singleton<BorderlandsReader>.GetInstance().dicRescue.Add(hInfoData.hGuid, hInfoData);

                        DateTime dt = CloverUtils.CPlusTime2CSharp(hInfoData.time);
                        // The short-info category is 3 here, unlike 4 for a border revenge entry.
                        Game.GetInstance().AddNewShortInfo(3, dt, hInfoData.cmdName);//加入的短消息
                        AudioContorller.GetInstance().Play("Audio/xiaoxi");//播放收到新消息的声音
                        GameObject page = CloverUtils.GetUIObjByName("HWorkerPage");
                        if (page)
                        {
                            page.GetComponent<HWorkerPage>().UpdateInfoGrid();
                        }
                    }
                    break;
                case Command.MSG_S2C_CAPTURE_ADD_INFO://通知其他消息
                    {
                        HworkerInfoData hInfoData = new HworkerInfoData();
                        // 0 means no work animation. HW_JOB maps to 1, HW_SERVE to 2 and HW_MANAGE
                        // to 3.
                        byte animationType = 0;

                        hInfoData.msgType = (hWorkerMsgType)msg.ReadByte();
                        hInfoData.cmdName = msg.ReadString();
                        hInfoData.goodsID = msg.ReadUInt();
                        hInfoData.time = msg.ReadUInt();

                        // Back and rescue events are passed to SetTagHgirlRobed to update the
                        // local records.
                        if (hInfoData.msgType == hWorkerMsgType.HW_BACK ||
                            hInfoData.msgType == hWorkerMsgType.HW_RESCUE)
                        {
                            Singleton<BorderlandsReader>.GetInstance().SetTagHgirlRobed(hInfoData);
                        }

                        else if (hInfoData.msgType == hWorkerMsgType.HW_ESCAPE)
                        {
                            // An escape adds a chat line. The tip is shown only when goodsID
                            // resolves to a Goods entry. The worker is then removed, and the
                            // capture target, if listed, gets a rob state of true.
                            string strMsg = Singleton<HRobDataReader>.GetInstance().GetTipMsg(hInfoData, false);
                            Game.GetInstance().AddChatText(3, null, strMsg);
                            Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(hInfoData.goodsID);
                            if (goods != null)
                            {
                                Game.GetInstance().ShowTips(string.Format(StringUtil.GetInstance().GetString(11, 204), goods.strName), null, 0, true, 0.8f);//抓到的美女%s跑了
                            }

                            Singleton<BorderlandsReader>.GetInstance().DeleteTagHgirlFromDicHWorker(hInfoData);
                            if (Singleton<BorderlandsReader>.GetInstance().dichRob.ContainsKey(hInfoData.hGuid))
                            {
                                Singleton<BorderlandsReader>.GetInstance().SetTagRobState(hInfoData.hGuid, true);
                            }
                        }

                        else if (hInfoData.msgType == hWorkerMsgType.HW_ROBED)
                        {
                            // A robbed event always adds a chat line and a tip.
                            string strMsg = Singleton<HRobDataReader>.GetInstance().GetTipMsg(hInfoData, false);
                            Game.GetInstance().AddChatText(3, null, strMsg);
                            Game.GetInstance().ShowTips(strMsg, null, 0);
                            // When a rescue is available, the type is switched to HW_CANRESCUE and
                            // the method returns here, so this entry is not inserted into
                            // hwInfoList and the page is not refreshed.
                            if (Singleton<BorderlandsReader>.GetInstance().CheckTagCanRescue(hInfoData))
                            {
                                hInfoData.msgType = hWorkerMsgType.HW_CANRESCUE;
                                return;
                            }
                        }

                        else if (hInfoData.msgType == hWorkerMsgType.HW_RESCUED)
                        {
                            Singleton<BorderlandsReader>.GetInstance().TagHGirlRescued(hInfoData.goodsID, hInfoData.cmdName);
                        }
                        else if (hInfoData.msgType == hWorkerMsgType.HW_JOB)
                        {
                            animationType = 1;
                        }
                        else if (hInfoData.msgType == hWorkerMsgType.HW_MANAGE)
                        {
                            animationType = 3;
                        }
                        else if (hInfoData.msgType == hWorkerMsgType.HW_SERVE)
                        {
                            animationType = 2;
                        }
                        // All other events, including those with no special branch, are inserted
                        // newest-first and shown. The animation plays only for the three work
                        // types.
                        Singleton<BorderlandsReader>.GetInstance().hwInfoList.Insert(0, hInfoData);
                        GameObject page = CloverUtils.GetUIObjByName("HWorkerPage");
                        if (page)
                        {
                            page.GetComponent<HWorkerPage>().UpdateInfoGrid();
                            if (animationType != 0)
                                page.GetComponent<HWorkerPage>().PlayWorkAnimation(hInfoData.goodsID, animationType);
                        }
                    }
                    break;
                case Command.MSG_S2C_CAPTURE_DATA://抓捕界面抓捕数据
                    {
                        // Capture targets are rebuilt and keyed by hGuid.
                        Singleton<BorderlandsReader>.GetInstance().isSend4CatchData = true;

                        Singleton<BorderlandsReader>.GetInstance().dichRob.Clear();
                        ushort wRobNum = msg.ReaduShort();
                        for (int i = 0; i < wRobNum; ++i)
                        {
                            hRobData robData = new hRobData();
                            // This layout carries no time field, so time is set to 0. It starts
                            // with manState and sends hGuid before goodsID.
                            robData.time = 0;
                            robData.manState = msg.ReadByte();
                            robData.cmdGuid = msg.ReadGuid(); // Id          m_pKeyAttri->id						// ID
                            robData.cmdName = msg.ReadString();//nickname	m_pKeyAttri->nickname					// 昵称
                            robData.wMilitaryRank = msg.ReaduShort(); // militaryrank	m_pKeyAttri->militaryrank				// 军衔
                            robData.cSex = msg.ReadByte(); // sex			m_cSex							// 性别 : 0-男 1-女
                            robData.wLevel = msg.ReaduShort(); // level		m_pKeyAttri->level						// 等级
                            robData.fight = msg.ReadUInt(); // fight								// 战斗力
                            robData.hGuid = msg.ReadGuid(); // quickid		m_pKeyAttri->quickid					// HID
                            robData.goodsID = msg.ReadUInt(); // goodsid		HGirlNum						// 美女编号
                            Singleton<BorderlandsReader>.GetInstance().dichRob.Add(robData.hGuid, robData);
                        }

                        GameObject page = CloverUtils.GetUIObjByName("HWorkerPage");
                        // The target list is redrawn only while the arrest panel is active.
                        // Otherwise the new data waits in dichRob.
                        if (page && page.GetComponent<HWorkerPage>().arrest.activeSelf)
                        {
                            page.GetComponent<HWorkerPage>().arrestPage.UpdateTarList();
                        }
                    }
                    break;
                case Command.MSG_S2C_CAPTURE_ENEMY_DATA://抓捕界面复仇数据
                    {
                        Singleton<BorderlandsReader>.GetInstance().isSend4RevangeData = true;

                        // Revenge targets are rebuilt and keyed by hGuid. Unlike the capture data,
                        // each entry starts with a time field, has no manState, and sends goodsID
                        // before hGuid.
                        Singleton<BorderlandsReader>.GetInstance().dichRevange.Clear();
                        ushort wRevangeNum = msg.ReaduShort();
                        for (int i = 0; i < wRevangeNum; ++i)
                        {
                            hRobData revangeData = new hRobData();
                            revangeData.time = msg.ReadUInt();
                            revangeData.cmdGuid = msg.ReadGuid(); // Id          m_pKeyAttri->id						// ID
                            revangeData.cmdName = msg.ReadString();//nickname	m_pKeyAttri->nickname					// 昵称
                            revangeData.wMilitaryRank = msg.ReaduShort(); // militaryrank	m_pKeyAttri->militaryrank				// 军衔
                            revangeData.cSex = msg.ReadByte(); // sex			m_cSex							// 性别 : 0-男 1-女
                            revangeData.wLevel = msg.ReaduShort(); // level		m_pKeyAttri->level						// 等级
                            revangeData.fight = msg.ReadUInt(); // fight								// 战斗力
                            revangeData.goodsID = msg.ReadUInt(); // goodsid		HGirlNum						// 美女编号
                            revangeData.hGuid = msg.ReadGuid(); // quickid		m_pKeyAttri->quickid					// HID
                            Singleton<BorderlandsReader>.GetInstance().dichRevange.Add(revangeData.hGuid, revangeData);
                        }

                        GameObject page = CloverUtils.GetUIObjByName("HWorkerPage");
                        if (page && page.GetComponent<HWorkerPage>().arrest.activeSelf)
                        {
                            page.GetComponent<HWorkerPage>().arrestPage.UpdateTarList();
                        }
                    }
                    break;
                case Command.MSG_S2C_CAPTURE_ADD_ENEMY://新添加复仇敌人
                    {
                        // One added enemy, with the same layout as a single entry of
                        // MSG_S2C_CAPTURE_ENEMY_DATA.
                        hRobData revangeData = new hRobData();

                        revangeData.time = msg.ReadUInt();
                        revangeData.cmdGuid = msg.ReadGuid(); // Id          m_pKeyAttri->id						// ID
                        revangeData.cmdName = msg.ReadString();//nickname	m_pKeyAttri->nickname					// 昵称
                        revangeData.wMilitaryRank = msg.ReaduShort(); // militaryrank	m_pKeyAttri->militaryrank				// 军衔
                        revangeData.cSex = msg.ReadByte(); // sex			m_cSex							// 性别 : 0-男 1-女
                        revangeData.wLevel = msg.ReaduShort(); // level		m_pKeyAttri->level						// 等级
                        revangeData.fight = msg.ReadUInt(); // fight								// 战斗力
                        revangeData.goodsID = msg.ReadUInt(); // goodsid		HGirlNum						// 美女编号
                        revangeData.hGuid = msg.ReadGuid(); // quickid		m_pKeyAttri->quickid					// HID
                        Singleton<BorderlandsReader>.GetInstance().dichRevange.Add(revangeData.hGuid, revangeData);

                        GameObject page = CloverUtils.GetUIObjByName("HWorkerPage");
                        if (page && page.GetComponent<HWorkerPage>().arrest.activeSelf)
                        {
                            page.GetComponent<HWorkerPage>().arrestPage.UpdateTarList();
                        }
                    }
                    break;
                case Command.MSG_S2C_CAPTURE_DELETE_ENEMY://删除复仇敌人
                    {
                        // Deletion is keyed by the commander guid, while dichRevange is keyed by
                        // hGuid, so DeleteTarEnemyInDicRevange must match on the stored cmdGuid.
                        System.Guid cmdGuid = msg.ReadGuid();
                        Singleton<BorderlandsReader>.GetInstance().DeleteTarEnemyInDicRevange(cmdGuid);
                        GameObject page = CloverUtils.GetUIObjByName("HWorkerPage");
                        if (page && page.GetComponent<HWorkerPage>().arrest.activeSelf)
                        {
                            page.GetComponent<HWorkerPage>().arrestPage.UpdateTarList();
                        }
                    }
                    break;
                case Command.MSG_S2C_CAPTURE_FORBID://添加被攻的禁止
                    {
                        // Same reset as the border forbid case, with one addition: the target
                        // hGuid gets a rob state of false before the battle flags are cleared and
                        // the card UI is closed.
                        Guid hGuid = msg.ReadGuid();
                        Singleton<BorderlandsReader>.GetInstance().SetTagRobState(hGuid, false);
                        getInstance().isSendBattleReadyFlag = false;
                        getInstance().isSendBattleBeigenFlag = false;

                        GameObject cardUI = CloverUtils.GetUIObjByName("BattleCardUI");
                        if (cardUI)
                        {
                            DragCardsOn3D page = cardUI.GetComponent<DragCardsOn3D>();
                            page.Back();
                            page.DestroyPage();
                        }
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 205), null, 0);
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Sends MSG_C2S_CAPTURE_ESCAPE with no body.
        /// </summary>
        public void MakeServerCheckEscapeTime()
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_CAPTURE_ESCAPE);
            socket.Send(data);
        }

        /// <summary>
        /// Requests the full capture page data, which the MSG_S2C_CAPTURE_INFO case parses.
        /// </summary>
        public void Quest4HpageData()
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_REQ_CAPTURE);
            socket.Send(data);
        }

        /// <summary>
        /// Convenience overload that sends type 0.
        /// </summary>
        public void Quest4TargetData()
        {
            byte type = 0;
            Quest4TargetData(type);
        }

        /// <summary>
        /// Sends MSG_C2S_CAPTURE_TAR_DATA with a single type byte.
        /// </summary>
        public void Quest4TargetData(byte type)
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_CAPTURE_TAR_DATA);
            data.Add(type);
            socket.Send(data);
        }

        /// <summary>
        /// Assigns work type workType to the worker at slot posID. The fields are written in that
        /// order.
        /// </summary>
        public void SendH2Work(ushort posID, byte workType)
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_CAPTURE_ORDER);

            data.Add(posID);
            data.Add(workType);
            socket.Send(data);
        }

        /// <summary>
        /// Stores the commander as the PvP target and then sends both guids. Unlike GetReady4Catch,
        /// it does not set isSendBattleReadyFlag and does not check it first.
        /// </summary>
        public void GetReady4Rescue(System.Guid cmdGuid, System.Guid hGuid)
        {
            Singleton<PVPDataReader>.GetInstance().target = cmdGuid;

            UMessage data = new UMessage((int)Command.MSG_C2S_CAPTURE_RESCUE);
            data.Add(cmdGuid);
            data.Add(hGuid);
            socket.Send(data);
        }

        /// <summary>
        /// The slot is written before the two guids. The ready flag is set after sending, but this
        /// method does not check it first.
        /// </summary>
        public void GetReady4Catch(Guid cmdGuid, Guid hGuid, ushort pos)
        {
            Singleton<PVPDataReader>.GetInstance().target = cmdGuid;
            UMessage data = new UMessage((int)Command.MSG_C2S_CAPTURE_PLAY);
            data.Add(pos);
            data.Add(cmdGuid);
            data.Add(hGuid);
            socket.Send(data);
            isSendBattleReadyFlag = true;
        }

        /// <summary>
        /// Requests the revenge enemy list, which MSG_S2C_CAPTURE_ENEMY_DATA rebuilds.
        /// </summary>
        public void Quest4EnemyData()
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_CAPTURE_ENEMY_DATA);
            socket.Send(data);
        }

        /// <summary>
        /// Identifies the enemy by commander guid, the same key that the
        /// MSG_S2C_CAPTURE_DELETE_ENEMY case reads.
        /// </summary>
        public void DeleteTarEnemy(System.Guid cmdGuid)
        {
            UMessage data = new UMessage((int)Command.MSG_C2S_CAPTURE_DELETE_ENEMY);
            data.Add(cmdGuid);
            socket.Send(data);
        }
        #endregion
    }
}
