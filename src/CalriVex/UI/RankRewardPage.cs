/*
 * Builds and runs a ranking-reward panel: Init locates the panel's child widgets, wires click
 * handlers, shows the panel and, for reward type 0 or 1, selects the Day or Week tab. Selecting a
 * tab through OnClick sets rewardType, rebuilds the grid from RankRewardDataReader for the current
 * rank type and reward type, then swaps the tab highlight. The grid keeps existing row objects and
 * only instantiates or destroys rows to match the reward count. Each row's reward icons are filled
 * in order, skipping goods the client cannot resolve.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    public class RankRewardPage
    {
        List<RankRewardData> list;
        GameObject close;
        GameObject dayReward;
        GameObject weekReward;
        GameObject uiPage;
        UIGrid grid;
        UIScrollBar scrollBar;
        UIDataManager textManager;
        Color white = Color.white;
        Color brown = new Color(0.2901961f, 0.12941177f, 0.09803922f);
        string selected = "78";
        string unSelected = "77";

        /// <summary>
        /// Rank type and reward type (0 = day, 1 = week) together select the reward list to
        /// display.
        /// </summary>
        BaseDef.eRankType curType;
        byte rewardType;

        public RankRewardPage()
        {
            list = new List<RankRewardData>();
            textManager = new UIDataManager();
        }

        public void Init(GameObject rankReward, BaseDef.eRankType rankType, byte rType)
        {
            uiPage = rankReward;
            textManager.InitText(uiPage);
            curType = rankType;
            rewardType = rType;

            grid = uiPage.transform.Find("RewardList/Grid").GetComponent<UIGrid>();
            scrollBar = uiPage.transform.Find("ScrollBar").GetComponent<UIScrollBar>();
            // The scrollbar foreground is hidden whenever the panel is initialised.
            scrollBar.gameObject.transform.Find("Foreground").gameObject.SetActive(false);

            close = uiPage.transform.Find("Close").gameObject;
            dayReward = uiPage.transform.Find("Day").gameObject;
            weekReward = uiPage.transform.Find("Week").gameObject;
            // Only the RT_ASYNPK ranking shows the Day and Week tabs. For other rank types the
            // tabs stay hidden and get no click handler, but they can still be passed to OnClick
            // below.
            if (BaseDef.eRankType.RT_ASYNPK == rankType)
            {
                dayReward.SetActive(true);
                weekReward.SetActive(true);
                UIEventListener.Get(dayReward).onClick = OnClick;
                UIEventListener.Get(weekReward).onClick = OnClick;
            }
            else
            {
                dayReward.SetActive(false);
                weekReward.SetActive(false);
            }

            UIEventListener.Get(close).onClick = OnClick;
            uiPage.SetActive(true);

            // Any rType other than 0 or 1 leaves the grid with its existing rows, because
            // UpdateGrid is reached only through OnClick.
            if (0 == rewardType)
            {
                OnClick(dayReward);
            }
            else if (1 == rewardType)
            {
                OnClick(weekReward);
            }
        }

        void UpdateGrid()
        {
            list = Singleton<RankRewardDataReader>.GetInstance().GetRewardItemList(curType, rewardType);

            // With no configuration for this combination, an error is logged, the panel is hidden
            // and the grid is left unchanged.
            if (null == list)
            {
                Debug.LogError("没有找到配置为" + curType + "，奖励类型为" + (0 == rewardType ? "日" : "周") + "奖励的配置！");
                uiPage.SetActive(false);
                return;
            }

            for (int i = 0; i < list.Count; i++)
            {
                GameObject line = null;
                // Existing rows are reused by index, and a new row is instantiated from the prefab
                // only when the list is longer than the grid.
                if (i < grid.transform.childCount)
                {
                    line = grid.transform.GetChild(i).gameObject;
                }
                else
                {
                    line = ResourcesManager.GetInstance().Load("UI/Rank/ItemLine_Rank") as GameObject;
                    line = NGUITools.AddChild(grid.transform.gameObject, line);
                }

                line.name = i.ToString();
                FillSingleItem(line, list[i]);
            }

            // GameObject.Destroy takes effect after the current frame, so childCount does not drop
            // during this loop and the indices stay valid.
            for (int i = list.Count; i < grid.transform.childCount; i++)
            {
                GameObject.Destroy(grid.transform.GetChild(i).gameObject);
            }

            // The grid is repositioned and the scroll view and scrollbar are reset to the top,
            // because the rows have changed.
            grid.repositionNow = true;
            grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();

            scrollBar.value = 0f;
        }

        void FillSingleItem(GameObject line, RankRewardData data)
        {
            UILabel rank = line.transform.Find("Rank").gameObject.GetComponent<UILabel>();
            rank.text = data.rankArea;

            GameObject rewardsRoot = line.transform.Find("Items").gameObject;
            // offset counts the skipped rewards, so every resolved reward fills the next free
            // slot. For rewards [A, missing, C], A goes to I0, offset becomes -1, and C goes to I1
            // instead of I2.
            int offset = 0;
            int i;
            for (i = 0; i < data.rewardList.Count; i++)
            {
                Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(data.rewardList[i].nGoodsID);
                if (null == goods)
                {
                    --offset;
                    Debug.LogError("配置出错！客户端没有GoodsID为" + data.rewardList[i].nGoodsID + "的物品！");
                    continue;
                }

                GameObject item = rewardsRoot.transform.Find("I" + (i + offset)).gameObject;

                if (null == item)
                {
                    Debug.LogError("第" + i + "个奖励无法填充！");
                    continue;
                }

                UISprite image = item.GetComponent<UISprite>();
                UILabel value = image.transform.GetChild(0).GetComponent<UILabel>();

                // The first child is renamed to the goods ID, and the shared item-click handler is
                // attached to the icon.
                item.transform.GetChild(0).name = data.rewardList[i].nGoodsID.ToString();
                image.spriteName = goods.strImage;
                value.text = CloverUtils.FormatShow(data.rewardList[i].nCount);

                UIEventListener.Get(item).onClick = CloverUtils.OnClick4Item;
            }

            // The loop continues from the final i with the same offset and blanks every remaining
            // slot. In the example above, with three rewards, slots from I2 up to the child count
            // are cleared.
            for (; (i + offset) < rewardsRoot.transform.childCount; i++)
            {
                GameObject item = rewardsRoot.transform.Find("I" + (i + offset)).gameObject;
                UISprite image = item.GetComponent<UISprite>();
                UILabel value = item.transform.GetChild(0).GetComponent<UILabel>();

                image.spriteName = "";
                value.text = "";
            }
        }

        /// <summary>
        /// Toggles a tab between its selected look (selected sprite, shifted down, brown label) and
        /// its unselected look (unselected sprite at the origin, white label). Nothing is changed
        /// if the tab lacks either a sprite or a label.
        /// </summary>
        void ShowRewardTypeSelect(GameObject obj, bool bSelect)
        {
            UISprite sprite = obj.GetComponentInChildren<UISprite>();
            UILabel label = obj.GetComponentInChildren<UILabel>();

            if (sprite && label)
            {
                if (bSelect)
                {
                    sprite.spriteName = selected;
                    sprite.MakePixelPerfect();
                    sprite.transform.localPosition = new Vector3(0, -8.7f, 0);
                    label.color = brown;
                }
                else
                {
                    sprite.spriteName = unSelected;
                    sprite.MakePixelPerfect();
                    sprite.transform.localPosition = Vector3.zero;
                    label.color = white;
                }
            }
        }

        /// <summary>
        /// Dispatches on the clicked object's name. Close hides the panel and resets rewardType to
        /// the day type, while Day and Week set the type before rebuilding the grid.
        /// </summary>
        void OnClick(GameObject go)
        {
            if (go.name == "Close")
            {
                uiPage.SetActive(false);
                rewardType = 0;
            }
            else if (go.name == "Day")
            {
                rewardType = 0;
                UpdateGrid();
                ShowRewardTypeSelect(dayReward, true);
                ShowRewardTypeSelect(weekReward, false);
            }
            else if (go.name == "Week")
            {
                rewardType = 1;
                UpdateGrid();
                ShowRewardTypeSelect(dayReward, false);
                ShowRewardTypeSelect(weekReward, true);
            }
        }
    }
}
