/*
 * Runs a board of item slots that a highlight spins around. Init wires the buttons and labels,
 * fills the slots from QuestManager.marchItemList and the multiplier toggles from marchMultiCost.
 * Refresh then derives the page state from QuestManager.marchReward: a non-zero value marks an
 * open challenge, and that value minus one is the slot to light. A Start click asks the server to
 * begin; the public StartShow then moves the highlight in Update until it stops on the reward
 * slot. While a challenge is open, Left, Middle and Right send a risk request with the chosen
 * multiplier and option 0, 1 or 2, and Get claims the reward. Update does nothing until
 * SetActive(true) sets bOnWork.
 */
using BaseDef;
using System;
using System.Collections.Generic;
using UnityEngine;
using USocket.Messages;

namespace CalriVex
{
    //魔兽岛     怒火挑战
    public class FuryMarchPage
    {
        /// <summary>
        /// Set only by SetActive; Update returns at once while it is false.
        /// </summary>
        private bool                bOnWork = false;     //是否在工作中,是否打开了
        private GameObject          uiPage;             //整个页面的GameObject

        private GameObject          startObj;           //开始挑战按钮的GameObject
        private GameObject          multiChoice;        //挑战倍率选择
        private GameObject          riskNotice;         //倍率选择提醒

        private UILabel             cost;
        private UILabel             multiLable;
        private UILabel             joinCost;           //参与花费
        private UILabel             diamond;            //拥有钻石
        private UILabel             leftTime;
        private UILabel             endTime;

        private AudioClip           actSound;

        private int                 speedFlag = -1;
        /// <summary>
        /// Kept in step with the Start button sprite by SetStart. While true, the risk, Get and
        /// SetMulti clicks only show a tip.
        /// </summary>
        private bool                canStart = true;    //是否能开启本次挑战
        private bool                canRisk = false;    //是否能冒险
        /// <summary>
        /// Lets Update call UpdateMove. StartShow sets it; SetResult, ResetPage and ResetMarch
        /// clear it.
        /// </summary>
        private bool                bStart = false;
        /// <summary>
        /// Turns on after the highlight has wrapped past the last slot three times. From then on
        /// UpdateMove may slow down, and SetResult checks every frame for the stop slot.
        /// </summary>
        private bool                bSetResult = false;
        /// <summary>
        /// Seconds between highlight steps. nowTime starts at minTime in StartShow and jumps to
        /// maxTime near the result.
        /// </summary>
        private float               minTime = 0.03f;
        private float               maxTime = 0.5f;
        private float               nowTime;
        private float               timer = 0f;
        /// <summary>
        /// Counts wraps of nowIndex back to slot 0 during a spin.
        /// </summary>
        private byte                round = 0;
        /// <summary>
        /// Index of the lit slot. Slots are itemRoot children named "0", "1", and so on.
        /// </summary>
        private byte                nowIndex = 0;
        private Transform           itemRoot = null;    //物品展示root

        /// <summary>
        /// Key into marchMultiCost, chosen in OnConfirm. It stays 0 until a choice is confirmed,
        /// and the risk buttons refuse to act while it is 0.
        /// </summary>
        private byte                multi = 0;          //挑战倍数

        public FuryMarchPage()
        {
            //初始化时设置的各种开关
            bStart = false;
            bSetResult = false;
            bOnWork = false;
            canRisk = false;
            canStart = true;
        }

