/*
 * Decodes the server's "other" family of messages and sends the matching client requests for chat,
 * sign-in rewards, box opening, shop limits, treasure exchange, tili purchase, worship, technology
 * upgrades and timed activities. OnOtherMessage switches on the command id, reads each field in
 * wire order, writes results into shared singletons or the main player object, then refreshes
 * whichever UI page is currently open, found by name. The send methods each build a UMessage,
 * append arguments in order and push it through the shared socket. Buying tili takes two steps:
 * the TILI_DATA reply stores cost, count and remaining times in fields, and the message box it
 * opens calls Confirm2BuyTili, which reads those fields before sending the purchase.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using UnityEngine;
using System.Runtime.InteropServices;
using USocket.Net;
using USocket.Messages;
using System.Security.Cryptography;
using Sgp;

using USocket.Cmd;

using Random	 = UnityEngine.Random;

namespace CalriVex
{
    public partial class NetManager : MonoBehaviour
    {
        #region 接受消息
        /// <summary>
        /// Each case reads the message sequentially, so the number, order and width of its reads
        /// must match what the server writes for that command. A case that stops early leaves the
        /// rest of the message unread, and nothing else reads it. Commands without a case fall to
        /// default and are ignored.
        /// </summary>
        public void OnOtherMessage(UMessage msg)
		{
            // The raw message type is cast straight to Command, so a value with no named member
            // reaches the default branch.
            USocket.Cmd.Command command = (USocket.Cmd.Command)msg.GetMsgType ();

            switch(command)
            {
            case USocket.Cmd.Command.MSG_S2C_OTHER_CHAT:
                {
                    // The channel byte picks the payload layout: world and system carry text then
                    // sender; PM carries an extra leading name; ordinary carries goods id, count
                    // and sender; union carries sender then text. Any other channel reads nothing
                    // more.
                    byte channel = msg.ReadByte();
                    if(channel == (byte)BaseDef.CHAT_DATA.CHAT_DATA_WORLD || channel ==(byte)BaseDef.CHAT_DATA.CHAT_DATA_SYSTEM)
                    {
                        string chat = msg.ReadString();
                        string name = msg.ReadString();

                        Game.GetInstance().AddChatText(channel,chat,name, null);
                    }
                    else if(channel == (byte)BaseDef.CHAT_DATA.CHAT_DATA_PM)
                    {
                        // The PM payload's first string is passed as the fourth argument of
                        // AddChatText, which the other channels leave null.
                        string szName = msg.ReadString();

                        string strChat = msg.ReadString();
                        string strName = msg.ReadString();
                        Game.GetInstance().AddChatText(channel,strChat,strName,szName);
                    }
                    else if(channel == (byte)BaseDef.CHAT_DATA.CHAT_DATA_ORDINARY)
                    {
                        // The ordinary channel carries no chat body, so null goes in as the text
                        // and the sender name, possibly with a count, goes in as the name.
                        string szNullText = null;
                        string strText = "";
                        uint nGoodsID = msg.ReadUInt();
                        int nGoodsCount = msg.ReadInt();
                        string strName = msg.ReadString();

                        string strItemImage = "";
                        strText = strName;

                        // If the goods id is unknown, the item image stays empty and strText stays
                        // just the name. If it is found, with count 3 and sender "P", strText
                        // becomes "P X3".
                        Goods cGoods = Singleton<GoodsReader> .GetInstance().FindGoods(nGoodsID);
                        if(cGoods != null)
                        {
                            strItemImage = cGoods.strImage;
                            strText +=" X"+ nGoodsCount;
                        }

                        //普通频道 Pmd滚动
                        Game.GetInstance().ShowPmdTips(strName,
                                                       strItemImage,
                                                       nGoodsCount,
                                                       8.1f);
                        // The scrolling tip is shown before the chat line is added, and it gets
                        // the raw count even when the goods lookup failed.
                        Game.GetInstance().AddChatText(channel,szNullText,strText, null);
                    }
                    else if(channel == (byte)BaseDef.eChatType.CHAT_UNION)
                    {
                        // Union chat does not go through AddChatText. It is stamped with the local
                        // copy of server time and appended to War3.unionChatList, so the list
                        // grows for every message whether or not the union page is open.
                        BaseDef.tagChat chat = new BaseDef.tagChat();
                        chat.strSendName = msg.ReadString();
                        chat.strText = msg.ReadString();
                        chat.infoTime = Game.GetInstance().GetServerTime();
                        Singleton<War3>.GetInstance().unionChatList.Add(chat);
                        // GetUIObjByName yields a GameObject; Unity's bool conversion treats a
                        // null or destroyed object as false, so the refresh is skipped when the
                        // page is closed.
                        GameObject page = CloverUtils.GetUIObjByName("UnionPage");
                        if (page)
                        {
                            page.GetComponent<UnionPage>().uChat.Refresh();
                        }
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_TALKBOX:
                {
                    string strTips = msg.ReadString();
                    Game.GetInstance().ShowTips(strTips,null,0);
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_SIGN_PRE:
                {
                    // The loop count comes from the local m_listDailyLogin, not from the message,
                    // so the local list must have exactly as many entries as the server sends
                    // state bytes, or the following nDayFlag read lands on the wrong bytes.
                    List<DailyLogin> cListDailyLogin = Singleton<QuestManager> .GetInstance().m_listDailyLogin;

                    for(int i = 0 ; i < cListDailyLogin.Count; i++)
                    {
                        cListDailyLogin[i].cState = msg.ReadByte();
                    }

                    Singleton<QuestManager> .GetInstance().nDayFlag = msg.ReaduShort();

                    //更新登录签到界面
                    Game.GetInstance().mainShape.RefreshRewardPage();
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_SEVEN_LOGIN_PRE:
                {
                    // Count is read before flag; both overwrite QuestManager values and are not
                    // merged.
                    ushort nCount =  msg.ReaduShort();
                    uint nFlag =  msg.ReadUInt();
                    Singleton<QuestManager> .GetInstance().nSevenTotal = nCount;
                    Singleton<QuestManager> .GetInstance().nSevenFlag = nFlag;

                    //更新登历累计签到界面
                    Game.GetInstance().mainShape.RefreshRewardPage();
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_DAILY_RESULT:
                {
                    // cType decides what nValue means: 1 marks the first DailyLogin whose nDay
                    // equals nValue as state 1; 2 replaces nDayFlag; 3 replaces nSevenFlag; 4
                    // replaces nLevelFlag. Any other type changes nothing, but the reward page is
                    // still refreshed.
                    byte cType =  msg.ReadByte();

                    uint nValue =  msg.ReadUInt();

                    if(cType ==  1)
                    {
                        List<DailyLogin> cListDailyLogin = Singleton<QuestManager> .GetInstance().m_listDailyLogin;

                        for(int i = 0 ; i < cListDailyLogin.Count; i++)
                        {
                            if(cListDailyLogin[i].nDay == nValue)
                            {
                                cListDailyLogin[i].cState = 1;
                                break;
                            }
                        }
                    }
                    else if(cType ==  2)
                    {
                        // The cast keeps only the low 16 bits; for example 0x10005 is stored as 5.
                        Singleton<QuestManager> .GetInstance().nDayFlag = (ushort)nValue;
                    }
                    else if(cType ==  3)
                    {
                        Singleton<QuestManager> .GetInstance().nSevenFlag  = nValue;
                    }
                    else if(cType ==  4)
                    {
                        Singleton<QuestManager> .GetInstance().nLevelFlag  = nValue;
                    }

                    //更新等级礼包及开服七天界面
                    Game.GetInstance().mainShape.RefreshRewardPage();
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_LEVEL_GOODS_PRE:
                {
                    // The whole level-gift flag word is replaced in one read.
                    Singleton<QuestManager> .GetInstance().nLevelFlag  = msg.ReadUInt();

                    //更新等级礼包及开服七天界面
                    Game.GetInstance().mainShape.RefreshRewardPage();
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_OPENBOX_RESULT:
                {
                    // The result carries the box id, a ushort entry count, then per entry a uint
                    // goods id and a ushort count. The OpenBoxPage is created before the loop, so
                    // it exists even when the count is zero.
                    string strText = "";

                    uint nID = msg.ReadUInt();

                    Goods cTmpGoods = Singleton<GoodsReader>.GetInstance().FindGoods(nID);
                    if(cTmpGoods != null)
                    {
                        strText = cTmpGoods.strName+"开出：";
                    }

                    //开箱界面
                    OpenBoxPage cObpPage = UIFactory.Creator<OpenBoxPage>("UI/Rewards/", "OpenBoxPage");

                    // Entries whose goods id is unknown are not added to the page, but their two
                    // fields are still read, which keeps later entries aligned.
                    ushort nCount = msg.ReaduShort();

                    for(ushort i =  0 ; i < nCount ; i++)
                    {
                        uint nGoodsID = msg.ReadUInt();
                        ushort nGoodsCount = msg.ReaduShort();

                        Goods cGoods = Singleton<GoodsReader> .GetInstance().FindGoods(nGoodsID);
                        if(cGoods != null)
                        {
                            strText +=cGoods.strName+ nGoodsCount+ "个";

                            cObpPage.AddGoods(cGoods, nGoodsCount);
                        }
                    }

                    // Only on the PT_RK platform is one use of the opened box reported by name
                    // through TDGAItem.OnUse; an unknown box id sends nothing.
                    if(PlatformType.PT_RK == Platform.GetInstance().pType)
                    {
                        Goods cGood = Singleton<GoodsReader>.GetInstance().FindGoods(nID);
                        if(cGood!=null)
                        {
                            TDGAItem.OnUse(cGood.strName,1);
                        }
                    }

                    Game.GetInstance().mainShape.RefreshRewardPage();
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_OPENBOX_TIMES:
                {
                    // Remaining open times are passed by box id to QuestManager.UpdateBox before
                    // the reward page refreshes.
                    uint nID = msg.ReadUInt();
                    ushort nRemainTimes = msg.ReaduShort();
                    Singleton<QuestManager> .GetInstance().UpdateBox(nID,nRemainTimes);
                    Game.GetInstance().mainShape.RefreshRewardPage();
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_GOODS_BUY_TIMES:
                {
                    // Each record is goods id, short limit and uint price. Only id and limit are
                    // applied, but the price must still be read so the next record starts at the
                    // right byte.
                    ushort nCount = msg.ReaduShort();
                    for(int i = 0 ; i < nCount ; i++)
                    {
                        tagShopInfo shopInfo = new tagShopInfo();
                        shopInfo.nGoodsID = msg.ReadUInt();
                        shopInfo.nLimitTime = msg.ReadShort();
                        shopInfo.nPrice = msg.ReadUInt();
                        Singleton<ShopDataReader>.GetInstance().UpdateShop (shopInfo.nGoodsID, shopInfo.nLimitTime);
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_GOODS_BUY_OK:
                {
                    // The new limit is applied first. Any open BoxMessagePage is then destroyed,
                    // so the purchase confirmation does not stay on screen after success.
                    uint nGoodsID = msg.ReadUInt();
                    short nLimitTime = msg.ReadShort();
                    Singleton<ShopDataReader>.GetInstance().UpdateShop (nGoodsID, nLimitTime);
                    //关闭请求购买对话框
                    GameObject msgPage = CloverUtils.GetUIObjByName("BoxMessagePage");
                    if (msgPage)
                    {
                        BoxMessagePage boxMsgPage = msgPage.GetComponent<BoxMessagePage>();
                        boxMsgPage.DestroyPage();
                    }
                    
                    Game.GetInstance().mainShape.RefreshRewardPage();        //刷新页面
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_GOLD_EXCHANGE_PRE:
                {
                    // The reply carries the exchange count, map patch and map get state in that
                    // order. The tier data for the next exchange is looked up locally between
                    // reads; this consumes no bytes. For example, times 2 looks up tier 3 and
                    // copies its multiplier, diamond cost and base gold.
                    tagTreasure treasure = Singleton<QuestManager>.GetInstance().stTreasure;
                    treasure.bSend = true;
                    treasure.times = msg.ReaduShort();
                    
                    tagTreasure nextTreasure = Singleton<QuestManager>.GetInstance().GetTreasureData((ushort)(treasure.times + 1));
                    treasure.multiNum = nextTreasure.multiNum;
                    treasure.diaCost = nextTreasure.diaCost;
                    treasure.baseOutGold = nextTreasure.baseOutGold;
                    treasure.mapPatch = msg.ReaduShort();
                    
                    treasure.mapGetState = msg.ReadByte();
                    
                    GameObject go = CloverUtils.GetUIObjByName("ActivityPage");
                    // The treasure view is refreshed only when ActivityPage is open and its
                    // current tab is the treasure one.
                    if (go && UIFactory.cActivityPage == ActivityPage.ack_type.ACTIVITY_PAGE_TREASURE)
                    {
                        ActivityPage activityPage = go.GetComponent<ActivityPage>();
                        activityPage.treasure.Refresh();
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_GOLD_EXCHANGE:
                {
                    // Same layout as the preview reply but without mapGetState and without setting
                    // bSend. The open treasure tab plays TreasureGot instead of a plain Refresh.
                    tagTreasure treasure = Singleton<QuestManager>.GetInstance().stTreasure;
                    treasure.times = msg.ReaduShort();
                    
                    tagTreasure nextTreasure = Singleton<QuestManager>.GetInstance().GetTreasureData((ushort)(treasure.times + 1));
                    treasure.multiNum = nextTreasure.multiNum;
                    treasure.diaCost = nextTreasure.diaCost;
                    treasure.baseOutGold = nextTreasure.baseOutGold;
                    treasure.mapPatch = msg.ReaduShort();
                    
                    GameObject go = CloverUtils.GetUIObjByName("ActivityPage");
                    if (go && UIFactory.cActivityPage == ActivityPage.ack_type.ACTIVITY_PAGE_TREASURE)
                    {
                        ActivityPage activityPage = go.GetComponent<ActivityPage>();
                        activityPage.treasure.TreasureGot();
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_GOLD_EXCHANGE_GOODS:
                {
                    // This reply has no payload. Combining the patches is reflected locally by
                    // marking the map as obtained (1) and zeroing the patch count.
                    tagTreasure treasure = Singleton<QuestManager>.GetInstance().stTreasure;
                    treasure.mapGetState = 1;
                    treasure.mapPatch = 0;
                    
                    GameObject go = CloverUtils.GetUIObjByName("ActivityPage");
                    if (go && UIFactory.cActivityPage == ActivityPage.ack_type.ACTIVITY_PAGE_TREASURE)
                    {
                        ActivityPage activityPage = go.GetComponent<ActivityPage>();
                        activityPage.treasure.Refresh();
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_TILI_DATA:
                {
                    // These three values are stored in NetManager fields, not locals, because
                    // Confirm2BuyTili reads them later when the box's confirm button is pressed.
                    wCost4BuyTili = msg.ReaduShort();
                    cBuyTiliCount = msg.ReaduShort();
                    wbTilitimes = msg.ReaduShort();
                    
                    // Both texts come from the string table and are format templates: the cost
                    // goes into the first and the buy count into the second, which ends with a
                    // newline before the two are joined.
                    string strCostTip = StringUtil.GetInstance().GetString(14,101);//"当前花费:  "
                    string strFromNowTip = StringUtil.GetInstance().GetString(14,102) + "\n";//"当前可购体力购买次数: "
                    strCostTip = string.Format(strCostTip, wCost4BuyTili);
                    strFromNowTip = string.Format(strFromNowTip, cBuyTiliCount);
                    
                    strCostTip += strFromNowTip;
                    
                    // The remaining-times value goes to the message box alongside the text;
                    // Confirm2BuyTili is registered as its callback.
                    CloverUtils.OpenMessageBox(strCostTip, BaseDef.MSGBOX_TYPE.NORMAL, wbTilitimes, Confirm2BuyTili);
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_SEND_SINEW:
                {
                    // The tip is shown before sinewState is read; the open ActivityPage gets
                    // SpecialUpdate whatever tab it is on.
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 183), null, 0);
                    Game.GetInstance().mainShape.sinewState = msg.ReaduShort();
                    
                    GameObject go = CloverUtils.GetUIObjByName("ActivityPage");
                    if (go)
                    {
                        ActivityPage activityPage = go.GetComponent<ActivityPage>();
                        activityPage.SpecialUpdate();
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_ADD_CHAT:
                {
                    // Type 1 switches the chat channel to private messaging and, if ChatPage is
                    // open, adds the new PM player. Any other value only shows a string-table tip.
                    byte type = msg.ReadByte();
                    if(type == 1)
                    {
                        Game.GetInstance().cChatChannel = (byte)BaseDef.CHAT_DATA.CHAT_DATA_PM;
                        GameObject go = CloverUtils.GetUIObjByName("ChatPage");
                        if (go)
                        {
                            ChatPage chatPage = go.GetComponent<ChatPage>();
                            chatPage.AddNewPMPlayer();
                        }
                    }
                    else
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 164), null, 0);
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_CHAT_INFO:
                {
                    // The reply carries name, sex, military rank, level and VIP in that order and
                    // is stored in mapStrenger keyed by name. The open chat page is redrawn only
                    // while it shows the world channel.
                    tagPlayerInfo playerInfo = new tagPlayerInfo();
                    playerInfo.strName = msg.ReadString();
                    playerInfo.cSex = msg.ReadByte();
                    playerInfo.nMilitaryRank = msg.ReaduShort();
                    playerInfo.nLevel = msg.ReaduShort();
                    playerInfo.nVIP = msg.ReaduShort();
                    Game.GetInstance().mainShape.mapStrenger.Add(playerInfo.strName, playerInfo);

                    GameObject page = CloverUtils.GetUIObjByName("ChatPage");
                    if (page)
                    {
                        ChatPage chatPage = page.GetComponent<ChatPage>();
                        if(chatPage.cChannel == (byte)BaseDef.CHAT_DATA.CHAT_DATA_WORLD)
                        {
                            chatPage.DelyUpdate();
                        }
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_WORSHIP_DATA:
                {
                    // The local list is cleared first, so the reply fully replaces it. worshipData
                    // is a bitmask in which bit i set means entry i is already worshipped.
                    Singleton<Worship>.GetInstance().worshipList.Clear();
                    ushort worshipData = msg.ReaduShort();
                    ushort dataCount = msg.ReaduShort();
                    for(int i = 0; i < dataCount; i++)
                    {
                        BaseDef.TagWorshipInfo wsInfo = new BaseDef.TagWorshipInfo();
                        wsInfo.type = msg.ReadByte();
                        wsInfo.count = 0;
                        wsInfo.guid = msg.ReadGuid();
                        wsInfo.name = msg.ReadString();
                        wsInfo.level = msg.ReaduShort();
                        wsInfo.mLevel = msg.ReaduShort();
                        wsInfo.cSex = msg.ReadByte();
                        wsInfo.nParam = msg.ReadUInt();
                        wsInfo.wVip = msg.ReaduShort();
                        wsInfo.fight = msg.ReadUInt();
                        // A reported fight value of 0 is replaced by a random one;
                        // UnityEngine.Random.Range with ints excludes the upper bound, giving
                        // 30001 to 69999.
                        if(wsInfo.fight == 0)
                        {
                            wsInfo.fight = (uint)UnityEngine.Random.Range(30001, 70000);
                        }
                        // The bit is built with Mathf.Pow in float and cast to ushort. For
                        // example, worshipData 5 (binary 101) gives canWorship false for i 0, true
                        // for i 1 and false for i 2.
                        wsInfo.canWorship = !((worshipData & (ushort)(Mathf.Pow(2, i))) != 0);
                        Singleton<Worship>.GetInstance().worshipList.Add(wsInfo);
                    }
                    // Statues are rebuilt only after the whole list is filled, so they see every
                    // entry from this reply.
                    Game.GetInstance().InitAllWorshipStatues();
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_WORSHIP_BEGIN:
                {
                    // iType serves three purposes: the type to look up, the bit position within
                    // numData, and the index into worshipList. Entry positions must therefore line
                    // up with types. The effect plays before the lookup, so it shows even when the
                    // lookup fails.
                    byte iType = msg.ReadByte();
                    ushort numData = msg.ReaduShort();
                    Game.GetInstance().mainShape.ShowWorshipEffect();
                    BaseDef.TagWorshipInfo info = Singleton<Worship>.GetInstance().GetTagTypeWorshipInfo(iType);
                    if(null == info)
                    {
                        UnityEngine.Debug.LogError("没有在本地的膜拜数据列表中找到Type为" + iType + "的膜拜数据，状态刷新失败！");
                        // The return leaves OnOtherMessage entirely, so no page is refreshed for
                        // this message.
                        return;
                    }
                    // Same bit test as the data reply. For example, iType 1 with numData 2 (binary
                    // 10) sets canWorship false.
                    info.canWorship = !((numData & (ushort)(Mathf.Pow(2, iType))) != 0);
                    GameObject go = CloverUtils.GetUIObjByName("ActivityPage");
                    if (go)
                    {
                        ActivityPage activityPage = go.GetComponent<ActivityPage>();
                        if(UIFactory.cActivityPage == ActivityPage.ack_type.ACTIVITY_PAGE_WORSHIP)
                        {
                            activityPage.RefreshWorshipPage();
                            // The got-effect plays only when the worshipped entry's name equals
                            // the local player's mainShape name, and only on the worship tab.
                            if(Singleton<Worship>.GetInstance().worshipList[iType].name == (Game.GetInstance().mainShape.name))
                            {
                                activityPage.PlayGotEffect(iType);
                            }
                        }
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_WORSHIP_NUM:
                {
                    // Each of the count records is a type byte and a ushort passed as-is to
                    // UpdateWorshipTimes; the times view refreshes once after all of them.
                    ushort count = msg.ReaduShort();
                    for(int i = 0; i < count; i++)
                    {
                        byte type = msg.ReadByte();
                        ushort numData = msg.ReaduShort();
                        Singleton<Worship>.GetInstance().UpdateWorshipTimes(type, numData);
                    }
                    GameObject go = CloverUtils.GetUIObjByName("ActivityPage");
                    if (go)
                    {
                        ActivityPage activityPage = go.GetComponent<ActivityPage>();
                        if(UIFactory.cActivityPage == ActivityPage.ack_type.ACTIVITY_PAGE_WORSHIP)
                        {
                            activityPage.RefreshWorshipTimes();
                        }
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_ONLINEREWAED:
                {
                    // The reward index is forwarded unchanged; this case touches no UI.
                    byte olrIndex = msg.ReadByte();
                    Singleton<QuestManager>.GetInstance().TagOnlineRewardSucess(olrIndex);
                }
                break;
            
            case USocket.Cmd.Command.MSG_S2C_OTHER_STBUFF:
                {
                    // The reply carries the buff id, current exp and new level. The buff must
                    // already be in the player's technology data; otherwise only a debug line is
                    // logged and no page is touched.
                    uint buffID = msg.ReadUInt();
                    uint exp = msg.ReadUInt();
                    ushort level = msg.ReaduShort();
                    TechnologyData data = Game.GetInstance().mainShape.GetTecData(buffID);
                    if (data != null)
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(14, 3802), null, 0);
                        // On a level rise, the dwNextBuffID chain is walked level minus wLevel
                        // steps. For example, wLevel 2 to level 4 does two lookups and ends on the
                        // record two levels up. If any link is missing, tecData ends null and
                        // nothing is applied.
                        if(level > data.wLevel)
                        {
                            uint nextBuffID = data.dwNextBuffID;
                            TechnologyData tecData = null;
                            for(int i = 0; i < (level - data.wLevel); i++)
                            {
                                tecData = Singleton<TroopDataReader>.GetInstance().GetTecData(nextBuffID);
                                if(tecData == null)
                                    break;
                                nextBuffID = tecData.dwNextBuffID;
                            }

                            if(tecData != null)
                            {
                                tecData.dwCurExp = exp;
                                tecData.wLevel = level;
                                // Total fight is sampled before the buff swap so the change can be
                                // shown afterwards. bShowFight is cleared during the recomputation
                                // and set again after it.
                                uint oldFight = Game.GetInstance().mainShape.GetTotalFight();
                                CloverUtils.bShowFight = false;
                                BuffData tmpBuffData = Singleton<BuffReader>.GetInstance().GetBuff(data.dwBuffID);
                                if(tmpBuffData == null)
                                    return;
                                // First the old buff is removed (false) from every troop whose
                                // type appears in listEffectType. The break keeps a troop from
                                // being hit twice when several effect types match.
                                foreach(KeyValuePair<System.Guid,TroopSelf> Node in Game.GetInstance().mainShape.m_mapTroop)
                                {
                                    for (int i = 0; i < data.listEffectType.Count; i++)
                                    {
                                        if (Node.Value.tagTPty.wType == (ushort)data.listEffectType[i])
                                        {
                                            Node.Value.CalcBuff4FightPro(false, tmpBuffData);
                                            break;
                                        }
                                    }
                                }
                                // The new record is stored under the original buff id key,
                                // replacing the old one, and its own buff is then applied (true)
                                // to the same troops.
                                Game.GetInstance().mainShape.SetTecData(data.dwBuffID, tecData);
                                tmpBuffData = Singleton<BuffReader>.GetInstance().GetBuff(tecData.dwBuffID); 
                                foreach(KeyValuePair<System.Guid,TroopSelf> Node in Game.GetInstance().mainShape.m_mapTroop)
                                {
                                    for (int i = 0; i < data.listEffectType.Count; i++)
                                    {
                                        if (Node.Value.tagTPty.wType == (ushort)data.listEffectType[i])
                                        {
                                            Node.Value.CalcBuff4FightPro(true, tmpBuffData);
                                            break;
                                        }
                                    }
                                }
                                CloverUtils.bShowFight = true;

                                // The uint difference is cast to int, so a drop still shows as
                                // negative: 1000 to 1120 gives 120, while 1120 to 1000 wraps to
                                // 4294967176, which the cast turns into -120.
                                int buffNum = (int)(Game.GetInstance().mainShape.GetTotalFight() - oldFight);
                                if(buffNum != 0)
                                {
                                    // If the fight effect page is not under the camera, it is
                                    // created first; the offset is updated in both branches.
                                    if(CloverUtils.GetUIObjUnderCameraByName("FightEffectPage"))
                                    {
                                        FightEffectPage.UpdateOffset(buffNum);
                                    }
                                    else
                                    {
                                        UIFactory.Creator<FightEffectPage>("UI/", "FightEffectPage");
                                        FightEffectPage.UpdateOffset(buffNum);
                                    }
                               }
                            }
                        }
                        else
                        {
                            // Without a level rise, only the exp of the existing record changes
                            // and the fight values are left alone.
                            data.dwCurExp = exp;
                        }
                        GameObject tecPage = CloverUtils.GetUIObjByName("TroopTechnologyPage");
                        if(null != tecPage)
                        {
                            TroopTechnologyPage page = tecPage.GetComponent<TroopTechnologyPage>();
                            page.UpdateSkillView();
                            page.DelyUpdateFrag();
                        }
                    }
                    else
                    {
                        DebugUtil.GetInstance().Log("科技buffID:"+buffID+"未空");
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_FIRST_CHARGE_GOODS:
                {
                    // The claimed state is 2; the FIRST_CHARGE case below sets 1. The main UI
                    // updates only if it is under the camera.
                    Game.GetInstance().mainShape.firstChargeState = 2;
                    GameObject go = CloverUtils.GetUIObjUnderCameraByName("MainUIPage");
                    if(go)
                    {
                        MainUIPage mainUIPage = go.GetComponent<MainUIPage>();
                        mainUIPage.UpdateFirstCharge();
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_ACTIVITY_PRE:
                {
                    // The whole payload is decoded by the main player object; nothing else is read
                    // here.
                    Game.GetInstance().mainShape.DecodeActivityPre(msg);
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_FURY:
                {
                    // The count is decreased but never goes below zero. The result payload is
                    // decoded only if TimeLimitActPage is open.
                    if(Game.GetInstance().mainShape.furyTimes > 0)
                    {
                        Game.GetInstance().mainShape.furyTimes--;
                    }
                    else
                    {
                        Game.GetInstance().mainShape.furyTimes = 0;
                    }
                    GameObject go = CloverUtils.GetUIObjByName("TimeLimitActPage");
                    if(go)
                    {
                        TimeLimitActPage timeLimitActPage = go.GetComponent<TimeLimitActPage>();
                        timeLimitActPage.furyRoll.DecodeResult(msg);
                    }    
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_STAKE:
                {
                    // Same pattern as the fury case, using gamebleTimes and the moneyGod view.
                    if(Game.GetInstance().mainShape.gamebleTimes > 0)
                    {
                        Game.GetInstance().mainShape.gamebleTimes--;
                    }
                    else
                    {
                        Game.GetInstance().mainShape.gamebleTimes = 0;
                    }
                    GameObject go = CloverUtils.GetUIObjByName("TimeLimitActPage");
                    if(go)
                    {
                        TimeLimitActPage timeLimitActPage = go.GetComponent<TimeLimitActPage>();
                        timeLimitActPage.moneyGod.DecodeResult(msg);
                    }  
                }
                break;
                
            case USocket.Cmd.Command.MSG_S2C_OTHER_HB_BUFF:
                {
                    // The buff id is logged and added to the atlas manager; no UI is refreshed
                    // here.
                    uint buffId =  msg.ReadUInt();
                    DebugUtil.GetInstance().Log("AddTroopBuff!!!:" + buffId.ToString());
                    Singleton<GameAtlasManeger>.GetInstance().AddAtlasBuff(buffId);
                }
                break;
                
            case USocket.Cmd.Command.MSG_S2C_OTHER_FURYMARCH_PRE:
                {
                    // marchTimes is incremented before the reward byte is read. StartShow runs
                    // only when the time-limited page is open on the fury march tab.
                    Singleton<QuestManager>.GetInstance().marchTimes++;
                    Singleton<QuestManager>.GetInstance().marchReward = msg.ReadByte();
                    GameObject go = CloverUtils.GetUIObjByName("TimeLimitActPage");
                    if(go)
                    {
                        TimeLimitActPage timeLimitActPage = go.GetComponent<TimeLimitActPage>();
                        if(UIFactory.cTimeLimitActPage == TimeLimitActPage.ack_type.ACTIVITY_FURYMARCH)
                        {
                            timeLimitActPage.furyMarch.StartShow();
                        }
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_FURYMARCH:
                {
                    // A result of 0 shows one tip; any other value shows a second tip formatted
                    // with cCount and resets the march view on the fury march tab. RefreshRes runs
                    // whenever the page is open, whatever its tab.
                    byte res = msg.ReadByte();
                    byte cCount = msg.ReadByte();
                    if(res == 0)
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11,148), null, 0);
                    }
                    else
                    {
                        Game.GetInstance().ShowTips(string.Format(StringUtil.GetInstance().GetString(11,147), cCount), null, 0);
                    }
                    GameObject go = CloverUtils.GetUIObjByName("TimeLimitActPage");
                    if(go)
                    {
                        TimeLimitActPage timeLimitActPage = go.GetComponent<TimeLimitActPage>();
                        if(UIFactory.cTimeLimitActPage == TimeLimitActPage.ack_type.ACTIVITY_FURYMARCH)
                        {
                            if(res != 0)
                            {
                                timeLimitActPage.furyMarch.ResetMarch();
                            }
                        }
                        timeLimitActPage.furyMarch.RefreshRes();
                    }
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_GETMARCH:
                {
                    // No payload is read; only the fury march view is reset, and only when that
                    // tab is current.
                    GameObject go = CloverUtils.GetUIObjByName("TimeLimitActPage");
                    if(go)
                    {
                        TimeLimitActPage timeLimitActPage = go.GetComponent<TimeLimitActPage>();
                        if(UIFactory.cTimeLimitActPage == TimeLimitActPage.ack_type.ACTIVITY_FURYMARCH)
                        {
                            timeLimitActPage.furyMarch.ResetMarch();
                        }
                    }
                }
                break;    
            case USocket.Cmd.Command.MSG_S2C_OTHER_TIGER_FRESH:
                {
                    // The payload is handed whole to the HuanHuanLeDate singleton.
                    Singleton<HuanHuanLeDate>.GetInstance().RefreshLine(msg);
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_FIRST_CHARGE:
                {
                    Game.GetInstance().mainShape.firstChargeState = 1;
                }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHET_RECHARGE_REWARD_INFO:
            {
                // The payload is handed whole to LTActivityData for decoding.
                Singleton<LTActivityData>.GetInstance().DecodeChargeGiftRewardMsg(msg);
            }
                break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_RECHARGE_STATE:
                {
                    // Marks the reward id as Charged; the GOODS case below marks the same kind of
                    // id as Geted.
                    ushort rechargeRewardId = msg.ReaduShort();
                    Singleton<LTActivityData>.GetInstance().ChangeReChargeRewardState(rechargeRewardId,Sgp.ChargeWayData.ChargeRewardState.Charged);
                }
            break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_RECHARGE_REWARD_GOODS:
            {
                ushort rechargeRewardId = msg.ReaduShort();
                Singleton<LTActivityData>.GetInstance().ChangeReChargeRewardState(rechargeRewardId,Sgp.ChargeWayData.ChargeRewardState.Geted);
            }
            break;
            
            case USocket.Cmd.Command.MSG_S2C_OTHER_RECHARGE_REWARD_DAY_GOODS:
            {
                // The section state is replaced and the recharge reward page refreshed through
                // LTActivityData.
                Singleton<LTActivityData>.GetInstance().ChargeRewardSection_State = msg.ReaduShort();
                Singleton<LTActivityData>.GetInstance().RefreshReChargeRewardPage();
                
            }
            break;
            case USocket.Cmd.Command.MSG_S2C_OTHER_CHARGE_TIMES:
                {
                    // The charge time is stored first so the open VIP page reads the new value in
                    // UpdateState.
                    Game.GetInstance().mainShape.dwChargeTime = msg.ReaduShort();
                    GameObject page = CloverUtils.GetUIObjByName("VipPage");
                    if(page)
                    {
                        VIPPage vipPage = page.GetComponent<VIPPage>();
                        vipPage.UpdateState();
                    }
                }
            break;
            // These commands are listed only to send them to default; their payloads are not read.
            case USocket.Cmd.Command.MSG_S2C_OTHER_SUSPENSION:
            case USocket.Cmd.Command.MSC_S2C_OTHER_TILI_BUY:
            case USocket.Cmd.Command.MSG_S2C_OTHER_MONTH_CAR:
            default:
                break;
            }

        }

        #endregion
        
        #region 发送消息
        //聊天对象信息通知
        public void SendChat(byte channel, string revName, string strChat)
        {
            // Fields go out in the order channel, receiver name, text.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_CHAT);
            message.Add(channel);
            message.Add(revName);
            message.Add(strChat);
            socket.Send(message);
        }
    
        //GM命令信息通知
        public void SendRunScript(string strText)
        {
            // Sends the text as a single string field.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_GM);
            message.Add(strText);
            socket.Send(message);
        }
    
        //请求领取每日签到奖励
        public void SendDaySign(ushort nDay)
        {
            // The day is sent as a ushort; the result comes back through SIGN_PRE or DAILY_RESULT.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_SIGN);
            message.Add(nDay);
            socket.Send(message);      
        }
        //请求领取每日累计奖励
        public void SendDayTotalSign(ushort nDay)
        {
        }
        
        //请求领取七日礼包
        public void SendSevenSign(ushort nDay)
        {
            // Sends the day as a ushort in the same one-field layout as the daily sign.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_SEVEN_LOGIN);
            message.Add(nDay);
            socket.Send(message);      
        }
        //请求领取登月等级礼包
        public void SendGetLevelSign(ushort nLevel)
        {
            // Sends the level as a ushort.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_GET_LEVEL_GOODS);
            message.Add(nLevel);
            socket.Send(message);          
        }

        //请求开箱
        public void SendOpenBox(uint nBoxID)
        {
            // Sends the box id as a uint.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_OPENBOX);
            message.Add(nBoxID);
            socket.Send(message);
        }
        //请求购物
        public void SendBuyGoods(uint nGoodsID, uint nBuyCount, int price)
        {
            // Only goods id and count are sent; price never goes to the server. It is used
            // afterwards for the local PurchasDiamond record, which is skipped for unknown goods.
            // The ushort cast there keeps the low 16 bits, so 70000 becomes 4464.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_GOODS_BUY);
            message.Add(nGoodsID);
            message.Add(nBuyCount);
            socket.Send(message);
            Goods tmpGoods = Singleton<GoodsReader>.GetInstance().FindGoods(nGoodsID);
            if(tmpGoods != null) 
                CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.BuyGoods, price, (ushort)nBuyCount, tmpGoods.strName);
        }
        //改成好友系统的发言了 
        public void CheckIfPlayerExits(string strName)
        {
            // Asks for a player's info by name; the CHAT_INFO case above stores the reply in
            // mapStrenger.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_CHAT_INFO);
            message.Add(strName);
            socket.Send(message);
        }
        //请求和玩家私聊，回复对方是否在线
        public void SendAddChat(string strName)
        {
            // Asks to open a private chat by name; the ADD_CHAT case above handles the reply type.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_ADD_CHAT);
            message.Add(strName);
            socket.Send(message);
        }

        //查询今日购买体力信息
        public void QuestData4BuyStrength()
        {
            // Has no payload; the TILI_DATA reply stores the values and opens the confirm box.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_TILI_DATA);
            socket.Send(message);
        }

        //获取点金页面数据
        public void GetTreasurePageData()
        {
            // Has no payload; the GOLD_EXCHANGE_PRE case above handles the reply.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_GOLD_EXCHANGE_PRE);
            socket.Send(message);
        }
        //购买点金手
        public void StartExchangGold()
        {
            // Has no payload; the GOLD_EXCHANGE case above updates the treasure data.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_GOLD_EXCHANGE);
            socket.Send(message);
        }

        //合成图纸
        public void CombineMapPatch()
        {
            // Has no payload; the GOLD_EXCHANGE_GOODS case above resets the patch count.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_GOLD_EXCHANGE_GOODS);
            socket.Send(message);
        }

        //采集精力
        public void SendGetSinew()
        {
            // Sends a payload-free request.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_GET_SINEW);
            socket.Send(message);
        }

        //请求膜拜数据
        public void Quest4WorshipData()
        {
            // initOK is cleared before sending so that code checking it treats the worship data as
            // stale until it is set again.
            Singleton<Worship>.GetInstance().initOK = false;
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_WORSHIP_DATA);
            socket.Send(message);
        }

        //请求进行膜拜
        public void DoWorship(byte type)
        {
            // Sends the worship type as a byte; the WORSHIP_BEGIN case reads a type byte and
            // bitmask back.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_WORSHIP_BEGIN);
            message.Add(type);
            socket.Send(message);
        }

        //请求膜拜剩余次数
        public void Quest4WorshipTimes()
        {
            // Has no payload; the WORSHIP_NUM reply supplies per-type times.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_WORSHIP_NUM);
            socket.Send(message);
        }

        //获取好友详细信息
        public void Quest4PlayInfo(string name)
        {
            // Sends the player name as the only field.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_TOPBAR);
            message.Add(name);
            socket.Send(message);
        }

        //获取在线奖励
        public void IwantTagOnlineReward(byte olrID)
        {
            // Sends the reward index byte; the ONLINEREWAED reply returns an index byte.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_ONLINEREWAED);
            message.Add(olrID);
            socket.Send(message);
        }
        //购买体力
        void Confirm2BuyTili()
        {
            // Compares the amount held of the item FindGoodsINResPkg counts for the fixed id
            // against the stored cost. For example, holding 40 with a cost of 50 opens the charge
            // prompt instead of buying. The prompt is anchored to DungeonPage if it is active,
            // otherwise to MainUIPage if active, otherwise nothing is shown.
            if (Game.GetInstance().mainShape.FindGoodsINResPkg(50003) < wCost4BuyTili)
            {
                //显示充值框
                GameObject page = CloverUtils.GetUIObjByName("DungeonPage");
                if (page && page.activeSelf )
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), "DungeonPage", CloverUtils.Go2Charge);
                    return;
                }
                page = CloverUtils.GetUIObjByName("MainUIPage");
                if (page && page.activeSelf )
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), "MainUIPage", CloverUtils.Go2Charge);
                }
            }
            else
            {
                // The currency check passes, but with zero remaining buy times only a tip is shown
                // and nothing is sent.
                if(wbTilitimes < 1)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11,180), null, 0);
                    return;
                }
                UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_TILI);
                socket.Send(message);
                // The local diamond record uses the cost and count stored from the TILI_DATA
                // reply, not values returned for this purchase.
                CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.BuyGoods, wCost4BuyTili,cBuyTiliCount, "Sinew");
            }
        }
        #endregion
        /// <summary>
        /// Sends the buff id, then the fragment count as a ushort, then each fragment's goods
        /// dwIndex. The count is cast to ushort, so more than 65535 fragments would send a count
        /// that disagrees with the entries that follow.
        /// </summary>
        public void UpTec(uint buffID, List<tagGoods> listFrag)
        {
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_STBUFF);
            message.Add(buffID);
            message.Add((ushort)listFrag.Count);
            for(int i = 0; i < listFrag.Count; i++)
            {
                message.Add(listFrag[i].goods.dwIndex);
            }
            socket.Send(message);
        }

        public void GetFirstChargeReward()
        {
            // Sends a payload-free request.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_FIRST_CHARGE_GOODS);
            socket.Send(message);
        }

        /// <summary>
        /// Steps the enum from Activity_LuckyRoll by one integer at a time, including values with
        /// no named member, up to 32768. It stops at the first activity QuestManager reports open,
        /// and sends the preview request only if it found one, so nothing is sent when every
        /// activity is closed.
        /// </summary>
        public void QuestActPreInfo()
        {
            bool bHaveTagActivirty = false;
            for(Activity_Type activityType = (Activity_Type)Activity_Type.Activity_LuckyRoll;(int)activityType < 32769;++activityType)
            {
                if(Singleton<QuestManager>.GetInstance().IsTagActivityOpen(activityType))
                {
                    bHaveTagActivirty = true;
                    break;
                }
            }

            if(bHaveTagActivirty)
            {
                UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_ACTIVITY_PRE);
                socket.Send(message);
            }
        }

        public void DoFuryRoll()
        {
            // Sends a payload-free request.
            UMessage message = new UMessage((uint)USocket.Cmd.Command.MSG_C2S_OTHER_FURY);
            socket.Send(message);
        }
    }
}
