/*
 * Shows the consecutive-day charge rewards: one row per day, a stage reward with a preview troop,
 * and a countdown. The constructor caches three strings. Init binds the page and must run before
 * Refresh, ActiveSelf or Update, which use uiPage unchecked. Refresh first rebuilds the day rows,
 * and that rebuild recounts LTActivityData.chargedDay from each row's state. It then compares the
 * count with the current stage's required days to set the labels and the claim button. OnClick
 * either claims the stage reward, when enough days are counted, or opens a shared TroopShowPage
 * for the preview troop.
 */
using BaseDef;
using System;
using System.Collections.Generic;

namespace CalriVex
{
    /// <summary>
    /// 充值返利界面
    /// </summary>
    public class ChargeReturnPage
    {
        private UnityEngine.GameObject uiPage; //本界面预制件
        private UnityEngine.Transform troopIcon; //部队图标
        private UIGrid itemGrid; //物品表格的引用
        private UILabel endingTime; //时间文字
        private UILabel needChargeDay; //今日还需充值天数
        private UILabel totalNeedDay; //总共需要充值N天
        private UnityEngine.GameObject getFinal; //领取阶段奖励按钮

        /// <summary>
        /// Built by Refresh from the first troop-type stage reward; handed to TroopShowPage only
        /// when that page is first created.
        /// </summary>
        private TroopSelf rewardTroop; //奖励的连续充值部队
        /// <summary>
        /// Created lazily on the first troop-icon click and reused afterwards.
        /// </summary>
        private TroopShowPage tsPage; //部队界面的复用

        #region 字符串的复用
        /// <summary>
        /// Used as a format string taking the day number written in Chinese numerals by
        /// ArabicNo2ChineseNo.
        /// </summary>
        private string dayNumBase;
        /// <summary>
        /// Label text for rows that still need charging (BEFORE and NEXT states).
        /// </summary>
        private string chongzhi;
        /// <summary>
        /// Label text for rows whose reward can be claimed (NOT state).
        /// </summary>
        private string lingqu;
        #endregion
        /// <summary>
        /// 初始化
        /// </summary>
        public ChargeReturnPage()
        {
            dayNumBase = StringUtil.GetInstance().GetString(14, 1302);
            chongzhi = StringUtil.GetInstance().GetString(14, 1303);
            lingqu = StringUtil.GetInstance().GetString(14, 1304);
        }
        /// <summary>
        /// 获取界面引用
        /// </summary>
        /// <param name="root"></param>
        public void Init(UnityEngine.GameObject root)
        {
            this.uiPage = root;
            itemGrid = uiPage.transform.Find("ItemList/Grid").GetComponent<UIGrid>();
            troopIcon = uiPage.transform.Find("TroopIcon");
            endingTime = uiPage.transform.Find("EndTime").GetComponent<UILabel>();
            needChargeDay = uiPage.transform.Find("NeedDay").GetComponent<UILabel>();
            totalNeedDay = uiPage.transform.Find("TotalNeed").GetComponent<UILabel>();
            getFinal = uiPage.transform.Find("GetFinal").gameObject;
            // Clicks go to OnClick, which recognises this button only by its name "GetFinal".
            UIEventListener.Get(getFinal).onClick = OnClick;
        }