        /// <summary>
        /// Every path below must exist under marchUI, and every later method uses what is found
        /// here, so Init must run before SetActive or Update. All buttons share OnClick, which
        /// tells them apart by GameObject name.
        /// </summary>
        public void Init(GameObject marchUI)
        {
            uiPage = marchUI;

            startObj = uiPage.transform.Find("Start").gameObject;
            UIEventListener.Get(startObj).onClick = OnClick;
            UIEventListener.Get(uiPage.transform.Find("Get").gameObject).onClick = OnClick;
            UIEventListener.Get(uiPage.transform.Find("SetMulti").gameObject).onClick = OnClick;
            UIEventListener.Get(uiPage.transform.Find("Select/Left").gameObject).onClick = OnClick;
            UIEventListener.Get(uiPage.transform.Find("Select/Middle").gameObject).onClick = OnClick;
            UIEventListener.Get(uiPage.transform.Find("Select/Right").gameObject).onClick = OnClick;
            UIEventListener.Get(uiPage.transform.Find("HighBlack/MultiChoice/Collider4MultiChoice").gameObject).onClick = OnClick;

            cost = uiPage.transform.Find("Cost").GetComponent<UILabel>();
            multiLable = uiPage.transform.Find("Cost/Multi").GetComponent<UILabel>();
            joinCost = uiPage.transform.Find("JoinCost").GetComponent<UILabel>();
            diamond = uiPage.transform.Find("OwnDia").GetComponent<UILabel>();
            leftTime = uiPage.transform.Find("LeftTimes").GetComponent<UILabel>();
            riskNotice = uiPage.transform.Find("RiskNotice").gameObject;
            endTime = uiPage.transform.Find("FinishTime1").GetComponent<UILabel>();

            actSound = ResourcesManager.GetInstance().Load("Audio/Effect/huodongyinxiao") as AudioClip;

            itemRoot = uiPage.transform.Find("ItemList");

            // Needs itemRoot, which is set just above.
            InitAllItem();   //初始所有的物品显示

            multiChoice = uiPage.transform.Find("HighBlack/MultiChoice").gameObject;
            InitMultiChoice();

            // Clears every slot first so that only the slot Refresh picks ends up lit.
            HideAllHighlight();
            Refresh();
        }

        /// <summary>
        /// 初始化物品list
        /// </summary>
        private void InitAllItem()
        {
            // Walks every slot under itemRoot once. itemIdx runs over the server list and UIIdx
            // over slot names, so an unknown goods ID is logged and skipped without leaving a gap.
            // Example: a list of 3 whose second ID is unknown fills slot 0, puts the third item in
            // slot 1, and the next pass clears slot 2.
            List<BaseDef.tagDropGoods> list = Singleton<QuestManager>.GetInstance().marchItemList;
            int itemIdx = 0;
            int UIIdx = 0;
            int count = itemRoot.childCount;
            while (itemIdx < count)
            {
                //表示挑战物品列表中排序到了itemIdx
                if (itemIdx < list.Count)
                {
                    Goods good = Singleton<GoodsReader>.GetInstance().FindGoods(list[itemIdx].nGoodsID);
                    if (good == null)
                    {
                        // Cancels the ++UIIdx below, so the next item found reuses this slot.
                        UIIdx--;
                        Debug.LogError("服务器发送的急行军页面物品ID：" + list[itemIdx].nGoodsID + "本地未找到此物品！");
                    }
                    else
                    {
                        Transform child = itemRoot.Find(UIIdx.ToString());
                        child.GetComponent<UISprite>().spriteName = good.strImage;
                        child.GetChild(0).Find("Num").GetComponent<UILabel>().text = CloverUtils.FormatShow(list[itemIdx].nCount);
                        // Later code reaches this child with GetChild(0), not by name, so the
                        // rename does not break the Num and HighLight lookups.
                        child.GetChild(0).name = good.dwIndex.ToString();   //为物品展示背景的UIToolTips赋物品ID
                        UIEventListener.Get(child.gameObject).onClick = CloverUtils.OnClick4Item;
                    }
                }
                else
                {
                    //初始化时需要清除其他的显示在游戏中的图片
                    itemRoot.Find(UIIdx.ToString()).GetComponent<UISprite>().spriteName = "";
                    itemRoot.Find(UIIdx.ToString()).GetChild(0).Find("Num").GetComponent<UILabel>().text = "";
                }
                ++itemIdx;
                ++UIIdx;
            }
        }

