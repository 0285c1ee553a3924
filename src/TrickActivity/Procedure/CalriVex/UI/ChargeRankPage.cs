/*
 * Shows the charge ranking list, the player's own rank, the first-place rewards and a countdown to
 * the ranking's end. The page prefab is loaded lazily under the "BG_Right" child of parent on the
 * first SetActive(true). After loading, Init binds the labels, grid and buttons. Each show also
 * requests fresh rank data from the server while the ranking activity is open. Refresh rebuilds
 * the rows from the LTActivityData rank dictionary, reusing, creating or destroying rows as
 * needed. The owner calls Update every frame to keep the countdown text current while the page is
 * visible.
 */
using System;
using System.Collections.Generic;
using BaseDef;

namespace CalriVex
{
    /// <summary>
    /// 充值犒赏团界面呢
    /// </summary>
    public class ChargeRankPage
    {
        /// <summary>
        /// Stays null until the first SetActive(true) or an explicit Init; SetActive and Update
        /// test it before touching the page.
        /// </summary>
        private UnityEngine.GameObject uiPage;     //界面
        /// <summary>
        /// Must be assigned before the first SetActive(true), because the prefab is added under its
        /// "BG_Right" child.
        /// </summary>
        public UnityEngine.GameObject parent;  //父节点
        private UIDataManager textManager;
        private UIGrid playerGrid;  //玩家信息表
        private UnityEngine.Transform firstRewards; //名次前三的奖励物品们
        private UILabel endTime;//排行榜结束时间
        private UILabel rankMe; //我的活动排名
        private UnityEngine.GameObject rankRewardPage;  //排名奖励界面
        /// <summary>
        /// The row whose "Selected" marker is currently on; OnItemClick turns it off before marking
        /// the newly clicked row.
        /// </summary>
        private UnityEngine.GameObject oldItem = null;  //上一次被选中的单元格
        private RankRewardPage rankReward;    //排名奖励界面类
        public ChargeRankPage()
        {
            textManager = new UIDataManager();
            rankReward = new RankRewardPage();
        }
        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <param name="root"></param>
        public void Init(UnityEngine.GameObject root)
        {
            uiPage = root;
            // The root must contain every one of these child paths, or the lookups below have
            // nothing to bind to.
            playerGrid = uiPage.transform.Find("RankList/Grid").GetComponent<UIGrid>();
            firstRewards = uiPage.transform.Find("FirstRewards");
            endTime = uiPage.transform.Find("ChargeRankEndTime").GetComponent<UILabel>();
            rankMe = uiPage.transform.Find("RankMe").GetComponent<UILabel>();
            rankRewardPage = uiPage.transform.Find("RankRewardPage").gameObject;

            // Both buttons share OnClick, which branches on the clicked object's name, so renaming
            // "Charge" or "Reward" in the prefab breaks the dispatch.
            UIEventListener.Get(uiPage.transform.Find("Charge").gameObject).onClick = OnClick;
            UIEventListener.Get(uiPage.transform.Find("Reward").gameObject).onClick = OnClick;
        }

