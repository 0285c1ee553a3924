/*
 * Handles the gate-mode and goods parts of the network protocol. OnGateMessage and OnGoodsMessage
 * read each server message field by field, in the order the sender wrote them. They copy the
 * values into shared singletons: GT4, QuestManager's stGate and the main character's inventory on
 * Game.mainShape. Then they refresh whichever UI pages can currently be found by name. The Send*
 * methods and a few others build a UMessage with a command and optional fields and pass it to
 * socket. SendGateBattleReady and IHateGate share isSendBattleReadyFlag and store the chosen star
 * count in GT4.wCurrentSelect, which the battle-end handler later uses as its key into the drop
 * table that MSG_S2C_GATE_READY fills.
 */
using UnityEngine;
using System;
using BaseDef;
using USocket;
using USocket.Messages;
using USocket.Cmd;
using USocket.Net;

namespace CalriVex
{
    public partial class NetManager : MonoBehaviour
    {
        /// <summary>
        /// Dispatches gate messages by command; each case consumes the message body with successive
        /// Read calls, so changing the read order or skipping a field shifts every later value.
        /// </summary>
        public void OnGateMessage(UMessage msg)
        {
            Command cmd = (Command)msg.GetMsgType();
            switch (cmd)
            {
                // Rebuilds the current gate's drop table from scratch, so entries from a previous
                // gate cannot remain or collide with the keys added below.
                case Command.MSG_S2C_GATE_READY:
                    {
                        GT4.GetInstance().dicCurrentGateAllItems.Clear();
                        // A leading flag of 1 means one extra drop record (goods id and count, no
                        // index) follows and is stored under key 0; any other value means no such
                        // record is present.
                        ushort _type = msg.ReaduShort();
                        if (1 == _type)
                        {
                            BaseDef.tagDropGoods stGoods = new BaseDef.tagDropGoods();
                            stGoods.nGoodsID = msg.ReadUInt();
                            stGoods.nCount = msg.ReadUInt();
                            GT4.GetInstance().dicCurrentGateAllItems.Add(0, stGoods);

                            // The goods template is looked up here only to log its name with the
                            // count.
                            Goods goods = GoodsReader.GetInstance().FindGoods(stGoods.nGoodsID);
                            Debug.LogError(goods.strName + "   " + stGoods.nCount);
                        }
                        // Then a count and that many records of index, goods id and count follow;
                        // for example a count of 2 with indices 1 and 3 adds keys 1 and 3, next to
                        // key 0 if the flag was 1.
                        ushort num = msg.ReaduShort();
                        for (int i = 0; i < num; ++i)
                        {
                            // The index becomes the dictionary key; the battle-end case looks
                            // entries up by GT4.wCurrentSelect, which is the star value sent in
                            // SendGateBattleReady or IHateGate, so both must use the same
                            // numbering.
                            ushort wIndex = msg.ReaduShort();
                            BaseDef.tagDropGoods stGoods = new BaseDef.tagDropGoods();
                            stGoods.nGoodsID = msg.ReadUInt();
                            stGoods.nCount = msg.ReadUInt();
                            GT4.GetInstance().dicCurrentGateAllItems.Add(wIndex, stGoods);
                        }
                        // The GatePage is refreshed only if it is present under the camera;
                        // otherwise the table is just kept in GT4 for later use.
                        GameObject pageObj = CloverUtils.GetUIObjUnderCameraByName("GatePage");
                        if (pageObj != null)
                        {
                            GatePage _page = pageObj.GetComponent<GatePage>();
                            _page.UpdateItems();
                        }
                        break;
                    }
                // On battle end, records the waves reached and grants the drop for the selected
                // star value, if the drop table has one.
                case Command.MSG_S2C_GATE_BATTLE_END:
                    {
                        ushort waves = msg.ReaduShort();
                        Singleton<QuestManager>.GetInstance().UpdateGate(waves);
                        // If the selection has no entry in the drop table, no reward is added and
                        // no result page is shown, but the waves update and the cleanup below
                        // still run.
                        if (GT4.GetInstance().dicCurrentGateAllItems.ContainsKey(GT4.GetInstance().wCurrentSelect))
                        {
                            BaseDef.tagDropGoods stGoods = GT4.GetInstance().dicCurrentGateAllItems[GT4.GetInstance().wCurrentSelect];
                            Singleton<QuestManager>.GetInstance().AddGateGoods(stGoods);
                            // The reward is added to QuestManager before the page is built, so the
                            // reward is recorded even when the result page is destroyed right away
                            // because the game is in neither the BATTLE nor the GT4 state.
                            GateResultPage rsPage = UIFactory.Creator<GateResultPage>("UI/Battle/", "GateResultPage", true, true, false);
                            rsPage.AddReward(stGoods);
                            if (Game.GetInstance().GetGameState() != GameState.BATTLE && Game.GetInstance().GetGameState() != GameState.GT4)
                            {
                                GameObject.Destroy(rsPage.gameObject);
                            }
                        }

                        // Clears the battlefield's init flag whether or not a reward was found.
                        Battlefield.GetInstance().init = false;

                        // In the GT4 state the gate page is hidden rather than destroyed.
                        if (Game.GetInstance().GetGameState() == GameState.GT4)
                        {
                            GameObject pageObj = CloverUtils.GetUIObjByName("GatePage");
                            if (pageObj)
                            {
                                pageObj.gameObject.SetActive(false);
                            }
                        }
                        break;
                    }

                // A reset always counts one more gate attempt and clears the difficulty and next
                // buff cost; only the result byte decides whether progress is kept.
                case Command.MSG_S2C_GATE_RESET:
                    {
                        Singleton<GT4>.GetInstance().wGateTimes++;
                        Singleton<GT4>.GetInstance().wDiff = 0;
                        byte bResult = msg.ReadByte();
                        // A result of 3 marks the gate as passed and keeps the current progress;
                        // every other value resets progress to gate 1 with no stars, no goods and
                        // no buffs.
                        if (bResult == 3)
                        {
                            Singleton<GT4>.GetInstance().isPass = true;
                        }
                        else
                        {
                            tagGateInfo stGate = Singleton<QuestManager>.GetInstance().stGate;
                            stGate.bSend = false;
                            stGate.nGateID = 1;
                            stGate.nCurStar = 0;
                            Singleton<GT4>.GetInstance().wUseStar = 0;
                            stGate.listgoods.Clear();
                            Singleton<ArmyDataReader>.GetInstance().buffList4Gate.Clear();
                            stGate.dicBuff.Clear();
                            // Passes 0 as the last cost because a reset spends no stars.
                            RefreshGatePage(0);
                        }
                        GT4.GetInstance().nextBCost = 0;
                        break;
                    }
                // Full gate snapshot: lists and buffs are cleared first, so receiving the snapshot
                // twice does not double the goods or buffs. bSend is set to true, which the reset
                // branch sets back to false.
                case Command.MAG_S2C_GATE_ALL_INFO:
                    {
                        tagGateInfo stGate = Singleton<QuestManager>.GetInstance().stGate;
                        stGate.listgoods.Clear();
                        Singleton<ArmyDataReader>.GetInstance().buffList4Gate.Clear();
                        stGate.dicBuff.Clear();
                        stGate.bSend = true;
                        // Fixed field order: gate id, max stars, current stars, reward-got flags
                        // and next buff cost, then the goods list and the buff list, then six more
                        // ushorts.
                        stGate.nGateID = msg.ReaduShort();
                        stGate.nMaxStar = msg.ReaduShort();
                        stGate.nCurStar = msg.ReaduShort();
                        Singleton<GT4>.GetInstance().wIsGot = msg.ReaduShort();
                        Singleton<GT4>.GetInstance().nextBCost = msg.ReaduShort();

                        // Each goods record is a uint id followed by a uint count.
                        ushort num = msg.ReaduShort();
                        for (ushort i = 0; i < num; ++i)
                        {
                            BaseDef.tagDropGoods stGoods = new BaseDef.tagDropGoods();
                            stGoods.nGoodsID = msg.ReadUInt();
                            stGoods.nCount = msg.ReadUInt();
                            stGate.listgoods.Add(stGoods);
                        }
                        // num is reused for the buff count; each buff is one uint id handed to
                        // stGate.AddBuff.
                        num = msg.ReaduShort();
                        for (ushort i = 0; i < num; ++i)
                        {
                            uint dwBuffID = msg.ReadUInt();
                            stGate.AddBuff(dwBuffID);
                        }
                        Singleton<GT4>.GetInstance().wReviveTimes = msg.ReaduShort();
                        Singleton<GT4>.GetInstance().wGateTimes = msg.ReaduShort();
                        Singleton<GT4>.GetInstance().wMaxLevel = msg.ReaduShort();
                        Singleton<GT4>.GetInstance().wDiff = msg.ReaduShort();
                        // wUseStar keeps the stars still available: current minus used. For
                        // example 10 current and 4 used gives 6; 3 current and 5 used gives 0
                        // through the guard, instead of the ushort cast wrapping to 65534.
                        ushort wUsedStar = msg.ReaduShort();
                        if (stGate.nCurStar < wUsedStar)
                        {
                            Singleton<GT4>.GetInstance().wUseStar = 0;
                        }
                        else
                        {
                            Singleton<GT4>.GetInstance().wUseStar = (ushort)(stGate.nCurStar - wUsedStar);
                        }
                        Singleton<GT4>.GetInstance().wMaxDiff = msg.ReaduShort();
                        RefreshGatePage(0);
                        break;
                    }
                // Stores the updated star-reward flags and redraws the reward page if it is open.
                case Command.MSG_S2C_GATE_STAR_REWARD:
                    {
                        Singleton<GT4>.GetInstance().wIsGot = msg.ReaduShort();
                        GameObject pageObj = CloverUtils.GetUIObjByName("RewardPage");
                        if (pageObj != null)
                        {
                            pageObj.GetComponent<GateRewardPage>().UpdateView();
                        }
                        break;
                    }
                // Adds the newly bought buffs, then pays for them with the cost stored from the
                // previous message, and only after that reads the next cost. Reading the new cost
                // first would charge the wrong amount.
                case Command.MSG_S2C_GATE_BUFF:
                    {
                        tagGateInfo stGate = Singleton<QuestManager>.GetInstance().stGate;
                        ushort num = msg.ReaduShort();
                        for (ushort i = 0; i < num; ++i)
                        {
                            uint dwBuffID = msg.ReadUInt();
                            stGate.AddBuff(dwBuffID);
                        }

                        // Example: 6 stars available and a stored cost of 4 leaves 2; 3 available
                        // and a cost of 4 is clamped to 0 rather than underflowing.
                        ushort cost = Singleton<GT4>.GetInstance().nextBCost;
                        if (Singleton<GT4>.GetInstance().wUseStar < cost)
                        {
                            Singleton<GT4>.GetInstance().wUseStar = 0;
                        }
                        else
                        {
                            Singleton<GT4>.GetInstance().wUseStar -= cost;
                        }

                        Singleton<GT4>.GetInstance().nextBCost = msg.ReaduShort();

                        RefreshGatePage(cost);
                        break;
                    }
                // The message is passed to GatePage.UpdateFight unread, so that method consumes
                // its body; when the page is not present the body is simply not read.
                case Command.MSG_S2C_GATE_ENEMY:
                    {
                        GameObject pageObj = CloverUtils.GetUIObjUnderCameraByName("GatePage");
                        if (pageObj != null)
                        {
                            GatePage _page = pageObj.GetComponent<GatePage>();
                            _page.UpdateFight(msg);
                        }
                        break;
                    }
                // Stores the chosen difficulty; only a value above 0 starts the gate through
                // GateDiffPage, while 0 is just recorded.
                case Command.MSG_S2C_GATE_LEVEL:
                    {
                        Singleton<GT4>.GetInstance().wDiff = msg.ReaduShort();
                        if (Singleton<GT4>.GetInstance().wDiff > 0)
                        {
                            GameObject pageObj = CloverUtils.GetUIObjByName("GateDiffPage");
                            if (pageObj)
                            {
                                pageObj.GetComponent<GateDiffPage>().StartGate();
                            }
                        }
                        break;
                    }

                // Recover replies are accepted but cause no client-side change here.
                case Command.MSG_S2C_GATE_RECOVER:
                    break;
            }
        }