        /// <summary>
        /// 初始化倍率选择
        /// </summary>
        private void InitMultiChoice()
        {
            // Fills one toggle under AllMulti for each marchMultiCost entry and names it after the
            // key, so OnConfirm can parse the chosen multiplier back from the name. Entries beyond
            // the toggle count are logged and dropped; toggles beyond the entry count are hidden
            // below.
            UIEventListener.Get(multiChoice.transform.Find("Confirm").gameObject).onClick = OnConfirm;

            Transform trf = multiChoice.transform.Find("AllMulti");
            Dictionary<ushort, ushort> dic = Singleton<QuestManager>.GetInstance().marchMultiCost;
            int idx = 0;
            Transform child;
            UILabel lable;
            string context;
            foreach (KeyValuePair<ushort, ushort> kvp in dic)
            {
                if (idx < trf.childCount)
                {
                    child = trf.GetChild(idx);
                    // Lets the group have no toggle on, so GetActiveToggle in OnConfirm can return
                    // null and show riskNotice.
                    child.GetComponent<UIToggle>().optionCanBeNone = true;
                    child.gameObject.SetActive(true);
                    child.name = kvp.Key.ToString();

                    lable = child.Find("Label").GetComponent<UILabel>();
                    context = StringUtil.GetInstance().GetString(14, 864);
                    // String 14/864 is a format taking the cost as {0} and the multiplier key as
                    // {1}.
                    lable.text = string.Format(context, CloverUtils.FormatShow(kvp.Value), CloverUtils.FormatShow(kvp.Key));
                }
                else
                {
                    Debug.LogError("没有那么多的位置来显示倍率");
                    break;
                }
                ++idx;
            }

            for (; idx < trf.childCount; idx++)
            {
                trf.GetChild(idx).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Closing stops any running spin and clears the highlights. Opening refreshes from
        /// QuestManager, so the page shows data that changed while it was hidden.
        /// </summary>
        public void SetActive(bool bActive)
        {
            bOnWork = bActive;
            if (!bActive)
            {
                ResetPage();
            }
            else
            {
                Refresh();
            }
            uiPage.SetActive(bOnWork);
        }

        /// <summary>
        /// 重置界面
        /// </summary>
        private void ResetPage()
        {
            // Unlike ResetMarch, this leaves marchReward as it is, so the next Refresh relights
            // the reward slot of an open challenge.
            bStart = false;
            bSetResult = false;
            nowIndex = 0;
            HideAllHighlight();
        }

        /// <summary>
        /// 重置急行军
        /// </summary>
        public void ResetMarch()
        {
            // Zeroing marchReward sends Refresh into the no-challenge branch: Start is enabled,
            // risk is disabled and the join cost is shown.
            bStart = false;
            bSetResult = false;
            nowIndex = 0;
            Singleton<QuestManager>.GetInstance().marchReward = 0;
            Refresh();
            HideAllHighlight();
        }

        /// <summary>
        /// 设置高亮恢复初始状态
        /// </summary>
        private void HideAllHighlight()
        {
            // Assumes slots are named "0" to childCount-1 and each has a HighLight under its first
            // child.
            for (int i = 0; i < itemRoot.childCount; i++)
            {
                itemRoot.Find(i.ToString()).GetChild(0).Find("HighLight").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sets canStart and switches the Start background between two sprite names. Refresh can
        /// also change the sprite on its own when no tries remain.
        /// </summary>
        private void SetStart(bool bAvalible)
        {
            canStart = bAvalible;
            if (bAvalible)
            {
                startObj.transform.Find("Background").GetComponent<UISprite>().spriteName = "5";
            }
            else
            {
                startObj.transform.Find("Background").GetComponent<UISprite>().spriteName = "4";
            }
        }

        /// <summary>
        /// 刷新物品数量与钻石
        /// </summary>
        public void RefreshRes()
        {
            // Shows the quantity mainShape reports for goods 50003. CheckCanRisk compares costs
            // against the same number.
            diamond.text = CloverUtils.FormatShow(Game.GetInstance().mainShape.FindGoodsINResPkg(50003));
        }

        /// <summary>
        /// Called every frame from Update. When the activity is closed it returns and leaves the
        /// last text in place.
        /// </summary>
        private void UpdateEndTimeText()
        {
            //活动时间是否到了
            if (!Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_March))
            {
                return;
            }

            string Day = StringUtil.GetInstance().GetString(14, 929);
            string Hour = StringUtil.GetInstance().GetString(14, 930);
            string Minute = StringUtil.GetInstance().GetString(14, 931);
            // Time left is the end time converted by CPlusTime2CSharp minus the server time.
            System.TimeSpan lefttime = CloverUtils.CPlusTime2CSharp(Singleton<QuestManager>.GetInstance().furyMarch_EndingTime) - Game.GetInstance().GetServerTime();
            if (lefttime.TotalSeconds > 0)
            {
                // TotalDays and TotalHours are fractional, so both parts appear whenever any time
                // is left. Example: 5 h 30 min gives "00" + Day + "05" + Hour + "30" + Minute.
                endTime.text = (lefttime.TotalDays > 0 ? lefttime.Days.ToString("D2") + Day : "")
                          + (lefttime.TotalHours > 0 ? lefttime.Hours.ToString("D2") + Hour : "")
                          + lefttime.Minutes.ToString("D2") + Minute;
            }
            else
            {
                endTime.text = "";
            }
        }

        /// <summary>
        /// 刷新显示
        /// </summary>
        public void Refresh()
        {
            // A non-zero marchReward means a challenge is open. The slot to light is that value
            // minus one, so 3 lights slot 2. A value past the last slot is clamped to the last
            // slot.
            if (Singleton<QuestManager>.GetInstance().marchReward != 0)
            {
                //开启了本次挑战模式，但是未全完成，包括反抗失败和反抗成功未全部完成

                joinCost.gameObject.SetActive(false);
                SetStart(false);    //未完成之前不能开启下一次挑战
                canRisk = true;     //开启了本次挑战模式并且未全部完成情况下反抗
                nowIndex = (byte)(Singleton<QuestManager>.GetInstance().marchReward - 1);
                if (nowIndex >= itemRoot.childCount)
                {
                    //防止服务器发送超过itemRoot数量的item位置信息
                    nowIndex = (byte)(itemRoot.childCount - 1);
                }
                itemRoot.Find(nowIndex.ToString()).GetChild(0).Find("HighLight").gameObject.SetActive(true);
            }
            else
            {
                //未开启本次挑战模式，以下自动开启下一次挑战模式
                uint cost = Singleton<QuestManager>.GetInstance().GetMarchJoinCost();
                // cost is unsigned, so this branch hides the label only when the join cost is 0.
                if (cost <= 0)
                {
                    joinCost.gameObject.SetActive(false);
                }
                else
                {
                    joinCost.gameObject.SetActive(true);
                    joinCost.text = CloverUtils.FormatShow(cost);
                }

                SetStart(true);
                canRisk = false;    //未开启挑战，不存在反抗
                nowIndex = 0;
            }

            // Before any confirm, multi is 0. If marchMultiCost has no key 0, the lookup throws
            // KeyNotFoundException, and the catch shows riskNotice instead of the cost.
            try
            {
                cost.text = CloverUtils.FormatShow(Singleton<QuestManager>.GetInstance().marchMultiCost[multi]);
                multiLable.text = String.Format(StringUtil.GetInstance().GetString(14, 865), multi);
            }
            catch
            {
                riskNotice.SetActive(true);
            }
            // Tries left are the limit minus marchTimes, shown no lower than 0. When none remain
            // only the sprite dims and canStart stays as set; OnClick rejects Start by comparing
            // marchTimes itself.
            int timeLimit = Singleton<QuestManager>.GetInstance().GetMarchLimitTime();
            int leftTimeNum = timeLimit - Singleton<QuestManager>.GetInstance().marchTimes;
            if (leftTimeNum <= 0)
            {
                //防止服务器发送的急行军已挑战次数大于限定次数时，客户端显示负值的问题
                startObj.transform.Find("Background").GetComponent<UISprite>().spriteName = "4";
                leftTimeNum = 0;
            }
            leftTime.text = leftTimeNum.ToString();
            RefreshRes();
        }

        /// <summary>
        /// 检查冒险时钻石是否足够
        /// </summary>
        /// <returns>是否能够开始反抗</returns>
        private bool CheckCanRisk()
        {
            // The risk buttons only reach here with a non-zero multi. multi only changes in
            // OnConfirm, where it is parsed from a toggle named after a marchMultiCost key.
            ushort useInfo = Singleton<QuestManager>.GetInstance().marchMultiCost[multi];
            uint own = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
            if (own < useInfo)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 移动高亮
        /// </summary>
        private void UpdateMove()
        {
            // Moves the highlight one slot each time timer passes nowTime, wraps after the last
            // slot and counts wraps in round.
            timer += Time.deltaTime;
            if (timer > nowTime)
            {
                timer = 0;
                itemRoot.Find(nowIndex.ToString()).GetChild(0).Find("HighLight").gameObject.SetActive(false);
                // Once results are allowed, a target fewer than 4 slots ahead sets every later
                // step to maxTime. Example: with target slot 10, leaving slot 7 sets 0.5 s, so
                // each step from slot 8 on is slow.
                if (bSetResult && (Singleton<QuestManager>.GetInstance().marchReward - 1 - nowIndex < 4))
                {
                    //已经临近结果时，方式加速度
                    nowTime = maxTime;
                }
                nowIndex++;
                if (nowIndex >= itemRoot.childCount)
                {
                    round++;
                    nowIndex = 0;
                }
                // round is reset here but not in StartShow, so a spin stopped early by ResetPage
                // carries its wrap count into the next one.
                if (round > 2)
                {
                    //已经转了两圈了，可以设置结果了
                    round = 0;
                    bSetResult = true;
                }
                itemRoot.Find(nowIndex.ToString()).GetChild(0).Find("HighLight").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 设置转轮结果
        /// </summary>
        private void SetResult()
        {
            //已经接收了结果位置，移动到结果位置时停止
            if (nowIndex == Singleton<QuestManager>.GetInstance().marchReward - 1)
            {
                // Runs each frame after UpdateMove once bSetResult is on. On the frame the
                // highlight reaches marchReward - 1 it stops the spin and leaves that slot lit,
                // and the Refresh below relights the same slot.
                canRisk = true;    //移动结束，并且没有全部奖励也可以反抗
                bStart = false;
                bSetResult = false;
                speedFlag = -1;
                Refresh();      //刷新来显示获取按钮

                // Refresh has just set nowIndex to the result slot; StartShow and ResetPage zero
                // it as well.
                nowIndex = 0;   //重置
            }
        }

        /// <summary>
        /// Public entry that starts a spin. nowTime returns to minTime so every spin starts fast,
        /// and the highlight runs from slot 0.
        /// </summary>
        public void StartShow()
        {
            //播放动画前先清零
            nowTime = minTime;
            bStart = true;
            nowIndex = 0;
            AudioContorller.GetInstance().Play(actSound);
        }

        /// <summary>
        /// 点击倍率选择的确认按钮
        /// </summary>
        /// <param name="go"></param>
        private void OnConfirm(GameObject go)
        {
            // Reads the active toggle of group 1; its name is the multiplier key written by
            // InitMultiChoice. With no toggle on, multi keeps its previous value.
            UIToggle toggle = UIToggle.GetActiveToggle(1);
            if (toggle != null)
            {
                multi = byte.Parse(toggle.gameObject.name);
                riskNotice.SetActive(false);
            }
            else
            {
                riskNotice.SetActive(true);
            }
            multiChoice.SetActive(false);
            Refresh();
        }

        /// <summary>
        /// 点击button响应函数
        /// </summary>
        /// <param name="go"></param>
        private void OnClick(GameObject go)
        {
            //开始挑战
            if ("Start" == go.name)
            {
                // The checks run in order: play limit, canStart, then IsDiaEnough4March. Only
                // after all three pass is StartFuryMarch sent, and Start and risk stay locked
                // until a later Refresh sets them from marchReward.
                if (Singleton<QuestManager>.GetInstance().marchTimes >= Singleton<QuestManager>.GetInstance().GetMarchLimitTime())
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 149), null, 0, true);
                    return;
                }
                if (!canStart)
                {
                    return;
                }

                if (!Singleton<QuestManager>.GetInstance().IsDiaEnough4March())
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), "TimeLimitActPage", CloverUtils.Go2Charge);
                    return;
                }

                NetManager.getInstance().StartFuryMarch();
                SetStart(false);
                canRisk = false;
                return;
            }
            // 发起对赌挑战
            if ("Left" == go.name)
            {
                // The three risk buttons run identical checks and differ only in the option 0, 1
                // or 2 passed to DoFuryMarchRisk. A multiplier must be chosen, a challenge must be
                // open, canRisk must be set, and the holding must cover the multiplier's cost.
                if (multi == 0)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 151), null, 0, true);
                    return;
                }
                //还没开始或者已经完成所有挑战则提示
                if (canStart)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 150), null, 0, true);
                    return;
                }
                if (!canRisk)
                {
                    return;
                }

                if (!CheckCanRisk())
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), "TimeLimitActPage", CloverUtils.Go2Charge);
                    return;
                }
                NetManager.getInstance().DoFuryMarchRisk(multi, 0);
                // Called right after the request with the multiplier's cost, without waiting for
                // the server's reply.
                CloverUtils.PurchasDiamond(PurchaseWay.FuryMarch, Singleton<QuestManager>.GetInstance().marchMultiCost[multi], 1, "");
                return;
            }
            // 发起对赌挑战
            if ("Middle" == go.name)
            {
                if (multi == 0)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 151), null, 0, true);
                    return;
                }
                //还没开始或者已经完成所有挑战则提示
                if (canStart)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 150), null, 0, true);
                    return;
                }
                if (!canRisk)
                {
                    return;
                }

                if (!CheckCanRisk())
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), "TimeLimitActPage", CloverUtils.Go2Charge);
                    return;
                }
                NetManager.getInstance().DoFuryMarchRisk(multi, 1);
                CloverUtils.PurchasDiamond(PurchaseWay.FuryMarch, Singleton<QuestManager>.GetInstance().marchMultiCost[multi], 1, "");
                return;
            }
            // 发起对赌挑战
            if ("Right" == go.name)
            {
                if (multi == 0)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 151), null, 0, true);
                    return;
                }
                //还没开始或者已经完成所有挑战则提示
                if (canStart)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 150), null, 0, true);
                    return;
                }
                if (!canRisk)
                {
                    return;
                }

                if (!CheckCanRisk())
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), "TimeLimitActPage", CloverUtils.Go2Charge);
                    return;
                }
                NetManager.getInstance().DoFuryMarchRisk(multi, 2);
                CloverUtils.PurchasDiamond(PurchaseWay.FuryMarch, Singleton<QuestManager>.GetInstance().marchMultiCost[multi], 1, "");
                return;
            }
            // 领取急行军奖励
            if ("Get" == go.name)
            {
                if (canStart)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 150), null, 0, true);
                    return;
                }
                // Only sends the request; no local state changes here.
                NetManager.getInstance().GetFuryMarchReward();
                return;
            }
            // 设置挑战倍率的点击
            if ("SetMulti" == go.name)
            {
                if (canStart)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 150), null, 0, true);
                    return;
                }
                // The multiplier panel opens only while a challenge is open.
                multiChoice.SetActive(true);
                return;
            }
            // 隐藏倍率选择框
            if ("Collider4MultiChoice" == go.name)
            {
                // The collider behind the panel closes it without changing multi.
                multiChoice.SetActive(false);
            }
        }

        /// <summary>
        /// The owner must call this every frame. SetResult runs after UpdateMove in the same frame,
        /// so the stop check sees the slot just lit.
        /// </summary>
        public void Update()
        {
            if (!bOnWork)
            {
                return;
            }
            UpdateEndTimeText();
            if (bStart)
            {
                UpdateMove();
            }
            if (bSetResult)
            {
                //为了自己的循环控制方便，需要处于延迟更新调用
                SetResult();
            }
        }
    }
}