        /// <summary>
        /// 刷新界面物品数据
        /// </summary>
        public void Refresh()
        {
            // Must run before the calculation below: it zeroes chargedDay and recounts it from the
            // row states.
            RefreshItemGrid();

            ushort iChargedDay = Singleton<LTActivityData>.GetInstance().chargedDay;
            ChargeSectionReward sectionReward = Singleton<LTActivityData>.GetInstance().GetNowNeedChargeSectionReward();
            if (null == sectionReward)
            {
                UnityEngine.Debug.LogError("额。。。阶段奖励配置解码出现错误");
                return;
            }

            //刷新左下角总共需要充值数量的数据
            totalNeedDay.text = string.Format(StringUtil.GetInstance().GetString(14, 1301), sectionReward.section_Day);
            // Example: section_Day 5 with 3 counted days leaves 2; with 6 counted days the -1 is
            // clamped to 0.
            int iNeedDay = sectionReward.section_Day - iChargedDay;
            if (iNeedDay < 0) iNeedDay = 0;
            needChargeDay.text = string.Format(StringUtil.GetInstance().GetString(14, 1300), iNeedDay);

            // The background sprite name depends only on whether any days remain.
            if (iNeedDay <= 0) getFinal.transform.Find("Background").GetComponent<UISprite>().spriteName = "102"; //加亮
            else getFinal.transform.Find("Background").GetComponent<UISprite>().spriteName = "103"; //更暗

            //展示阶段奖励第一件部队
            Goods good = null;
            bool hasGet = false;
            // Scans for the first goods of bType 9 and stops at it whether or not its ArmyData is
            // found. The army ID is lValue1 of the GAP_SKILLID attribute, cast to ushort.
            for (int i = 0, iCount = sectionReward.sectionRewardList.Count; i < iCount; ++i)
            {
                good = Singleton<GoodsReader>.GetInstance().FindGoods(sectionReward.sectionRewardList[i].nGoodsID);
                if (null != good && good.bType == 9)
                {
                    // The preview troop has an empty Guid and only the base stats copied from
                    // ArmyData.
                    TroopSelf troop = new TroopSelf(Guid.Empty);
                    ArmyData datArmy = Singleton<ArmyDataReader>.GetInstance().GetArmyData((ushort)good.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_SKILLID).lValue1);
                    if (null == datArmy)
                    {
                        UnityEngine.Debug.LogError("获取部队" + good.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_SKILLID).lValue1 + "的ArmyData失败");
                        break;
                    }
                    troop.tagTPty.XD = datArmy.XD;
                    troop.tagTPty.wLevel = datArmy.wLevel;
                    troop.tagTPty.wType = datArmy.wType;
                    troop.tagTFPty.dwAtk = datArmy.dwBaseAtk;
                    troop.tagTFPty.dwDef = datArmy.dwBaseDef;
                    troop.tagTFPty.dwMaxHp = datArmy.dwBaseHp;
                    troop.tagTPty.wArmyID = datArmy.wArmyID;
                    troop.armyData = datArmy;

                    this.rewardTroop = troop;
                    CloverUtils.FillTroopUIData(troopIcon, troop);
                    // The icon shares OnClick, which matches it by the name "TroopIcon".
                    UIEventListener.Get(troopIcon.gameObject).onClick = OnClick;
                    hasGet = true;
                    break;
                }
            }
            // Also reached when a bType 9 entry exists but its ArmyData is missing, since that
            // path breaks before hasGet is set.
            if (!hasGet)
            {
                UnityEngine.Debug.LogError("居然连续充值送的阶段奖励里一个部队ID都不配置，代码罢工不填了！");
            }
        }

        /// <summary>
        /// 刷新多日充值奖励物品数据
        /// </summary>
        private void RefreshItemGrid()
        {
            Dictionary<ushort, ChargeDayReward> data = Singleton<LTActivityData>.GetInstance().dicChargeReward;
            // chargedDay ends up as the number of rows in the NOT or GOT state. Example: rows GOT,
            // NOT, MISS, NEXT give 2.
            Singleton<LTActivityData>.GetInstance().chargedDay = 0;//先置0用于计算已经充值了多少天
            int index = 0;
            UnityEngine.GameObject line;
            foreach (ChargeDayReward line_data in data.Values)
            {
                line = null;
                if (index < itemGrid.transform.childCount)  //如果表中已有行的存在，则直接修改数据
                {
                    line = itemGrid.transform.GetChild(index).gameObject;
                }
                else  //否则，实例化一个
                {
                    line = ResourcesManager.GetInstance().Load("UI/Activity/ChargeReturnItem") as UnityEngine.GameObject;
                    line = NGUITools.AddChild(itemGrid.gameObject, line);
                }
                // The row name is the day number; OnGetDayReward parses it with ushort.Parse from
                // the charge button's parent.
                line.name = line_data.day.ToString();
                FillSingleLine(line, line_data);
                ++index;
            }

            //把多余的销毁了
            for (int i = data.Count; i < itemGrid.transform.childCount; ++i)
            {
                // Destroy is deferred to the end of the frame, so the loop's childCount and
                // indexes stay stable.
                UnityEngine.GameObject.Destroy(itemGrid.transform.GetChild(i).gameObject);
            }
            //    重新做一下排序
            itemGrid.repositionNow = true;
        }

        /// <summary>
        /// 按照多日充值数据覆盖物品数据
        /// </summary>
        /// <param name="line">物品UI物体</param>
        /// <param name="cdrInfo">多日充值数据</param>
        private void FillSingleLine(UnityEngine.GameObject line, ChargeDayReward cdrInfo)
        {
            UnityEngine.Transform itemTrans = line.transform.Find("Item");
            if (null == itemTrans)
            {
                UnityEngine.Debug.LogError("UI出错！" + line.name + "下面没有Item物体组！");
                return;
            }
            // All icons are hidden first so a reused row does not keep icons from a longer reward
            // list.
            for (int i = 0, iChildCount = itemTrans.childCount; i < iChildCount; ++i)
            {
                itemTrans.GetChild(i).gameObject.SetActive(false);
            }
            int i2 = 0;
            int j = 0;
            int iCount = cdrInfo.rewardList.Count;
            // j counts only known goods, and icons are found by name "Icon1", "Icon2" and so on.
            // Unknown goods are skipped, and an icon name the row lacks is passed over by the null
            // check.
            for (i2 = 0; i2 < iCount; ++i2, ++j)
            {
                Goods good = Singleton<GoodsReader>.GetInstance().FindGoods(cdrInfo.rewardList[i2].nGoodsID);
                if (null == good)
                {
                    UnityEngine.Debug.LogError("配置里面物品ID为" + cdrInfo.rewardList[i2].nGoodsID + "的物品客户端没有找到！位置：连续充值送的第" + cdrInfo.day + "天的配置");
                    j--; continue;
                }
                UnityEngine.Transform item = itemTrans.Find("Icon" + (j + 1));
                if (null != item)
                {
                    item.gameObject.SetActive(true);
                    item.GetComponent<UISprite>().spriteName = good.strImage;
                    item.GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(cdrInfo.rewardList[i2].nCount);
                    // Here the count label's object name carries the goods dwIndex.
                    item.GetChild(0).name = good.dwIndex.ToString();
                    UIEventListener.Get(item.gameObject).onClick = CloverUtils.OnClick4Item;
                }
            }

            line.transform.Find("DayNum").GetComponent<UILabel>().text = string.Format(dayNumBase, CloverUtils.ArabicNo2ChineseNo(cdrInfo.day));
            UnityEngine.GameObject charge = line.transform.Find("Charge").gameObject;
            UISprite passed = line.transform.Find("Pass").GetComponent<UISprite>();


            // The handler is cleared because rows are reused; only the NEXT and NOT states attach
            // a new one.
            UIEventListener.Get(charge).onClick = null;


            // BEFORE and NEXT show the charge label, and only NEXT is clickable, opening the
            // charge page. NOT shows the claim label, is clickable, and counts as a charged day.
            // GOT hides the button, shows the pass sprite and also counts. MISS shows the pass
            // sprite with another name and does not count.
            switch (cdrInfo.state)
            {
                case ChargeDayReward.DayRewardState.BEFORE:
                    charge.SetActive(true);
                    passed.gameObject.SetActive(false);
                    charge.transform.Find("Label").GetComponent<UILabel>().text = chongzhi;
                    charge.transform.Find("Background").GetComponent<UISprite>().spriteName = "105";
                    break;

                case ChargeDayReward.DayRewardState.NEXT:
                    charge.SetActive(true);
                    passed.gameObject.SetActive(false);
                    charge.transform.Find("Label").GetComponent<UILabel>().text = chongzhi;
                    charge.transform.Find("Background").GetComponent<UISprite>().spriteName = "104";
                    UIEventListener.Get(charge).onClick = OnItemChargeClick;
                    break;

                case ChargeDayReward.DayRewardState.NOT:
                    charge.SetActive(true);
                    passed.gameObject.SetActive(false);
                    charge.transform.Find("Background").GetComponent<UISprite>().spriteName = "104";
                    charge.transform.Find("Label").GetComponent<UILabel>().text = lingqu;
                    UIEventListener.Get(charge).onClick = OnGetDayReward;

                    Singleton<LTActivityData>.GetInstance().chargedDay += 1;//充值了一天
                    break;

                case ChargeDayReward.DayRewardState.GOT:
                    charge.SetActive(false);
                    passed.gameObject.SetActive(true);
                    passed.spriteName = "100";
                    passed.MakePixelPerfect();

                    Singleton<LTActivityData>.GetInstance().chargedDay += 1;//充值了一天
                    break;

                case ChargeDayReward.DayRewardState.MISS:
                    charge.SetActive(false);
                    passed.gameObject.SetActive(true);
                    passed.spriteName = "101";
                    passed.MakePixelPerfect();
                    break;
            }
        }

        /// <summary>
        /// 刷新时间显示
        /// </summary>
        private void UpdateEndingTime()
        {
            // Same countdown format as the ranking page, measured against ChargeReward_EndingTime.
            System.TimeSpan span = Singleton<LTActivityData>.GetInstance().ChargeReward_EndingTime - Game.GetInstance().GetServerTime();
            string day = StringUtil.GetInstance().GetString(14, 929);
            string hour = StringUtil.GetInstance().GetString(14, 930);
            string min = StringUtil.GetInstance().GetString(14, 931);
            if (span.TotalSeconds > 0)
            {
                endingTime.text = ((span.TotalDays > 0) ? span.Days.ToString("D2") + day : "") + ((span.TotalHours > 0) ? span.Hours.ToString("D2") + hour : "") + span.Minutes.ToString("D2") + min;
            }
            else
            {
                endingTime.text = StringUtil.GetInstance().GetString(14, 1305);
            }
        }

        /// <summary>
        /// 领取某天的每日奖励
        /// </summary>
        /// <param name="go"></param>
        private void OnGetDayReward(UnityEngine.GameObject go)
        {
            // go is the row's "Charge" button, so its parent's name is the day number set in
            // RefreshItemGrid.
            NetManager.getInstance().GiveReChargeDailyReward(ushort.Parse(go.transform.parent.name));
        }

        /// <summary>
        /// 跳去充值
        /// </summary>
        /// <param name="go"></param>
        private void OnItemChargeClick(UnityEngine.GameObject go)
        {
            IWantChargeNow();
        }

        /// <summary>
        /// 跳去充值
        /// </summary>
        private void IWantChargeNow()
        {
            CloverUtils.Go2Charge("TimeLimitActPage");
        }

        /// <summary>
        /// 事件监听
        /// </summary>
        /// <param name="go"></param>
        private void OnClick(UnityEngine.GameObject go)
        {
            if ("GetFinal" == go.name) //领取阶段奖励
            {
                ChargeSectionReward sectionReward = Singleton<LTActivityData>.GetInstance().GetNowNeedChargeSectionReward();
                if (null == sectionReward)
                {
                    UnityEngine.Debug.LogError("额。。。阶段奖励配置解码出现错误");
                    return;
                }
                // Compares against the chargedDay counted by the last Refresh. When too few days
                // are counted, HasChargedToday picks between a message box offering to charge and
                // a short tip.
                if (Singleton<LTActivityData>.GetInstance().chargedDay < sectionReward.section_Day)
                {
                    if (Singleton<LTActivityData>.GetInstance().HasChargedToday())//判断今天有没有充值
                    {
                        string str = StringUtil.GetInstance().GetString(11, 500);
                        CloverUtils.OpenMessageBox(str, BaseDef.MSGBOX_TYPE.NORMAL, IWantChargeNow, null);
                    }
                    else
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 501), null, 0, true, 0.8f);
                    }
                }
                else
                {
                    // Enough days are counted, so the stage reward is requested, identified by its
                    // required day count.
                    NetManager.getInstance().GiveMeReChargeSectionReward(sectionReward.section_Day);
                }
            }
            else if ("TroopIcon" == go.name) //展示部队
            {
                // The activity page two levels above this page is hidden while the troop view is
                // open, and the troop view keeps a reference to it.
                UnityEngine.GameObject ltActPage = uiPage.transform.parent.parent.gameObject;
                if (null == tsPage)
                {
                    tsPage = UIFactory.Creator<TroopShowPage>("UI/TroopPackage/", "TroopShowPage", true, true, false);
                    tsPage.HideButton();
                    tsPage.ltActPage = ltActPage;
                    // UpdateView runs only when tsPage is first created, and only if Refresh has
                    // already built a troop; later clicks just show the existing view.
                    if (null != rewardTroop)
                    {
                        tsPage.UpdateView(rewardTroop);
                    }
                }
                tsPage.gameObject.SetActive(true);
                ltActPage.SetActive(false);
            }
        }

        public bool ActiveSelf()
        {
            return uiPage.activeSelf;
        }

        /// <summary>
        /// Call this every frame. There is no null check, so Init must already have run.
        /// </summary>
        public void Update()
        {
            if (uiPage.activeSelf)
            {
                UpdateEndingTime();
            }
        }
    }
}
