/*
 * Runs the friend invitation page, which has two tabs: invited players with per-level reward
 * slots, and rebate ("return") quests grouped by type. InitPage binds widgets and click handlers,
 * then Refresh sets up the invite-code button and OnClick(invite) opens the invite tab. Each grid
 * reuses its existing child rows, creates any missing ones from a prefab and destroys the surplus.
 * Row and slot names carry the keys the claim handlers parse back: a player Guid for invite rows,
 * "type-index" for return rows and "I<n>" for reward slots. MsgCallRefresh redraws whichever grid
 * is visible after server data changes.
 */
using System;
using System.Collections.Generic;
using BaseDef;
using UnityEngine;

namespace CalriVex
{
    public class FriendInvitPage : UIPage
    {
        UILabel inviteCode;
        UIGrid inviteGrid;
        UIGrid returnGrid;
        GameObject invite;
        GameObject rewardReturn;
        GameObject copyBtn;
        GameObject inviteDetail;

        /// <summary>
        /// The reward slot clicked last, whose Selected child is shown; null until the first click.
        /// </summary>
        GameObject tempRewardItem = null;

        /// <summary>
        /// Prepares the text of each row prefab before the prefab is instantiated into a grid.
        /// </summary>
        private UIDataManager textManager;

        public FriendInvitPage()
        {
            textManager = new UIDataManager();
        }