		/// <summary>
		/// Returns to the scene, passing true to Return2Scene.
		/// </summary>
		private void GateFinish()
        {
            Game.GetInstance().Return2Scene(true);
        }

        /// <summary>
        /// Refreshes the gate page and the activity page when each is present; both are looked up
        /// by name, so a page that is not open is skipped.
        /// </summary>
        void RefreshGatePage(ushort wLastCostStar = 0)
        {
            GameObject pageObj = CloverUtils.GetUIObjByName("GatePage");
            if (pageObj != null)
            {
                GatePage _page = pageObj.GetComponent<GatePage>();
                _page.Refresh();
            }

            pageObj = CloverUtils.GetUIObjByName("ActivityPage");
            if (pageObj != null)
            {
                ActivityPage _page = pageObj.GetComponent<ActivityPage>();
                _page.SpecialUpdate();
            }
        }

        /// <summary>
        /// Sends a force-quit request for the gate with no payload.
        /// </summary>
        public void SendForGateDrop()
        {
            var msg = new UMessage((uint)Command.MSG_C2S_GATE_FORCE_QUIT);
            socket.Send(msg);
        }

        /// <summary>
        /// Requests the gate state with no payload.
        /// </summary>
        public void SendGateInfo()
        {
            var msg = new UMessage((uint)Command.MSG_SERVER_REQ_GATE_INFO);
			socket.Send(msg);
        }