        /// <summary>
        /// 激活/隐藏界面
        /// </summary>
        /// <param name="bShow"></param>
        public void SetActive(bool bShow)
        {
            // The first show loads and builds the page; a hide request before any show returns
            // without creating anything.
            if (null == uiPage)
            {
                if (bShow)
                {
                    UnityEngine.GameObject prefab = ResourcesManager.GetInstance().Load("UI/Activity/ChargeRankPage") as UnityEngine.GameObject;
                    // InitText runs on the loaded prefab before AddChild clones it under BG_Right,
                    // and Init then binds to the clone rather than the asset.
                    textManager.InitText(prefab);
                    prefab = NGUITools.AddChild(parent.transform.Find("BG_Right").gameObject, prefab);
                    Init(prefab);
                }
                else
                {
                    return;
                }
            }
            // Any exception while toggling or sending is caught and logged as a path error instead
            // of propagating to the caller.
            try
            {
                if (null != uiPage)
                {
                    uiPage.SetActive(bShow);
                    if (bShow && Singleton<QuestManager>.GetInstance().IsTagActivityOpen(Activity_Type.Activity_Paihangbang))
                    {
                        // The rank type is stored in UIFactory.cRankPage before the request for
                        // that same type is sent.
                        UIFactory.cRankPage = BaseDef.eRankType.RT_CHARGE;
                        NetManager.getInstance().SendRequestRankMsg(UIFactory.cRankPage);
                    }
                }
            }
            catch
            {
                DebugUtil.GetInstance().Log("UI/Activity/ChargeRankPage 路径错误！");
            }
        }
        /// <summary>
        /// 查看激活状态
        /// </summary>
        public bool ActiveSelf()
        {
            return uiPage.activeSelf;
        }
        /// <summary>
        /// 刷新
        /// </summary>
        public void Refresh()
        {
            //1.刷新排行
            RefreshGrid();
            //2.刷新自己的排名
            rankMe.text = Singleton<DBACostReader>.GetInstance().GetSelfRank(BaseDef.eRankType.RT_CHARGE).ToString();

            //3.刷新第一名的奖励
            //    3.1.禁用所有的奖励显示
            int index = 0;
            // Every reward slot is hidden first, so slots filled by an earlier refresh with more
            // rewards do not stay visible.
            for (index = 0; index < firstRewards.childCount; ++index)
            {
                firstRewards.GetChild(index).gameObject.SetActive(false);
            }
            //    3.2.依次填写数据
            List<tagDropGoods> goods = Singleton<LTActivityData>.GetInstance().GetChargeRankFirstRewards();
            if (null == goods)
            {
                UnityEngine.Debug.LogError("获取充值排行榜第一名奖励失败，程序逻辑出现错误！");
                return;
            }
            // i walks the reward list and j is the slot name, advanced only for goods the client
            // knows. Example: for IDs [A, unknown, C], A fills slot "0" and C fills slot "1".
            int i = 0;
            int j = 0;
            int iCount = goods.Count;
            for (i = 0; i < iCount; ++i, ++j)
            {
                Goods good = Singleton<GoodsReader>.GetInstance().FindGoods(goods[i].nGoodsID);
                if (null == good)
                {
                    UnityEngine.Debug.LogError("收到的配置中物品ID为" + goods[i].nGoodsID + "的物品客户端没有找到！位置：充值排行榜第一名的奖励。");
                    j--; continue;
                }
                UnityEngine.Transform item = firstRewards.Find(j.ToString());
                item.gameObject.SetActive(true);
                item.GetComponent<UISprite>().spriteName = good.strImage;
                item.GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(goods[i].nCount);
                // The count label's object name carries the goods ID as text.
                item.GetChild(0).name = goods[i].nGoodsID.ToString();
                UIEventListener.Get(item.gameObject).onClick = CloverUtils.OnClick4Item;
            }
        }
        /// <summary>
        /// Rows are matched to dictionary values by position in enumeration order. Missing rows are
        /// instantiated, and surplus rows are destroyed afterwards.
        /// </summary>
        private void RefreshGrid()
        {
            Dictionary<ushort, tagRankInfo> data = Singleton<LTActivityData>.GetInstance().GetChargeRankDic();
            int index = 0;
            UnityEngine.GameObject line;
            foreach (tagRankInfo playerInfo in data.Values)
            {
                line = null;
                if (index < playerGrid.transform.childCount)  //如果排行表中已有行的存在，则直接修改数据
                {
                    line = playerGrid.transform.GetChild(index).gameObject;
                }
                else  //否则，实例化一个
                {
                    line = ResourcesManager.GetInstance().Load("UI/Activity/ChargeRankItem") as UnityEngine.GameObject;
                    textManager.InitText(line);
                    line = NGUITools.AddChild(playerGrid.gameObject, line);
                }
                // The row name holds the player's Guid; OnPlayerClick parses it back from the head
                // icon's parent.
                line.name = playerInfo.guid.ToString();
                FillSingleLine(line, playerInfo);
                ++index;
            }

            //把多余的销毁了
            for (int i = data.Count; i < playerGrid.transform.childCount; ++i)
            {
                // Unity's Destroy is deferred to the end of the frame, so childCount does not
                // shrink during this loop and the indexes stay valid.
                UnityEngine.GameObject.Destroy(playerGrid.transform.GetChild(i).gameObject);
            }
            //    重新做一下排序
            playerGrid.repositionNow = true;
        }
        private void FillSingleLine(UnityEngine.GameObject line, tagRankInfo playerInfo)
        {
            line.transform.Find("Name").GetComponent<UILabel>().text = playerInfo.strPlayerName;
            line.transform.Find("Vip").GetComponent<UISprite>().spriteName = playerInfo.nParam.ToString();
            line.transform.Find("MoneyCount").GetComponent<UILabel>().text = playerInfo.nParam1.ToString();
            line.transform.Find("Fight").GetComponent<UILabel>().text = playerInfo.nParam2.ToString();

            line.transform.Find("Head").GetComponent<UISprite>().spriteName = Singleton<MilitaryrankReader>.GetInstance().
                GetPlayerHeadIconSquare(playerInfo.wMilitaryRank, playerInfo.cSex);
            UIEventListener.Get(line.transform.Find("Head").gameObject).onClick = OnPlayerClick;

            UnityEngine.Transform rank = line.transform.Find("Rank");
            SetRankSprite(rank, playerInfo.nRank);
            // The marker is set on both branches because rows are reused and may have belonged to
            // another player before.
            if (playerInfo.guid == Game.GetInstance().mainShape.ID)
            {
                line.transform.Find("Self").gameObject.SetActive(true);
            }
            else
            {
                line.transform.Find("Self").gameObject.SetActive(false);
            }

            UIEventListener.Get(line).onClick = OnItemClick;
        }
        /// <summary>
        /// Ranks 1 to 3 get a sprite and empty text; any other rank clears the sprite and shows
        /// text, e.g. rank 7 gives "No.7".
        /// </summary>
        private void SetRankSprite(UnityEngine.Transform label, ushort rank)
        {
            UILabel text = label.GetComponent<UILabel>();
            UISprite sprite = label.GetChild(0).GetComponent<UISprite>();
            switch (rank)
            {
                case 1:
                    text.text = "";
                    sprite.spriteName = "100";
                    break;
                case 2:
                    text.text = "";
                    sprite.spriteName = "101";
                    break;
                case 3:
                    text.text = "";
                    sprite.spriteName = "102";
                    break;
                default:
                    text.text = "No." + rank.ToString();
                    sprite.spriteName = "";
                    break;
            }
        }

