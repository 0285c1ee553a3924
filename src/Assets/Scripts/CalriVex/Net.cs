/*
 * Encodes and decodes client–server messages for one part of a network manager: PVP, quests,
 * rankings, recruiting and region presence, plus a set of one-off requests. Each Send method
 * builds a UMessage tagged with a Command value, appends fields in a fixed order, and hands it to
 * the shared socket; the server reads the fields in that same order. Each On...Message handler
 * switches on the incoming command, reads fields sequentially from the message, and writes them
 * into singleton data stores or the Game's mainShape. It then refreshes any matching UI page found
 * by name. Several handlers depend on state set earlier by a send, such as the PVP target stored
 * by PVPChallenge and later read by SendPVPDetail.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using USocket.Cmd;
using USocket.Messages;
using USocket.Net;

namespace CalriVex
{
    public partial class NetManager : MonoBehaviour
    {
        /// <summary>
        /// Sends a bare MSG_C2S_OTHER_STAKE request with no payload.
        /// </summary>
        public void DoGameble()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_OTHER_STAKE);
            this.socket.Send(uMessage);
        }

        public void StartFuryMarch()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_OTHER_DO_FURYMARCH);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// The payload is two single bytes, multi first and then direction, and the server must
        /// read them in that order.
        /// </summary>
        public void DoFuryMarchRisk(byte multi, byte direction)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_OTHER_FURYMARCH);
            uMessage.Add<byte>(multi);
            uMessage.Add<byte>(direction);
            this.socket.Send(uMessage);
        }

        public void GetFuryMarchReward()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_OTHER_GETMARCH);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Writes a 2-byte ChiplibId followed by a 4-byte ChipID, the same layout that SendTigerGet
        /// uses.
        /// </summary>
        public void SendTigerFresh(ushort ChiplibId, uint ChipID)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_OTHER_TIGER_FRESH);
            uMessage.Add<ushort>(ChiplibId);
            uMessage.Add<uint>(ChipID);
            this.socket.Send(uMessage);
        }

        public void SendTigerGet(ushort ChiplibId, uint ChipID)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_OTHER_TIGER_GET);
            uMessage.Add<ushort>(ChiplibId);
            uMessage.Add<uint>(ChipID);
            this.socket.Send(uMessage);
        }

        public void QuestReChargeDailyState()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_OTHER_RECHARGE_REWARD_INFO);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Requests the daily recharge reward for one day, sent as a 2-byte value.
        /// </summary>
        public void GiveReChargeDailyReward(ushort day)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_OTHER_RECHARGE_REWARD_GOODS);
            uMessage.Add<ushort>(day);
            this.socket.Send(uMessage);
        }

        public void GiveMeReChargeSectionReward(ushort days)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_OTHER_RECHARGE_REWARD_DAYS_GOODS);
            uMessage.Add<ushort>(days);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Dispatches every asynchronous-PVP server message by command type. MSG_S2C_ASYN_READY
        /// goes to the open PVPPage. Every other listed type is decoded here into PVPDataReader,
        /// PVPExchangeDataReader or mainShape.pvpInfoList. Types that are not listed are ignored
        /// without reading any bytes.
        /// </summary>
        public void OnPVPMessage(UMessage msg)
        {
            Command msgType = (Command)msg.GetMsgType();
            if (msgType != Command.MSG_S2C_ASYN_READY)
            {
                if (msgType == Command.MSG_S2C_ASYN_BATTLE_END)
                {
                    // Reward pairs arrive as a count followed by (id, amount) uint pairs. C#
                    // evaluates arguments left to right, so the first ReadUInt becomes the key and
                    // the second the value. A repeated id makes Dictionary.Add throw.
                    Dictionary<uint, uint> rewards = new Dictionary<uint, uint>();
                    byte result = msg.ReadByte();
                    ushort rewardCount = msg.ReaduShort();
                    for (int i = 0; i < (int)rewardCount; i++)
                    {
                        rewards.Add(msg.ReadUInt(), msg.ReadUInt());
                    }
                    ushort newRank = msg.ReaduShort();
                    int dValue = msg.ReadInt();
                    // Both differences must be computed before the stored rank and fight value are
                    // overwritten below. For example, a stored selfRank of 50 and a newRank of 30
                    // give a diff of 20, and a stored selfFightMili of 1000 with a dValue of 1200
                    // gives a dMili of 200.
                    int diff = (int)(Singleton<PVPDataReader>.GetInstance().selfRank - newRank);
                    int dMili = dValue - Singleton<PVPDataReader>.GetInstance().selfFightMili;
                    Singleton<PVPDataReader>.GetInstance().selfRank = newRank;
                    Singleton<PVPDataReader>.GetInstance().selfFightMili = dValue;
                    // A result byte of 1 shows the victory page; any other value shows the failure
                    // page with the same reward data.
                    if (result == 1)
                    {
                        PVPResultPage resultPage = UIFactory.Creator<PVPResultPage>("UI/Battle/", "PVPResultPage", true, true, false);
                        resultPage.SetReward(rewards, diff, dMili);
                        // The page is always created and filled. If the game has already left the
                        // BATTLE state, it is destroyed straight away so it never stays on screen.
                        if (Game.GetInstance().GetGameState() != GameState.BATTLE)
                        {
                            UnityEngine.Object.Destroy(resultPage.gameObject);
                        }
                    }
                    else
                    {
                        FailPage failPage = UIFactory.Creator<FailPage>("UI/Battle/", "FailPage", true, true, false);
                        failPage.SetReward(rewards, diff, dMili);
                        if (Game.GetInstance().GetGameState() != GameState.BATTLE)
                        {
                            UnityEngine.Object.Destroy(failPage.gameObject);
                        }
                    }
                    // Clears the battlefield's init flag after every battle-end message, whatever
                    // the result.
                    Battlefield.GetInstance().init = false;
                }
                else if (msgType == Command.MSG_S2C_ASYN_GOODS_EXCHANGE)
                {
                    // A single exchange update carries one (list id, used count) pair. The open
                    // exchange page, if any, redraws from the updated store.
                    ushort wListID = msg.ReaduShort();
                    ushort wCount = msg.ReaduShort();
                    Singleton<PVPExchangeDataReader>.GetInstance().UpdateUsedTimes(wListID, wCount);
                    GameObject exchangePageObj = CloverUtils.GetUIObjByName("PVPExchangePage");
                    if (exchangePageObj)
                    {
                        PVPExchangePage exchangePage = exchangePageObj.GetComponent<PVPExchangePage>();
                        exchangePage.UpdateItemInfo();
                    }
                }
                else if (msgType == Command.MSG_S2C_ASYN_GOODS_EXCHANGE_PRE)
                {
                    // Sets bSend before the list is read. The list is then a count followed by
                    // (list id, used count) pairs, each applied in turn.
                    Singleton<PVPExchangeDataReader>.GetInstance().bSend = true;
                    ushort count = msg.ReaduShort();
                    for (ushort n = 0; n < count; n += 1)
                    {
                        ushort listID = msg.ReaduShort();
                        ushort usedCount = msg.ReaduShort();
                        Singleton<PVPExchangeDataReader>.GetInstance().UpdateUsedTimes(listID, usedCount);
                    }
                    GameObject exchangePageObj = CloverUtils.GetUIObjByName("PVPExchangePage");
                    if (exchangePageObj)
                    {
                        PVPExchangePage exchangePage = exchangePageObj.GetComponent<PVPExchangePage>();
                        exchangePage.UpdateItemInfo();
                    }
                }
                else if (msgType == Command.MSG_S2C_ASYN_BATTLE_INFO)
                {
                    // Appends each decoded entry to the existing pvpInfoList. Only the first entry
                    // of this batch (j == 0) is left unread, and the rest are marked read.
                    ushort infoCount = msg.ReaduShort();
                    for (int j = 0; j < (int)infoCount; j++)
                    {
                        PVPInfoData infoData = new PVPInfoData();
                        infoData.name = msg.ReadString();
                        infoData.pvpType = msg.ReadByte();
                        infoData.state = msg.ReadByte();
                        infoData.rank = msg.ReaduShort();
                        infoData.bRead = true;
                        if (j == 0)
                        {
                            infoData.bRead = false;
                        }
                        Game.GetInstance().mainShape.pvpInfoList.Add(infoData);
                    }
                }
                else if (msgType == Command.MSG_S2C_ASYN_BATTLE_INFO_ADD)
                {
                    // A single pushed entry is inserted at index 0 as unread. The entry that was
                    // previously at the front is marked read first, so this path leaves the newest
                    // entry as the one unread item at the head.
                    PVPInfoData infoData = new PVPInfoData();
                    infoData.name = msg.ReadString();
                    infoData.pvpType = msg.ReadByte();
                    infoData.state = msg.ReadByte();
                    infoData.rank = msg.ReaduShort();
                    infoData.bRead = false;
                    if (Game.GetInstance().mainShape.pvpInfoList.Count > 0)
                    {
                        Game.GetInstance().mainShape.pvpInfoList[0].bRead = true;
                    }
                    Game.GetInstance().mainShape.pvpInfoList.Insert(0, infoData);
                    GameObject infoPageObj = CloverUtils.GetUIObjByName("PVPInfoPage");
                    if (infoPageObj)
                    {
                        PVPInfoPage infoPage = infoPageObj.GetComponent<PVPInfoPage>();
                        infoPage.Refresh();
                    }
                }
                else if (msgType == Command.MSG_S2C_ASYN_ERASE_CD)
                {
                    // Clearing the cooldown stamps pvpCDTime with the current server time and
                    // resets chState to 0.
                    Singleton<PVPDataReader>.GetInstance().pvpCDTime = Game.GetInstance().GetServerTime();
                    Singleton<PVPDataReader>.GetInstance().chState = 0;
                }
                else if (msgType == Command.MSG_S2C_ASYN_ARMY_INFO)
                {
                    // These three message types are handed whole to PVPDataReader, which reads
                    // their payloads itself.
                    Singleton<PVPDataReader>.GetInstance().DecodePlayerInfo(msg);
                }
                else if (msgType == Command.MSG_S2C_ASYN_TOP10)
                {
                    Singleton<PVPDataReader>.GetInstance().DecodePVPPushData(msg);
                }
                else if (msgType == Command.MSG_S2C_ASYN_PUSH)
                {
                    Singleton<PVPDataReader>.GetInstance().DecodeCurEnemyData(msg);
                }
                else if (msgType == Command.MSG_S2C_ASYN_WIN_REWARD)
                {
                    // The reply echoes the reward index that GetPVPWinTimeReward sent.
                    byte index = msg.ReadByte();
                    Singleton<PVPDataReader>.GetInstance().GetPVPWinTimeRewardSuccess(index);
                }
                else if (msgType == Command.MSG_S2C_ASYN_SHOP)
                {
                    ushort listID = msg.ReaduShort();
                    // A random-shop purchase records a usage count of 1 against the returned list
                    // id.
                    Singleton<PVPExchangeDataReader>.GetInstance().UpdateUsedTimes(listID, 1);
                }
            }
            else
            {
                // If no PVPPage object is found, the READY payload is left unread.
                GameObject pvpPageObj = CloverUtils.GetUIObjByName("PVPPage");
                if (pvpPageObj)
                {
                    pvpPageObj.GetComponent<PVPPage>().DecodeFormData(msg);
                }
            }
        }

        /// <summary>
        /// Buys from the asynchronous random shop. The server's MSG_S2C_ASYN_SHOP reply is handled
        /// in OnPVPMessage.
        /// </summary>
        public void ExchangeServerRandomGoods(ushort wListID)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_SHOP);
            uMessage.Add<ushort>(wListID);
            this.socket.Send(uMessage);
        }

        public void RefreshAsynShop()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_RESET_SHOP);
            this.socket.Send(uMessage);
        }

        public void ExchangeGoods(ushort wListID)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_GOODS_EXCHANGE);
            uMessage.Add<ushort>(wListID);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Asks for the exchange usage list, which arrives as MSG_S2C_ASYN_GOODS_EXCHANGE_PRE.
        /// </summary>
        public void PVPExchangeOpen()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_GOODS_EXCHANGE_PRE);
            this.socket.Send(uMessage);
        }

        public void PVPOpen()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_READY);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Stores the target guid before sending, because SendPVPDetail later writes
        /// PVPDataReader.target into battle reports. isSendBattleReadyFlag is set only after the
        /// request has been handed to the socket.
        /// </summary>
        public void PVPChallenge(Guid guid)
        {
            Singleton<PVPDataReader>.GetInstance().target = guid;
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_BATTLE_READY);
            uMessage.Add(guid);
            this.socket.Send(uMessage);
            this.isSendBattleReadyFlag = true;
        }

        /// <summary>
        /// Goes through SendRequestRankMsg, so the request may be skipped when DBACostReader
        /// refuses it.
        /// </summary>
        public void PVPGiveMeRank()
        {
            this.SendRequestRankMsg(BaseDef.eRankType.RT_ASYNPK);
        }

        public void Quest4PVPInfoData()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_BATTLE_INFO);
            this.socket.Send(uMessage);
        }

        public void ErasePVPCD()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_ERASE_CD);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Requests the army data of the player identified by tagGuid. The reply is decoded by
        /// PVPDataReader.DecodePlayerInfo.
        /// </summary>
        public void Quest4CommanderArmyData(Guid tagGuid)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_ARMY_INFO);
            uMessage.Add(tagGuid);
            this.socket.Send(uMessage);
        }

        public void QuesetTop10Info()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_TOP10);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Writes 0 when isFreePVP is set and 1 otherwise. The flag is then cleared, so a free
        /// request applies to this one call only.
        /// </summary>
        public void QuestNewTarget()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_PUSH);
            uMessage.Add<byte>((byte)((!Battlefield.GetInstance().isFreePVP) ? 1 : 0));
            this.socket.Send(uMessage);
            Battlefield.GetInstance().isFreePVP = false;
        }

        /// <summary>
        /// The index sent here comes back in MSG_S2C_ASYN_WIN_REWARD.
        /// </summary>
        public void GetPVPWinTimeReward(byte index)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_ASYN_WIN_REWARD);
            uMessage.Add<byte>(index);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Builds a battle report under the given command. A command-specific prefix comes first:
        /// the target guid, or for manor VE the 2-byte wTargetID, or for manor VP the target guid
        /// plus cFreePK. Command types that are not listed get no prefix. The formation and skill
        /// detail sections follow.
        /// </summary>
        public void SendPVPDetail(bool win, uint msgType)
        {
            UMessage uMessage = new UMessage(msgType);
            if (msgType == (uint)Command.MSG_C2S_MANOR_BATTLE_VP_ONCE)
            {
                uMessage.Add(Singleton<PVPDataReader>.GetInstance().target);
                uMessage.Add(Singleton<BorderlandsReader>.GetInstance().cFreePK);
            }
            else if (msgType == (uint)Command.MSG_C2S_MANOR_BATTLE_VE_ONCE)
            {
                uMessage.Add<ushort>(Singleton<PVPDataReader>.GetInstance().wTargetID);
            }
            else if (msgType == (uint)Command.MSG_C2S_ASYN_BATTLE_ONCE)
            {
                uMessage.Add(Singleton<PVPDataReader>.GetInstance().target);
            }
            else if (msgType == (uint)Command.MSG_C2S_CAPTURE_RESCURE_ONCE || msgType == (uint)Command.MSG_C2S_CAPTURE_BATTLE_ONCE)
            {
                uMessage.Add(Singleton<PVPDataReader>.GetInstance().target);
            }
            // The formation section is a 2-byte count followed by (guid, byte) pairs from
            // embattleDic, in dictionary enumeration order.
            ushort count = (ushort)Singleton<PVPDataReader>.GetInstance().embattleDic.Count;
            uMessage.Add<ushort>(count);
            foreach (KeyValuePair<Guid, byte> pair in Singleton<PVPDataReader>.GetInstance().embattleDic)
            {
                uMessage.Add(pair.Key);
                uMessage.Add<byte>(pair.Value);
            }
            // Only a win carries the skill log: a 2-byte count of entries, each with attacker id,
            // 2-byte skill id, a 2-byte count of sub-skills, and per sub-skill a 2-byte target
            // count followed by (target id, int value) pairs. A loss writes a single 0 count
            // instead.
            if (win)
            {
                uMessage.Add<ushort>((ushort)Battlefield.GetInstance().detailList.Count);
                for (int i = 0; i < Battlefield.GetInstance().detailList.Count; i++)
                {
                    tagSkillResult skillResult = Battlefield.GetInstance().detailList[i];
                    uMessage.Add(skillResult.atkID);
                    uMessage.Add<ushort>((ushort)skillResult.skillID);
                    ushort subSkillCount = (ushort)skillResult.subSkillInfoList.Count;
                    uMessage.Add<ushort>(subSkillCount);
                    for (int j = 0; j < (int)subSkillCount; j++)
                    {
                        List<tagSkillTarget> targets = skillResult.subSkillInfoList[j];
                        uMessage.Add<ushort>((ushort)targets.Count);
                        for (int k = 0; k < targets.Count; k++)
                        {
                            uMessage.Add(targets[k].targetID);
                            uMessage.Add<int>(targets[k].value);
                        }
                    }
                }
            }
            else
            {
                uMessage.Add<ushort>(0);
            }
            this.socket.Send(uMessage);
            // The detail log is cleared after every report, win or loss, so the next battle starts
            // with an empty list.
            Battlefield.GetInstance().detailList.Clear();
        }

        /// <summary>
        /// Applies quest and chapter updates from the server to mainShape and QuestManager. Command
        /// types that are not listed fall out of the switch without reading anything.
        /// </summary>
        public void OnQuestMessage(UMessage msg)
        {
            Command msgType = (Command)msg.GetMsgType();
            switch (msgType)
            {
                case Command.MSG_S2C_QUEST_ADD:
                    {
                        int nQuestID = msg.ReadInt();
                        // A remind byte equal to 1 means true, and any other value means false.
                        bool bRemind = msg.ReadByte() == 1;
                        Game.GetInstance().mainShape.AddQuest(nQuestID, bRemind);
                        // The main UI quest display is refreshed only when the server asks for a
                        // reminder and a main UI exists.
                        if (bRemind && Game.GetInstance().mainUI)
                        {
                            Game.GetInstance().mainUI.UpdateQuest();
                            return;
                        }
                        return;
                    }
                case Command.MSG_S2C_QUEST_COMPLETE:
                    {
                        int nQuestID = msg.ReadInt();
                        bool bRemind = msg.ReadByte() == 1;
                        Game.GetInstance().mainShape.CompleteQuest(nQuestID, bRemind);
                        return;
                    }
                case Command.MSG_S2C_QUEST_DEL:
                    {
                        int nQuestID = msg.ReadInt();
                        Game.GetInstance().mainShape.DelQuest(nQuestID);
                        return;
                    }
                case Command.MSG_S2C_CHAPTER_ADD:
                    {
                        int nDungeonID = msg.ReadInt();
                        // A newly added chapter is registered with a second argument of 0.
                        Game.GetInstance().mainShape.AddDungeon(nDungeonID, 0);
                        return;
                    }
                case Command.MSG_S2C_CHAPTER_COMPLETE:
                    msg.ReadInt();
                    msg.ReadByte();
                    return;
                case Command.MSG_S2C_QUEST_INFO:
                    {
                        // Carries a (event id, value) pair. It updates QuestManager, refreshes the
                        // quest page for that event, and raises the quest notice mark on the main
                        // UI if one exists.
                        int eventID = msg.ReadInt();
                        int value = msg.ReadInt();
                        Singleton<QuestManager>.GetInstance().UpdateOtherQuest(eventID, value);
                        Game.GetInstance().mainShape.RefreshQuestPage(eventID);
                        if (Game.GetInstance().mainUI)
                        {
                            Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.QUEST_MARK);
                        }
                        return;
                    }
                case Command.MSG_S2C_QUEST_RESET:
                    {
                        // Resetting clears bComplete on the locally known quest. An id that
                        // FindQuest cannot find is ignored.
                        int nQuestID = msg.ReadInt();
                        BaseDef.tagQuest tagQuest = Game.GetInstance().mainShape.FindQuest(nQuestID);
                        if (tagQuest != null)
                        {
                            tagQuest.bComplete = false;
                        }
                        return;
                    }
            }
        }

        /// <summary>
        /// Each of these three quest requests sends only the 4-byte quest id.
        /// </summary>
        public void SendAcceptQuestMsg(int nQuestID)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_QUEST_ACCEPT);
            uMessage.Add<int>(nQuestID);
            this.socket.Send(uMessage);
        }

        public void SendDelQuestMsg(int nQuestID)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_QUEST_DELETE);
            uMessage.Add<int>(nQuestID);
            this.socket.Send(uMessage);
        }

        public void SendFinishQuestMsg(int nQuestID)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_QUEST_COMPLETE);
            uMessage.Add<int>(nQuestID);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Rebuilds one ranking list from MSG_S2C_RANK_DATA. The list is cleared first, so every
        /// message replaces the whole list for that type.
        /// </summary>
        public void OnRankMessage(UMessage msg)
        {
            Command msgType = (Command)msg.GetMsgType();
            if (msgType == Command.MSG_S2C_RANK_DATA)
            {
                BaseDef.eRankType eRankType = (BaseDef.eRankType)msg.ReadByte();
                Singleton<DBACostReader>.GetInstance().ClearRankData(eRankType);
                ushort rankCount = msg.ReaduShort();
                // Ranks are assigned by position and start at 1, so the third entry read gets
                // nRank 3. Because the loop counter is a ushort, a count of 0 reads no entries.
                for (ushort rank = 1; rank <= rankCount; rank += 1)
                {
                    BaseDef.tagRankInfo tagRankInfo = new BaseDef.tagRankInfo();
                    tagRankInfo.nRank = rank;
                    tagRankInfo.guid = msg.ReadGuid();
                    tagRankInfo.strPlayerName = msg.ReadString();
                    tagRankInfo.wMilitaryRank = msg.ReaduShort();
                    tagRankInfo.cSex = msg.ReadByte();
                    // The numeric tail of each entry depends on the ranking type. RT_LEVEL sends
                    // nParam then nLevel. RT_CHARGE sends nParam, nParam1, nParam2 then nLevel.
                    // Every other type sends nLevel then nParam.
                    if (eRankType == BaseDef.eRankType.RT_LEVEL)
                    {
                        tagRankInfo.nParam = msg.ReadUInt();
                        tagRankInfo.nLevel = msg.ReadUInt();
                    }
                    else if (eRankType == BaseDef.eRankType.RT_CHARGE)
                    {
                        tagRankInfo.nParam = msg.ReadUInt();
                        tagRankInfo.nParam1 = msg.ReadUInt();
                        tagRankInfo.nParam2 = msg.ReadUInt();
                        tagRankInfo.nLevel = msg.ReadUInt();
                    }
                    else
                    {
                        tagRankInfo.nLevel = msg.ReadUInt();
                        tagRankInfo.nParam = msg.ReadUInt();
                    }
                    Singleton<DBACostReader>.GetInstance().AddRankData(eRankType, tagRankInfo);
                }
                // Every ranking type except RT_UNION ends with a 2-byte self rank.
                if (eRankType != BaseDef.eRankType.RT_UNION)
                {
                    ushort nRank = msg.ReaduShort();
                    Singleton<DBACostReader>.GetInstance().SetSelfRank(eRankType, nRank);
                }
                GameObject rankPageObj = CloverUtils.GetUIObjByName("GameRankPage");
                if (rankPageObj)
                {
                    RankPage rankPage = rankPageObj.GetComponent<RankPage>();
                    rankPage.Refresh();
                }
                GameObject actPageObj = CloverUtils.GetUIObjByName("TimeLimitActPage");
                if (actPageObj)
                {
                    TimeLimitActPage actPage = actPageObj.GetComponent<TimeLimitActPage>();
                    // The charge-rank panel of the time-limited activity page is refreshed only
                    // while it is active.
                    if (actPage.chargeRank.ActiveSelf())
                    {
                        actPage.chargeRank.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is sent when DBACostReader.CanRequestRank returns false for this type. Otherwise
        /// the rank type goes out as one byte.
        /// </summary>
        public void SendRequestRankMsg(BaseDef.eRankType etype)
        {
            if (!Singleton<DBACostReader>.GetInstance().CanRequestRank(etype))
            {
                return;
            }
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_RANK_REQUEST);
            uMessage.Add((byte)etype);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Handles recruit responses: shooting results, the DBA state snapshot, the shoot-reward
        /// flag and exchange counts, all stored on Singleton&lt;DBA&gt;.
        /// </summary>
        public void OnRecruitMessage(UMessage msg)
        {
            Command msgType = (Command)msg.GetMsgType();
            if (msgType != Command.MSG_S2C_RECRUIT_SHOOT_RE)
            {
                if (msgType == Command.MSG_S2C_RECRUIT_QUEST_DBA)
                {
                    // The snapshot layout is: perfectHit, rewardFlag, ACount, BCount, an extra
                    // 2-byte field, maxTimesA, A discount pairs, maxTimesB, then B discount pairs.
                    Singleton<DBA>.GetInstance().perfectHit = msg.ReaduShort();
                    Singleton<DBA>.GetInstance().rewardFlag = msg.ReaduShort();
                    Singleton<DBA>.GetInstance().ACount = msg.ReadUInt();
                    Singleton<DBA>.GetInstance().BCount = msg.ReadUInt();
                    msg.ReaduShort();
                    ushort maxTimes = msg.ReaduShort();
                    Singleton<DBA>.GetInstance().maxTimesA = maxTimes;
                    ushort discountCount = msg.ReaduShort();
                    // Each discount dictionary is cleared, then refilled from (2-byte key, float)
                    // pairs. A repeated key makes Add throw.
                    Singleton<DBA>.GetInstance().ADiscountDic.Clear();
                    for (int i = 0; i < (int)discountCount; i++)
                    {
                        Singleton<DBA>.GetInstance().ADiscountDic.Add(msg.ReaduShort(), msg.ReadSingle());
                    }
                    maxTimes = msg.ReaduShort();
                    Singleton<DBA>.GetInstance().maxTimesB = maxTimes;
                    discountCount = msg.ReaduShort();
                    Singleton<DBA>.GetInstance().BDiscountDic.Clear();
                    for (int j = 0; j < (int)discountCount; j++)
                    {
                        Singleton<DBA>.GetInstance().BDiscountDic.Add(msg.ReaduShort(), msg.ReadSingle());
                    }
                }
                else if (msgType == Command.MSG_S2C_RECRUIT_SHOOT_REWARD)
                {
                    // The reward flag is read only when DBAPage is open. Without the page, the
                    // message payload is left unread.
                    GameObject dbaPageObj = CloverUtils.GetUIObjByName("DBAPage");
                    if (dbaPageObj)
                    {
                        DBAPage dbaPage = dbaPageObj.GetComponent<DBAPage>();
                        Singleton<DBA>.GetInstance().rewardFlag = msg.ReaduShort();
                        dbaPage.UpdateReward();
                    }
                }
                else if (msgType == Command.MSG_S2C_RECRUIT_EXCHANGE_PRE)
                {
                    ushort uTimesA = msg.ReaduShort();
                    ushort uTimesB = msg.ReaduShort();
                    Singleton<DBA>.GetInstance().uTimesA = uTimesA;
                    Singleton<DBA>.GetInstance().uTimesB = uTimesB;
                    GameObject exchangePageObj = CloverUtils.GetUIObjByName("ExchangePage");
                    if (exchangePageObj)
                    {
                        ExchangePage exchangePage = exchangePageObj.GetComponent<ExchangePage>();
                        exchangePage.Refresh();
                    }
                }
            }
            else
            {
                // A shoot result carries the type byte, three 2-byte hit counts and a goods list
                // of (uint id, 2-byte count) entries. perfectHit grows by the first hit count
                // alone.
                byte resType = msg.ReadByte();
                ushort firstHits = msg.ReaduShort();
                ushort secondHits = msg.ReaduShort();
                ushort thirdHits = msg.ReaduShort();
                Singleton<DBA>.GetInstance().perfectHit += firstHits;
                ushort goodsCount = msg.ReaduShort();
                for (ushort n = 0; n < goodsCount; n += 1)
                {
                    uint nGoodsID = msg.ReadUInt();
                    Singleton<GoodsReader>.GetInstance().FindGoods(nGoodsID);
                    msg.ReaduShort();
                }
                // resType 1 adds all three hit counts to ACount, and resType 2 adds them to
                // BCount. For example, hits of 3, 2 and 1 add 6. Any other type changes neither
                // total.
                if (1 == (int)resType)
                {
                    Singleton<DBA>.GetInstance().ACount += (uint)firstHits + (uint)secondHits + (uint)thirdHits;
                }
                else if (2 == (int)resType)
                {
                    Singleton<DBA>.GetInstance().BCount += (uint)firstHits + (uint)secondHits + (uint)thirdHits;
                }
                GameObject dbaPageObj = CloverUtils.GetUIObjByName("DBAPage");
                if (dbaPageObj)
                {
                    DBAPage dbaPage = dbaPageObj.GetComponent<DBAPage>();
                    dbaPage.UpdateView();
                    dbaPage.DelyUpdate();
                    dbaPage.ShowShootResult((ushort)firstHits, (ushort)secondHits, (ushort)thirdHits);
                }
            }
        }

        /// <summary>
        /// Checks recruit requirements on the client before sending. It returns false, usually
        /// after showing a tip, if the recruit id is unknown, the player's level or military rank
        /// is below what is required, the required chapter is incomplete, or any required item is
        /// short. It returns true only after MSG_C2S_RECRUIT_GET has been sent.
        /// </summary>
        public bool SendRecruitTroop(ushort uID)
        {
            tagRecuitData tagRecuitData = Singleton<RecruitReader>.GetInstance().FindRecuit(uID);
            if (tagRecuitData == null)
            {
                return false;
            }
            int wLevel = (int)Game.GetInstance().mainShape.tagPPty.wLevel;
            int wMilitaryRank = (int)Game.GetInstance().mainShape.tagPPty.wMilitaryRank;
            // For example, a recruit that needs level 20 fails here for a level-15 player,
            // whatever the military rank.
            if ((int)tagRecuitData.uPlayerLevel > wLevel || (int)tagRecuitData.uMilitaryRank > wMilitaryRank)
            {
                string tip = StringUtil.GetInstance().GetString(11u, 106u);
                Game.GetInstance().ShowTips(tip, null, 0, true, 0.8f);
                return false;
            }
            // A chapter id of 0 or less means there is no chapter requirement.
            if (tagRecuitData.nChapterID > 0 && !Singleton<DungeonDataReader>.GetInstance().IsCompleteDungeon(tagRecuitData.nChapterID))
            {
                string tip = StringUtil.GetInstance().GetString(11u, 106u);
                Game.GetInstance().ShowTips(tip, null, 0, true, 0.8f);
                return false;
            }
            for (int i = 0; i < tagRecuitData.listGoods.Count; i++)
            {
                BaseDef.tagDropGoods tagDropGoods = tagRecuitData.listGoods[i];
                // The first short item stops the check. Its name is prefixed to the tip and its
                // image is shown with it.
                if (Game.GetInstance().mainShape.GetGoodsTotalNum(tagDropGoods.nGoodsID) < tagDropGoods.nCount)
                {
                    string tip = StringUtil.GetInstance().GetString(11u, 105u);
                    Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(tagDropGoods.nGoodsID);
                    Game.GetInstance().ShowTips(goods.strName + tip, goods.strImage, 0, false, 0.8f);
                    return false;
                }
            }
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_RECRUIT_GET);
            uMessage.Add<ushort>(uID);
            this.socket.Send(uMessage);
            return true;
        }

        /// <summary>
        /// Writes the resource type byte, then the 2-byte shoot count. The result arrives as
        /// MSG_S2C_RECRUIT_SHOOT_RE.
        /// </summary>
        public void SendRecruitShoot(byte cResType, ushort uShootTime)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_RECRUIT_SHOOT);
            uMessage.Add<byte>(cResType);
            uMessage.Add<ushort>(uShootTime);
            this.socket.Send(uMessage);
        }

        public void SendRecruitReward(ushort uShootTimes)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_RECRUIT_SHOOT_REWARD);
            uMessage.Add<ushort>(uShootTimes);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Requests the exchange counts, which OnRecruitMessage stores as uTimesA and uTimesB.
        /// </summary>
        public void SendExchangePre()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_RECRUIT_RES_EXCHANGE_PRE);
            this.socket.Send(uMessage);
        }

        public void SendExhange(uint nResID)
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C2S_RECRUIT_RES_EXCHANGE);
            uMessage.Add<uint>(nResID);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Requests the full DBA snapshot that MSG_S2C_RECRUIT_QUEST_DBA delivers.
        /// </summary>
        public void QuestDBAData()
        {
            UMessage uMessage = new UMessage((uint)Command.MSG_C22_RECRUIT_QUEST_DBA);
            this.socket.Send(uMessage);
        }

        /// <summary>
        /// Tracks other players in the current region through RgnManager.
        /// </summary>
        public void OnRgnMessage(UMessage msg)
        {
            Command msgType = (Command)msg.GetMsgType();
            switch (msgType)
            {
                case Command.MSG_S2C_RGN_ADDSHAPE:
                    {
                        Player player = new Player();
                        // Every decoded player is added to RgnManager. Its models, including the
                        // beyonetta model, are built only while the game is in the NORMAL state.
                        player.DecodeFormData4Display(msg);
                        if (Game.GetInstance().GetGameState() == GameState.NORMAL)
                        {
                            player.InitModel();
                            player.beyonetta.InitModel(false);
                        }
                        RgnManager.GetInstance().AddShape(player);
                        return;
                    }
                case Command.MSG_S2C_RGN_DELSHAPE:
                    {
                        // Removes the shape whose guid the server sends.
                        Guid playerGuid = msg.ReadGuid();
                        RgnManager.GetInstance().DelShape(playerGuid);
                        return;
                    }
                case Command.MSG_S2C_RGN_CHANGE_SERVER:
                    msg.ReadInt();
                    msg.ReadString();
                    msg.ReadShort().ToString();
                    break;
                case Command.MSG_S2C_RGN_CHANGE_PRE:
                    break;
                default:
                    return;
            }
        }
    }
}