        /// <summary>
        /// Sends at most one battle-ready request while isSendBattleReadyFlag is set; the flag is
        /// set only after the send, and any later call returns early until the flag is false again.
        /// </summary>
        public void SendGateBattleReady(ushort nStar = 1)
        {
            if (isSendBattleReadyFlag)
            {
                return;
            }

            // The selection is stored before sending, because the battle-end handler reads it to
            // pick the reward from the drop table.
            GT4.GetInstance().wCurrentSelect =  nStar;
            GT4.GetInstance().cLastResult = -1;
            // Configures the battlefield before the request goes out: a random battle scene from
            // SceneManager, no dungeon (-1) and the gate PK type.
            Battlefield rootBattle = Battlefield.GetInstance();
            rootBattle.SetSceneID(Singleton<SceneManager>.GetInstance().GetRandomBattleScene());
            rootBattle.SetDungeonID(-1);
            rootBattle.pktype = Battlefield.PK_TYPE.PK_GATE;
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GATE_READY);
			// The star value is the only payload.
			msg.Add(nStar);
            socket.Send(msg);
            isSendBattleReadyFlag = true;
        }

        /// <summary>
        /// Sends a reset request carrying the single ctype byte.
        /// </summary>
        public void SendGateReset(byte ctype)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GATE_RESET);
            msg.Add(ctype);
            socket.Send(msg);
        }

        /// <summary>
        /// Requests the star reward for the given star count.
        /// </summary>
        public void SendGetRewardData(ushort starCount)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GATE_STAR_REWARD);
            msg.Add(starCount);
            socket.Send(msg);
        }

        /// <summary>
        /// Sends the recover request with no payload.
        /// </summary>
        public void SendGateRelife()
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GATE_RECOVER);
            socket.Send(msg);
        }

        /// <summary>
        /// Sends the buff refresh request with no payload; the star cost is deducted only when a
        /// MSG_S2C_GATE_BUFF message arrives.
        /// </summary>
        public void SendGateBuyBuff()
        {
            var msg = new UMessage((uint)Command.MSG_C2S_GATE_BATTLE_FRESH);
            socket.Send(msg);
        }

        /// <summary>
        /// Shares isSendBattleReadyFlag with SendGateBattleReady, so only one of the two requests
        /// is sent while the flag is set. It sets the selection and PK type but not the scene or
        /// dungeon ids, and sets the flag before sending.
        /// </summary>
        public void IHateGate(ushort wStar)
        {
            if (!isSendBattleReadyFlag)
            {
                isSendBattleReadyFlag = true;
                GT4.GetInstance().wCurrentSelect = wStar;
                Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_GATE;
                UMessage msg = new UMessage((uint)Command.MSG_C2S_GATE_KILL_ME);
                msg.Add(wStar);
                socket.Send(msg);
            }
        }

        /// <summary>
        /// Requests enemy data; a MSG_S2C_GATE_ENEMY message is routed to GatePage.UpdateFight.
        /// </summary>
        public void GetEnemyData()
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GATE_ENEMY);
            socket.Send(msg);
        }

        /// <summary>
        /// Sends the chosen difficulty as a ushort.
        /// </summary>
        public void SendGateDiff(ushort wDiff)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GATE_LEVEL);
            msg.Add(wDiff);
            socket.Send(msg);
        }

        /// <summary>
        /// Dispatches goods messages. As with gate messages, each case reads its fields in a fixed
        /// order.
        /// </summary>
        public void OnGoodsMessage(UMessage msg)
        {
            Command cmd = (Command)msg.GetMsgType();
            switch (cmd)
            {
                case Command.MSG_S2C_GOODS_OPERATE:
                    {
                        // The option byte decides the layout: a type byte follows for every option
                        // except 3, and the default of 255 matches neither the 1 nor the 2 storage
                        // branch.
                        byte bOption = msg.ReadByte();
                        byte bType = 255;
                        if (bOption != 3)
                        {
                            bType = msg.ReadByte();
                        }

                        Guid guid = msg.ReadGuid();
                        // Options 1 and 8 both build a new goods entry, read its extra attributes
                        // and store it by bType; only option 1 shows pickup notices.
                        if (bOption == 1 || bOption == 8)
                        {
                            tagGoods stGoods = new tagGoods();
                            stGoods.guid = guid;

                            UInt32 dwIndex = msg.ReadUInt();
                            stGoods.nNum = msg.ReaduShort();
                            // Extra attributes read below go into this Clone() result, not into
                            // the instance that FindGoods returned.
                            Goods goods = GoodsReader.GetInstance().FindGoods(dwIndex).Clone();
                            stGoods.goods = goods;

                            if (bOption == 1)
                            {
                                // Goods with bType 7 get only a chat line; every other type takes
                                // the tip path below.
                                if (goods.bType != 7)
                                {
                                    // When H_Page is open a plain got-item tip and chat line are
                                    // shown; otherwise NewHirePage gets the result if it is
                                    // active, a quality-coloured tip is shown unless isHideTips is
                                    // set, and the chat line is always added.
                                    GameObject pageObj = CloverUtils.GetUIObjByName("H_Page");
                                    if (pageObj)
                                    {
                                        string strContent = StringUtil.GetInstance().GetString((uint)STRING_INDEX.SI_NATURE, (uint)NATURE.NATURE_GOT_ITEM);
                                        strContent = string.Format(strContent, goods.strName);
                                        Game.GetInstance().ShowTips(strContent, goods.strImage, stGoods.nNum, true, 0.8f);
                                        var chatStr = strContent + " X" + stGoods.nNum;
                                        Game.GetInstance().AddChatText(3, null, chatStr);
                                    }
                                    else
                                    {
                                        pageObj = CloverUtils.GetUIObjByName("NewHirePage");
                                        if (pageObj && pageObj.activeSelf)
                                        {
                                            pageObj.GetComponent<NewHirePage>().AddResult(dwIndex, (uint)stGoods.nNum, false);
                                        }
                                        // The quality attribute's lValue1 is truncated to int and
                                        // picks the colour prefix put in front of the name.
                                        int quality = (int)stGoods.goods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
                                        string colorHTML = GoodsReader.GetInstance().GetGoodsNameColor(quality);
                                        if (!isHideTips)
                                        {
                                            string strShow = StringUtil.GetInstance().GetString((uint)STRING_INDEX.SI_NATURE, (uint)NATURE.NATURE_OBTAIN);
                                            strShow = string.Format(strShow, colorHTML + stGoods.goods.strName);
                                            Game.GetInstance().ShowTips(strShow, goods.strImage, stGoods.nNum, true, 0.8f);
                                        }
                                        string strShow2 = StringUtil.GetInstance().GetString(14u, 701u);
                                        strShow2 = strShow2 + colorHTML + stGoods.goods.strName + " X" + stGoods.nNum;
                                        Game.GetInstance().AddChatText(3, null, strShow2);
                                    }
                                }
                                else
                                {
                                    string strShow = StringUtil.GetInstance().GetString(14u, 703u) + goods.strName;
                                    Game.GetInstance().AddChatText(3, null, strShow);
                                }
                            }

                            // The attribute count is read once to start the loop, which counts
                            // down to zero; each record is a ushort index followed by two singles,
                            // and every attribute is flagged as shown.
                            for (ushort i = msg.ReaduShort(); i > 0; --i)
                            {
                                Goods.tagGoodsAttriTExtro stAttr = new Goods.tagGoodsAttriTExtro();
                                stAttr.lIndex = msg.ReaduShort();
                                stAttr.lValue1 = msg.ReadSingle();
                                stAttr.lValue2 = msg.ReadSingle();
                                stAttr.bShow = true;
                                goods.AddExtroAttr(stAttr.lIndex, stAttr);
                            }
                            // bType 1 puts the entry in the bag and raises the package notice;
                            // bType 2 adds it as equipment and refreshes H_Page. Any other type is
                            // read but not stored.
                            if (1 == bType)
                            {
                                Game.GetInstance().mainShape.AddGood(stGoods);
                                Singleton<GoodsReader>.GetInstance().AddGoodsSet((GOODS_TYPE)stGoods.goods.bType);
                                if (Game.GetInstance().mainUI)
                                {
                                    Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.PACKAGE_MARK);
                                }
                            }
                            else if (2 == bType)
                            {
                                Game.GetInstance().mainShape.AddEquip(stGoods);

                                GameObject pageObj = CloverUtils.GetUIObjByName("H_Page");
                                if (pageObj != null)
                                {
                                    pageObj.GetComponent<H_Page>().RefreshData();
                                    pageObj.GetComponent<H_Page>().GetEffect();
                                }

                            }
                        }
                        else if (bOption == 5)
                        {
                            // Option 5 mounts with an empty target guid, while option 7 reads an
                            // explicit target guid from the message.
                            Guid target = Guid.Empty;
                            Game.GetInstance().mainShape.MountEquip(guid, target);
                        }
                        else if (bOption == 6)
                        {
                            Game.GetInstance().mainShape.UnMountEquip(guid);
                        }
                        else if (bOption == 7)
                        {
                            Guid target = msg.ReadGuid();
                            Game.GetInstance().mainShape.MountEquip(guid, target);
                        }
                        else if (bOption == 4)
                        {
                            Game.GetInstance().mainShape.DelGoods(guid);
                            if (1 == bType)
                            {
                                Game.GetInstance().mainShape.DelGoods(guid);
                            }
                            else if (2 == bType)
                            {
                                Game.GetInstance().mainShape.DelEquip(guid);
                            }
                        }
                        else if (bOption == 3)
                        {
                            // Option 3 carries the new total count, not a delta. The gain is the
                            // new total minus the stored count: 5 held and 8 received gives a
                            // notice for 3, and a drop to 2 gives no notice.
                            short nChangeNum = msg.ReadShort();
                            //增加消息
                            tagGoods addGood = Game.GetInstance().mainShape.FindGoods(guid);
                            int nAddNum = nChangeNum - addGood.nNum;
                            if (nAddNum > 0)
                            {
                                GameObject pageObj = CloverUtils.GetUIObjByName("H_Page");
                                if (pageObj)
                                {
                                    string strContent = StringUtil.GetInstance().GetString((uint)STRING_INDEX.SI_NATURE, (uint)NATURE.NATURE_GOT_ITEM); //"获得物品:{0}"
                                    strContent = string.Format(strContent, addGood.goods.strName);
                                    Game.GetInstance().ShowTips(strContent, addGood.goods.strImage, nAddNum, true, 0.8f);
                                    var chatStr = strContent + " X" + nAddNum;
                                    Game.GetInstance().AddChatText(3, null, chatStr);
                                }
                                else
                                {
                                    pageObj = CloverUtils.GetUIObjByName("NewHirePage");
                                    if (pageObj && pageObj.activeSelf)
                                    {
                                        pageObj.GetComponent<NewHirePage>().AddResult(addGood.goods.dwIndex, (uint)nAddNum, false);
                                    }
                                    int quality = (int)addGood.goods.GetAttrEx(GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
                                    string colorHTML = GoodsReader.GetInstance().GetGoodsNameColor(quality);
                                    if (!isHideTips)
                                    {
                                        string strShow = StringUtil.GetInstance().GetString((uint)STRING_INDEX.SI_NATURE, (uint)NATURE.NATURE_OBTAIN);  //获得{0}
                                        strShow = string.Format(strShow, colorHTML + addGood.goods.strName);
                                        Game.GetInstance().ShowTips(strShow, addGood.goods.strImage, nAddNum, true, 0.8f);
                                    }
                                    string strShow2 = StringUtil.GetInstance().GetString(14u, 701u);
                                    strShow2 = strShow2 + colorHTML + addGood.goods.strName + " X" + nAddNum;
                                    Game.GetInstance().AddChatText(3, null, strShow2);
                                }
                            }
                            // The new count is applied only after the difference has been
                            // computed, because the difference needs the old count.
                            Game.GetInstance().mainShape.ChangeGoods(guid, nChangeNum);

                            Singleton<HuanHuanLeDate>.GetInstance().UpdateHuanHuanPage();
                        }
                    }
                    break;

                // Updates attributes of an owned item; for an unknown guid the handler returns
                // before reading the attribute records.
                case Command.MSG_S2C_GOODS_UPDATE_PROPERTY:
                    {
                        Guid guid = msg.ReadGuid();
                        tagGoods stGoods = Game.GetInstance().mainShape.FindGoods(guid);
                        if (stGoods == null) return;

                        int num = msg.ReaduShort();
                        for (int i = 0; i < num; ++i)
                        {
                            // Each record is a ushort attribute id and two singles, written into
                            // the item's existing extra-attribute entry.
                            ushort wAttrID = msg.ReaduShort();
                            float lNum = msg.ReadSingle();
                            float lvalue2 = msg.ReadSingle();
                            stGoods.goods.mapExtroAttr[(uint)wAttrID].lValue1 = lNum;
                            stGoods.goods.mapExtroAttr[(uint)wAttrID].lValue2 = lvalue2;

                            // For bType 7 items, attribute 2 triggers the H_Page level-up, and
                            // attribute 29 refreshes the page and plays the follow effect only
                            // when the new value is non-zero.
                            if (wAttrID == 2 && stGoods.goods.bType == 7)
                            {
                                GameObject pageObj = CloverUtils.GetUIObjByName("H_Page");
                                if (pageObj)
                                {
                                    H_Page _page = pageObj.GetComponent<H_Page>();
                                    _page.Levelup();
                                }
                            }

                            if (wAttrID == 29 && stGoods.goods.bType == 7) //亲密度
                            {
                                GameObject pageObj = CloverUtils.GetUIObjByName("H_Page");
                                if (pageObj)
                                {
                                    H_Page _page = pageObj.GetComponent<H_Page>();
                                    _page.RefreshData();
                                    if (lNum != 0f)
                                        _page.FollowEffect();
                                }
                            }
                        }
                        stGoods.guid = guid;

                        // GoodsPackagePage takes precedence and returns early, so TroopShowPage is
                        // updated only when that page is not open; GoodsSelectPage is tried next.
                        GameObject scrollView = CloverUtils.GetUIObjByName("GoodsPackagePage");
                        if (null != scrollView)
                        {
                            scrollView.GetComponent<GoodsPackagePage>().UpdateGoodListView(guid);
                            AudioContorller.GetInstance().Play("Audio/Effect/GoodsStrengthen");
                            return;
                        }
                        else
                        {
                            scrollView = CloverUtils.GetUIObjByName("GoodsSelectPage");
                            if (null != scrollView)
                            {
                                scrollView.GetComponent<GoodsSelectPage>().strengthen.UpdatePage(stGoods);
                                AudioContorller.GetInstance().Play("Audio/Effect/GoodsStrengthen");
                            }
                        }
                        scrollView = CloverUtils.GetUIObjByName("TroopShowPage");
                        if (null != scrollView)
                        {
                            scrollView.GetComponent<TroopShowPage>().DelyUpdate();
                        }
                    }
                    break;

                // After decomposing, the package page reloads and closes its disintegrate panel,
                // and the disintegrate machine page refreshes itself if open.
                case Command.MSG_S2C_GOODS_DECOMPOSE:
                    {
                        GameObject pageObj = CloverUtils.GetUIObjByName("GoodsPackagePage");
                        if (null != pageObj)
                        {
                            pageObj.GetComponent<GoodsPackagePage>().DelyUpdate();
                            pageObj.GetComponent<GoodsPackagePage>().disintegratePage.SetActive(false);
                        }
                        pageObj = CloverUtils.GetUIObjByName("DisintegrateMechinePage");
                        if (null != pageObj)
                        {
                            pageObj.GetComponent<DisintegrateMechinePage>().SelfRefresh();
                        }
                    }
                    break;

                // After composing, only the package page is refreshed.
                case Command.MSG_S2C_GOODS_COMPOSE:
                    {
                        GameObject pageObj = CloverUtils.GetUIObjByName("GoodsPackagePage");
                        if (null != pageObj)
                        {
                            pageObj.GetComponent<GoodsPackagePage>().DelyUpdate();
                        }
                    }
                    break;

                // Adjutant model changes apply only in the NORMAL state; in any other state the
                // handler returns before reading the user guid and template id.
                case Command.MSG_S2C_GOODS_CHANGE_ADJUTANT:
                    {
                        if (Game.GetInstance().GetGameState() != GameState.NORMAL) return;
                        Guid userid = msg.ReadGuid();
                        UInt32 didTemplateID = msg.ReadUInt();
                        // The shape is cast with as, so a shape that is not a Player gives null
                        // and is skipped.
                        Player player = RgnManager.GetInstance().FindShape(userid) as Player;
                        if (player != null)
                        {
                            player.beyonetta.ChangeModel(didTemplateID);
                        }
                    }
                    break;

                case Command.MSG_S2C_GOODS_ADJUTANT_INTIMATE:
                    {
                        byte bResult = msg.ReadByte();
                        UInt32 dwID = msg.ReadUInt();

                        GameObject pageObj = CloverUtils.GetUIObjByName("H_Page");
                        if (pageObj)
                        {
                            H_Page _page = pageObj.GetComponent<H_Page>();
                            _page.RefreshSelect();
                            // A result above 1 is passed as true to IntimateTips; 0 and 1 are
                            // passed as false.
                            _page.IntimateTips(dwID, bResult > 1 ? true : false);
                        }

                        break;
                    }

                // One state byte per VIP level, numbered from 1: a count of 3 updates levels 1, 2
                // and 3. bSendVip then records that this data has arrived.
                case Command.MSG_S2C_GOODS_VIP_SHOP_PRE:
                    {
                        ushort num = msg.ReaduShort();
                        for (ushort i = 1; i <= num; ++i)
                        {
                            byte bState = msg.ReadByte();
                            Singleton<QuestManager>.GetInstance().UpdateVip(i, bState);
                        }
                        Singleton<QuestManager>.GetInstance().bSendVip = true;
                        break;
                    }

                case Command.MSG_S2C_GOODS_VIP_SHOP:
                    {
                        // A purchase marks that VIP level with state 1 and redraws the VIP info
                        // page if it is open.
                        ushort nVIP = msg.ReaduShort();
                        Singleton<QuestManager>.GetInstance().UpdateVip(nVIP, 1);

                        GameObject pageObj = CloverUtils.GetUIObjByName("VipInfoPage");
                        if (pageObj)
                        {
                            pageObj.GetComponent<VipInfoPage>().Refresh();
                        }
                        break;
                    }

                case Command.MSG_S2C_GOODS_EXCHANGE:
                    {
                        // The exchange result is read and not acted on.
                        byte bResult = msg.ReadByte();
                        break;
                    }
            }


        }

        //请求穿戴装备
        public void SendMountMsg(Guid goodsID, bool bMount)
        {
            // Mounting uses option 5 and unmounting option 6, the same values the
            // MSG_S2C_GOODS_OPERATE handler maps to MountEquip and UnMountEquip; the guid is
            // written before the option byte.
            byte opType = 0;

            if (bMount)
            {
                opType = 5;
            }
            else
            {
                opType = 6;
            }

            UMessage msg = new UMessage((uint)Command.MSG_C2S_GOODS_OPERATE);
            msg.Add(goodsID);
            msg.Add(opType);
            socket.Send(msg);
        }

        //请求一键穿戴
        public void SendUpdateAllEquiptMsg(Guid goodsID)
        {
            // Sends the goods guid with the equip-all command.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GOODS_OPERATE_EQUIP);
            msg.Add(goodsID);
            socket.Send(msg);
        }

        //请求强化
        public void SendUpdateEquiptMsg(Guid goodsID)
        {
            // Sends only the item guid; the updated values arrive through
            // MSG_S2C_GOODS_UPDATE_PROPERTY.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GOODS_STRENGTHEN);
            msg.Add(goodsID);
            socket.Send(msg);
        }

        //请求使用道具
        public void SendUseGoodsMsg(Guid guid)
        {
            // Sends only the guid of the item to use.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GOODS_USE);
            msg.Add(guid);
            socket.Send(msg);
        }

        //请求合成道具
        public void SendComposeGoodsMsg(UInt32 dwIndex)
        {
            // Composition is requested by template index, not by an item guid.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GOODS_COMPOSE);
            msg.Add(dwIndex);
            socket.Send(msg);
        }

        //请求分解道具
        public void SendDecompseGoodsMsg(Guid guid, byte type)
        {
            // Writes the guid, then the type byte.
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GOODS_DECOMPOSE);
            msg.Add(guid);
            msg.Add(type);
            socket.Send(msg);
        }

        /// <summary>
        /// Writes the adjutant id, then the cType byte; the reply result is shown through
        /// H_Page.IntimateTips.
        /// </summary>
        public void SendIntimateMsg(uint nID, byte cType)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GOODS_ADJUTANT_INTIMATE);
            msg.Add(nID);
            msg.Add(cType);
            socket.Send(msg);
        }

        /// <summary>
        /// Sends the adjutant id with the follow command.
        /// </summary>
        public void SendFollowMsg(uint nID)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GOODS_ADJUTANT_FOLLOW);
            msg.Add(nID);
            socket.Send(msg);
        }

        /// <summary>
        /// Sends the adjutant id; the matching server message changes the model of the player it
        /// names.
        /// </summary>
        public void SendGetAdjutantMsg(uint nID)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GOODS_CHANGE_ADJUTANT);
            msg.Add(nID);
            socket.Send(msg);
        }

        /// <summary>
        /// Requests VIP package data with no payload.
        /// </summary>
        public void SendGetVipInfo()
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GOODS_VIP_PACKAGE);
            socket.Send(msg);
        }

        /// <summary>
        /// Sends the VIP level to buy as a ushort.
        /// </summary>
        public void SendBuyVip(ushort nVIP)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2S_GOODS_VIP_BUY);
            msg.Add(nVIP);
            socket.Send(msg);
        }

        /// <summary>
        /// Sends the serial string with the MSG_C2C_GOODS_EXCHANGE command; its result byte is read
        /// in the exchange case above.
        /// </summary>
        public void SendExchangeGoods(string strSerial)
        {
            UMessage msg = new UMessage((uint)Command.MSG_C2C_GOODS_EXCHANGE);
            msg.Add(strSerial);
            socket.Send(msg);
        }
    }

}