        /// <summary>
        /// Builds two-digit day, hour and minute parts from the server-time span. Example: 1 day 3
        /// hours 5 minutes gives "01"+day+"03"+hour+"05"+min. A non-positive span shows a fixed
        /// string instead.
        /// </summary>
        private void UpdateEndtimeText()
        {
            System.TimeSpan span = Singleton<LTActivityData>.GetInstance().ChargeRank_EndingTime - Game.GetInstance().GetServerTime();
            string day = StringUtil.GetInstance().GetString(14, 929);
            string hour = StringUtil.GetInstance().GetString(14, 930);
            string min = StringUtil.GetInstance().GetString(14, 931);
            if (span.TotalSeconds > 0)
            {
                endTime.text = ((span.TotalDays > 0) ? span.Days.ToString("D2") + day : "") + ((span.TotalHours > 0) ? span.Hours.ToString("D2") + hour : "") + span.Minutes.ToString("D2") + min;
            }
            else
            {
                endTime.text = StringUtil.GetInstance().GetString(14, 1305);
            }
        }

        private void OnPlayerClick(UnityEngine.GameObject go)
        {
            // go is the row's "Head" object, so its parent's name is the Guid set in RefreshGrid;
            // clicking one's own head does nothing.
            Guid playerGuid = new Guid(go.transform.parent.name);
            if (playerGuid == Game.GetInstance().mainShape.ID)
            {
                return;
            }
            tagRankInfo dat = Singleton<LTActivityData>.GetInstance().GetTagPlayerInfoByGuid(playerGuid);
            if (null == dat)
            {
                UnityEngine.Debug.LogError("没有找到Guid为" + playerGuid + "的充值排行榜玩家数据！");
                return;
            }
            string spriteName = go.GetComponent<UISprite>().spriteName;
            tagPlayerInfo playerInfo = new tagPlayerInfo();
            playerInfo.cSex = dat.cSex;
            playerInfo.nMilitaryRank = dat.wMilitaryRank;
            playerInfo.strName = dat.strPlayerName;
            // The friendliness value is always passed as 0 here.
            uint nFriendLinessDay = 0;
            Singleton<PVPDataReader>.GetInstance().AddPlayerInfo(playerGuid, playerInfo, nFriendLinessDay, spriteName);
        }
        private void OnItemClick(UnityEngine.GameObject go)
        {
            if (null != oldItem)
            {
                oldItem.transform.Find("Selected").gameObject.SetActive(false);
            }
            go.transform.Find("Selected").gameObject.SetActive(true);
            oldItem = go;
        }
        private void OnClick(UnityEngine.GameObject go)
        {
            if ("Charge" == go.name)
            {
                CloverUtils.Go2Charge("TimeLimitActPage");
            }
            else if ("Reward" == go.name)
            {
                // Opens the reward page for the charge ranking with 0 as the third argument.
                rankReward.Init(rankRewardPage, BaseDef.eRankType.RT_CHARGE, 0);
            }
        }
        /// <summary>
        /// Safe to call every frame before the first show, because of the null check.
        /// </summary>
        public void Update()
        {
            if (null != uiPage && uiPage.activeSelf)
            {
                UpdateEndtimeText();
            }
        }
    }
}
