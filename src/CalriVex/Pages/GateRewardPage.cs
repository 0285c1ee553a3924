/*
 * Builds one line per star tier from GateRewardReader and shows each tier's reward items. A tier's
 * Get button is enabled only when the gate's max stars reach its threshold and the tier isn't
 * already claimed. The claimed state comes from bits of GT4's wIsGot, matched to tiers by their
 * position in the enumeration. Get sends the tier's star key, read back from the line name, to the
 * server. On Close, the page asks the gate and activity pages, if they are open, to recompute
 * their reward notices.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 关卡星级奖励界面：每档星数的奖励，达到星数可领取
    /// </summary>
    public class GateRewardPage : UIPage
    {
        private UIGrid grid;

        public override void InitPage()
        {
            data.InitDM(gameObject);

            grid = data.GetUIElem<UIGrid>("Grid");
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;

            UpdateView();
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        //第i档奖励是否领过记在wIsGot的第i位
        public void UpdateView()
        {
            ushort totalStar = Singleton<QuestManager>.GetInstance().stGate.nMaxStar;
            ushort got = Singleton<GT4>.GetInstance().wIsGot;
            data.GetUIElem<UILabel>("StarNum").text = totalStar.ToString();

            int i = 0;
            // Lines are reused by position. i counts tiers in enumeration order and also picks the
            // claimed bit.
            foreach (KeyValuePair<ushort, List<RewardData>> reward in Singleton<GateRewardReader>.GetInstance().GetRewardData())
            {
                GameObject line = null;
                if (i < grid.transform.childCount)
                {
                    line = grid.transform.GetChild(i).gameObject;
                }
                else
                {
                    line = ResourcesManager.GetInstance().Load("UI/Activity/RewardLine") as GameObject;
                    line = NGUITools.AddChild(grid.gameObject, line);
                }
                line.name = reward.Key.ToString();
                line.transform.Find("Star").GetComponent<UILabel>().text = reward.Key.ToString();

                Transform items = line.transform.Find("Items");
                // Item slots are found by the names I0, I1 and so on. A goods ID that GoodsReader
                // can't find hides its slot.
                for (int j = 0; j < reward.Value.Count; j++)
                {
                    Transform item = items.Find("I" + j);
                    Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(reward.Value[j].goodsID);
                    item.gameObject.SetActive(goods != null);
                    if (goods != null)
                    {
                        item.Find("Icon").GetComponent<UISprite>().spriteName = goods.strImage;
                        item.Find("Icon").GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(reward.Value[j].count);
                        item.Find("Icon").GetChild(0).gameObject.name = goods.dwIndex.ToString();
                        UIEventListener.Get(item.Find("Icon").gameObject).onClick = CloverUtils.OnClick4Item;
                    }
                }
                // Slots beyond this tier's reward count are hidden, so a reused line doesn't keep
                // items from a longer tier.
                for (int j = reward.Value.Count; j < items.childCount; j++)
                {
                    items.GetChild(j).gameObject.SetActive(false);
                }

                // For example, wIsGot = 5 (binary 101) marks tiers 0 and 2 as claimed, so tier 1
                // with key 20 and 25 max stars shows Get.
                bool bGot = (got & (1 << i)) != 0;
                GameObject get = line.transform.Find("Get").gameObject;
                get.SetActive(!bGot && totalStar >= reward.Key);
                line.transform.Find("Got").gameObject.SetActive(bGot);
                UIEventListener.Get(get).onClick = OnGet;
                i++;
            }
            grid.repositionNow = true;
        }

        private void OnGet(GameObject go)
        {
            // The button's parent is the line, whose name is the tier's star key.
            NetManager.getInstance().SendGetRewardData(ushort.Parse(go.transform.parent.name));
        }

        private void OnClick(GameObject go)
        {
            if ("Close" == go.name)
            {
                DestroyPage();

                //打开者的奖励提示
                GameObject page = CloverUtils.GetUIObjByName("GatePage");
                // Unity's object truth test skips pages that aren't open.
                if (page)
                {
                    page.GetComponent<GatePage>().StarRewardJudge();
                }
                page = CloverUtils.GetUIObjByName("ActivityPage");
                if (page)
                {
                    page.GetComponent<ActivityPage>().SetRewardNotice(Singleton<GateRewardReader>.GetInstance().CanGetReward());
                }
            }
        }
    }
}