        public override void InitPage()
        {
            data.InitDM(gameObject);
            inviteCode = data.GetUIElem<UILabel>("InvitCode");
            inviteGrid = data.GetUIObject("InviteList").transform.Find("Grid").GetComponent<UIGrid>();
            returnGrid = data.GetUIObject("ReturnList").transform.Find("Grid").GetComponent<UIGrid>();
            invite = data.GetUIObject("Invite");
            rewardReturn = data.GetUIObject("Return");
            copyBtn = data.GetUIObject("Copy");
            inviteDetail = data.GetUIObject("FrirendInvitDetail");
            UIEventListener.Get(invite).onClick = OnClick;
            UIEventListener.Get(rewardReturn).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Info")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Collider4InviteDetail")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("FriendCommander")).onClick = OnClick;
            Refresh();
            // Goes through OnClick's name check, so the invite tab opens only if this object's
            // name matches the "Invite" branch.
            OnClick(invite);
        }

        /// <summary>
        /// Destroys the page, then either shows the existing main UI again with its notice marks or
        /// creates a new one, and turns key listening back on.
        /// </summary>
        public override void DestroyPage()
        {
            Destroy(gameObject);

            if (Game.GetInstance().mainUI)
            {
                MainUIPage mainUI = Game.GetInstance().mainUI;
                mainUI.gameObject.SetActive(true);
                mainUI.ShowNotice(MAIN_UI_REMARK.ACTIVITY_MARK);
                mainUI.ShowNotice(MAIN_UI_REMARK.HIRE_MARK);
                mainUI.ShowNotice(MAIN_UI_REMARK.REWARD_MARK);
                mainUI.ShowNotice(MAIN_UI_REMARK.TROOP_MARK);
                mainUI.ShowNotice(MAIN_UI_REMARK.PACKAGE_MARK);
            }
            else
            {
                Game.GetInstance().mainUI = UIFactory.Creator<MainUIPage>("UI/", "MainUIPage", true, true, false);
            }
            Game.GetInstance().mainShape.bKeyListen = true;
            Singleton<QuestManager>.GetInstance().CheckFriendIviNotice();
        }

        // 更新邀请码，状态
        public void Refresh()
        {
            // State 0 makes the button a create-code action; any other state routes it to OnClick,
            // which copies the code only if the button's name is "Copy".
            inviteCode.text = Game.GetInstance().mainShape.invitCode;
            if (Game.GetInstance().mainShape.invitCodeState == 0)
            {
                copyBtn.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 1201);
                UIEventListener.Get(copyBtn).onClick = CreatInviteCode;
            }
            else
            {
                copyBtn.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 1202);
                UIEventListener.Get(copyBtn).onClick = OnClick;
            }
        }

        /// <summary>
        /// Redraws only the grid that is active, so a hidden tab is rebuilt when its tab is next
        /// opened.
        /// </summary>
        public void MsgCallRefresh()
        {
            Refresh();
            if (inviteGrid.gameObject.activeSelf)
                RefreshInviteGrid();

            if (returnGrid.gameObject.activeSelf)
                RefreshReturnGrid();
        }

        void RefreshInviteGrid()
        {
            returnGrid.gameObject.SetActive(false);
            inviteGrid.gameObject.SetActive(true);
            // Rows follow the dictionary's enumeration order; each row is renamed to the player's
            // Guid because OnGetInviteReward reads that name back.
            Dictionary<int, InviteReward> map = Game.GetInstance().mainShape.mapInvite;
            int index = 0;
            foreach (var reward in map.Values)
            {
                GameObject item = null;
                if (index < inviteGrid.transform.childCount)
                    item = inviteGrid.transform.GetChild(index).gameObject;
                else
                {
                    item = ResourcesManager.GetInstance().Load("UI/Friend/InviteItem") as GameObject;
                    textManager.InitText(item);
                    // AddChild instantiates a copy of the loaded prefab under the grid, and that
                    // copy becomes the row.
                    item = NGUITools.AddChild(inviteGrid.gameObject, item);
                }

                item.name = reward.playerGuid.ToString();
                FillInviteSingleLine(item, reward, index);
                index++;
            }

            // Unity's Destroy is deferred to the end of the frame, so childCount does not shrink
            // while this loop runs.
            for (int i = map.Count; i < inviteGrid.transform.childCount; ++i)
                GameObject.Destroy(inviteGrid.transform.GetChild(i).gameObject);

            inviteGrid.repositionNow = true;
        }

        void FillInviteSingleLine(GameObject line, InviteReward item, int index)
        {
            string name = item.name;
            // A row with an empty Guid shows a fixed placeholder string instead of a name.
            if (item.playerGuid == Guid.Empty) name = StringUtil.GetInstance().GetString(14, 1204);

            line.transform.Find("Name").GetComponent<UILabel>().text = name;
            // The head label shows the 1-based row position, converted by ArabicNo2ChineseNo.
            line.transform.Find("Name/Head").GetComponent<UILabel>().text = (string.Format(StringUtil.GetInstance().GetString(14, 727), CloverUtils.ArabicNo2ChineseNo((index + 1)))); ;
            
            Transform rewards = line.transform.Find("Rewards");
            // tempIndex counts the slots actually used, while i counts rewards: with rewards A,
            // unknown B and C, A fills I0, C fills I1, and I2 onward are hidden below.
            int tempIndex = 0;
            for (int i = 0; i < item.rewardList.Count; ++i, ++tempIndex)
            {
                Goods goodBD = Singleton<GoodsReader>.GetInstance().FindGoods(item.rewardList[i].tdGoods.nGoodsID);
                if (goodBD == null)
                {
                    --tempIndex;
                    DebugUtil.GetInstance().Log("客户端没有找到此ID对应的物品！ID = " + item.rewardList[i].tdGoods.nGoodsID);
                    continue;
                }

                Transform tran = rewards.Find("I" + tempIndex);
                if (null != tran)
                {
                    tran.gameObject.SetActive(true);
                    // The level is shown as two digit sprites from its last two digits, e.g. level
                    // 123 gives 23: child "0" shows "3" and child "1" shows "2".
                    var showLevel = item.rewardList[i].nLevel % 100;
                    tran.Find("0").GetComponent<UISprite>().spriteName = (showLevel % 10).ToString();
                    tran.Find("1").GetComponent<UISprite>().spriteName = (showLevel / 10).ToString();

                    UISprite icon = tran.Find("Icon").GetComponent<UISprite>();
                    icon.spriteName = goodBD.strImage;
                    icon.transform.GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(item.rewardList[i].tdGoods.nCount);
                    icon.transform.GetChild(0).name = item.rewardList[i].tdGoods.nGoodsID.ToString();
                    UIEventListener.Get(icon.gameObject).onClick = CloverUtils.OnClick4Item;
                    UIEventListener.Get(tran.gameObject).onClick = OnRewardItemClick;

                    // Once the player's level reaches the reward level, bit i of rewardLvState
                    // marks the reward claimed; e.g. state 5 (binary 101) means rewards 0 and 2
                    // are claimed.
                    if (item.curLevel >= item.rewardList[i].nLevel)
                    {
                        if (((1 << i) & item.rewardLvState) == 0)// 可以领却没领的
                        {
                            tran.Find("Got").gameObject.SetActive(false);
                            tran.Find("Get").gameObject.SetActive(true);
                            UIEventListener.Get(tran.Find("Get").gameObject).onClick = OnGetInviteReward;
                        }
                        else
                        {
                            tran.Find("Got").gameObject.SetActive(true);
                            tran.Find("Get").gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        tran.Find("Got").gameObject.SetActive(false);
                        tran.Find("Get").gameObject.SetActive(false);
                    }
                }
            }

            // Hides the unused slots, which requires them to be named I0, I1, … with no gaps, or
            // Find returns null.
            for (; tempIndex < rewards.childCount; tempIndex++)
            {
                Transform tran = rewards.Find("I" + tempIndex);
                tran.gameObject.SetActive(false);
            }
        }
    
        void RefreshReturnGrid()
        {
            returnGrid.gameObject.SetActive(true);
            inviteGrid.gameObject.SetActive(false);
            // Flattens the lists of all quest types into one grid, and names each row
            // "type-record" for OnGetFReturn to parse.
            Dictionary<byte, List<FinviteReturn>> map = Singleton<QuestManager>.GetInstance().m_mapFReturn;

            int index = 0;
            foreach (var list in map.Values)
            {
                int record = 0;
                int len = list.Count;
                while (record < len)
                {
                    GameObject item = null;
                    if (index < returnGrid.transform.childCount)
                        item = returnGrid.transform.GetChild(index).gameObject;
                    else
                    {
                        item = ResourcesManager.GetInstance().Load("UI/Friend/ReturnItem") as GameObject;
                        textManager.InitText(item);
                        item = NGUITools.AddChild(returnGrid.gameObject, item);
                    }

                    item.name = list[record].fiQuestType + "-" + record;
                    FillReturnLineItem(item, list[record]);
                    record++;
                    index++;
                }
                
            }

            // index is the total number of rows used, so the children from there on are destroyed.
            for (; index < returnGrid.transform.childCount; ++index)
                GameObject.Destroy(returnGrid.transform.GetChild(index).gameObject);

            returnGrid.repositionNow = true;
        }

        void FillReturnLineItem(GameObject line, FinviteReturn item)
        {
            line.transform.Find("Icon").GetComponent<UISprite>().spriteName = item.icon;
            line.transform.Find("Reach").GetComponent<UILabel>().text = item.tScale.ToString();
            line.transform.Find("Reach/Dec").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(40, item.decTextID);

            // Unknown goods are logged and left out of the reward text; the text lists each known
            // good's name and formatted count, separated by spaces.
            string item_str = "";
            for (int i = 0, len = item.rewardList.Count; i < len; ++i)
            {
                Goods goodBD = Singleton<GoodsReader>.GetInstance().FindGoods(item.rewardList[i].nGoodsID);
                if (goodBD == null)
                {
                    Debug.LogError("没有找到好友返利中类型为:" + item.fiQuestType + "配置ID为：" + item.rewardList[i].nGoodsID + "的物品！");
                    continue;
                }
                item_str += goodBD.strName + CloverUtils.FormatShow(item.rewardList[i].nCount) + " ";
            }
            line.transform.Find("Reward").GetComponent<UILabel>().text = item_str;

            line.transform.Find("Progress").GetComponent<UILabel>().text = item.curScale + "/" + item.tScale;
            // The bar is the ratio of current to target progress, e.g. 3 of 5 gives 0.6.
            line.transform.Find("Progress/ProgressBar").GetComponent<UISlider>().value = (float)item.curScale / (float)item.tScale;

            // Three states: target reached and not claimed shows Get, reached and claimed shows
            // Got and the text "Finish", and not reached shows UnReach.
            if (item.curScale >= item.tScale)
            {
                if (item.gotState == 0)
                {
                    line.transform.Find("Get").gameObject.SetActive(true);
                    line.transform.Find("Got").gameObject.SetActive(false);
                    line.transform.Find("UnReach").gameObject.SetActive(false);
                    UIEventListener.Get(line.transform.Find("Get").gameObject).onClick = OnGetFReturn;
                }
                else
                {
                    line.transform.Find("Get").gameObject.SetActive(false);
                    line.transform.Find("Got").gameObject.SetActive(true);
                    line.transform.Find("UnReach").gameObject.SetActive(false);
                    line.transform.Find("Progress").GetComponent<UILabel>().text = "Finish";
                }

            }
            else
            {
                line.transform.Find("Get").gameObject.SetActive(false);
                line.transform.Find("Got").gameObject.SetActive(false);
                line.transform.Find("UnReach").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Keeps one highlighted slot by clearing the previous slot's Selected before marking the
        /// new one.
        /// </summary>
        void OnRewardItemClick(GameObject go)
        {
            if (null != tempRewardItem)
                tempRewardItem.transform.Find("Selected").gameObject.SetActive(false);

            go.transform.Find("Selected").gameObject.SetActive(true);
            tempRewardItem = go;
        }

        void OnGetInviteReward(GameObject go)
        {
            // go is the Get button: its parent is slot I<n>, the next parent is Rewards, and the
            // one above that is the row named with the player's Guid.
            Guid playerGuid = new Guid(go.transform.parent.parent.parent.name);
            InviteReward item = Game.GetInstance().mainShape.GetInvitePlayerByGuid(playerGuid);
            if (item != null)
            {
                ushort nLevel = ushort.Parse(go.transform.parent.name.Substring(1));
                // If the slot's bit already shows the reward as claimed, only the local display is
                // corrected and no request is sent.
                if (((1 << nLevel) & item.rewardLvState) != 0)
                {
                    Debug.LogError("这个奖励不是领过了么？" + item.name + "-" + nLevel);
                    go.SetActive(false);
                    go.transform.parent.Find("Got").gameObject.SetActive(true);
                    return;
                }
                NetManager.getInstance().GiveMeFriendLvReward(playerGuid, nLevel);
            }
            else
            {
                Debug.LogError("怎么邀请到的好友字典里面没有这个玩家呢？Guid = " + playerGuid);
            }
        }

        void OnGetFReturn(GameObject go)
        {
            // For a parent named "3-4", Substring(2) yields 4 as the record index and Split gives
            // type 3; Substring reads the index correctly only when the type part is one
            // character.
            ushort nLevel = ushort.Parse(go.transform.parent.name.Substring(2));
            List<FinviteReturn> list = null;
            Singleton<QuestManager>.GetInstance().m_mapFReturn.TryGetValue(byte.Parse(go.transform.parent.name.Split('-')[0]), out list);
            if (1 == list[nLevel].gotState)
            {
                Debug.LogError(go.transform.parent.name + "已经领过了，怎么会可以再领呢？");
                go.SetActive(false);
                go.transform.parent.Find("Got").gameObject.SetActive(true);
                go.transform.parent.Find("UnReach").gameObject.SetActive(false);
                return;
            }
            NetManager.getInstance().GiveMeReChargeReward(nLevel);
        }

        void CreatInviteCode(GameObject go)
        {
            // Below the configured level, only a tip with the required level is shown and no code
            // request is sent.
            if (Game.GetInstance().mainShape.tagPPty.wLevel < Singleton<GlobalConfig>.GetInstance().creatCodeLimit)
            {
                Game.GetInstance().ShowTips(string.Format(StringUtil.GetInstance().GetString(11, 406), Singleton<GlobalConfig>.GetInstance().creatCodeLimit));
                return;
            }

            NetManager.getInstance().MakeMyInviteCode();
        }

        /// <summary>
        /// Dispatches on the clicked object's name, so the objects bound in InitPage must keep
        /// these names.
        /// </summary>
        void OnClick(GameObject go)
        {
            if ("Close" == go.name)
            {
                DestroyPage();
            }
            else if ("Copy" == go.name)
            {
                Platform.GetInstance().CopyStr2ClipBoard(inviteCode.text);
            }
            else if ("Info" == go.name)
            {
                inviteDetail.SetActive(true);
            }
            else if ("Collider4InviteDetail" == go.name)
            {
                inviteDetail.SetActive(false);
            }
            else if ("FriendCommander" == go.name)
            {
                UIFactory.Creator<FriendCommanderPage>("UI/Friend/", "FriendCommanderPage");
            }
            else if ("Invite" == go.name)
            {
                // The selected tab gets background sprite "12" and the other gets "13"; the Return
                // branch swaps them.
                invite.transform.Find("Background").GetComponent<UISprite>().spriteName = "12";
                rewardReturn.transform.Find("Background").GetComponent<UISprite>().spriteName = "13";
                RefreshInviteGrid();
            }
            else if ("Return" == go.name)
            {
                invite.transform.Find("Background").GetComponent<UISprite>().spriteName = "13";
                rewardReturn.transform.Find("Background").GetComponent<UISprite>().spriteName = "12";
                RefreshReturnGrid();
            }
        }

    }
}
