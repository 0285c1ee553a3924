/*
 * Shows VIP tier buttons, the selected tier's reward box and prices, and sends a buy request for
 * that tier. Refresh builds buttons for levels 1 up to the player's VIP level plus three, capped
 * by the last key of QuestManager's VIP dictionary. It then selects the player's own level, or
 * level 1. Each button is named with its level, which OnVip parses back and ShowSelect uses to
 * find the button's background. RefreshVip stores the chosen level in nSelectVip, which the Buy
 * branch of OnClick checks before calling SendBuyVip.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    public class VipInfoPage : UIPage
    {
        /// <summary>
        /// Levels of the buttons created so far; ShowSelect walks it to set each button's highlight
        /// sprite.
        /// </summary>
        private List<ushort> listSelect = new List<ushort>();
        private UIGrid grid;
        /// <summary>
        /// VIP level currently shown. It stays 0 until RefreshVip finds a tier, and Buy does
        /// nothing while it is 0.
        /// </summary>
        private ushort nSelectVip;
        /// <summary>
        /// Reactivated by DestroyPage when set.
        /// </summary>
        public GameObject parent;

        public override void InitPage()
        {
            data.InitDM(gameObject);
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Buy")).onClick = OnClick;
            grid = data.GetUIElem<UIGrid>("Grid");

            Refresh();
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(gameObject);
            if (parent != null)
            {
                parent.SetActive(true);
            }
        }

        private void OnClick(GameObject go)
        {
            if (go.name == "Back")
            {
                DestroyPage();
            }else if (go.name == "Buy")
            {
                // Buy returns early, with a tip except in the first case: if the tier is already
                // bought; if the tier is above the player's VIP level; or if the count
                // FindGoodsINResPkg returns for goods 50003 is below the tier's nOffPrice. Only
                // then is the request sent.
                if (nSelectVip > 0)
                {
                    tagVIP tag = Singleton<QuestManager>.GetInstance().FindVip(nSelectVip);
                    if(tag != null && tag.bBuy > 0)// 明明按钮不能点，结果还能起作用
                    {
                        return;
                    }

                    if (Game.GetInstance().mainShape.tagPPty.wVIP < nSelectVip)
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 13), null, 0, true, 0.8f); // "你的VIP等级不够，快去升级"
                        return;
                    }
                    if (Game.GetInstance().mainShape.FindGoodsINResPkg(50003u)
                        < Singleton<QuestManager>.GetInstance().FindVip(nSelectVip).nOffPrice)
                    {
                        Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 181), null, 0, true, 0.8f); // "花蜜点不够"
                        return;
                    }
                    NetManager.getInstance().SendBuyVip(nSelectVip);
                }
            }
        }

        public void Refresh()
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                GameObject.Destroy(grid.transform.GetChild(i).gameObject);
            }

            // A player at VIP 2 with a last key of 10 gets buttons VIP1 to VIP5. VIP 9 would give
            // 12, which is capped to 10. VIP 0 gives VIP1 to VIP3.
            int n = Game.GetInstance().mainShape.tagPPty.wVIP + 3;
            List<ushort> listVip = new List<ushort>(Singleton<QuestManager>.GetInstance().m_dicVip.Keys);
            // The dictionary must hold at least one key here, or indexing Count - 1 throws.
            ushort nMax = listVip[listVip.Count - 1];
            if (n > nMax)
            {
                n = nMax;
            }
            for (ushort i = 1; i <= n; i++)
            {
                GameObject go = ResourcesManager.GetInstance().Load("UI/Vip/VipBtn") as GameObject;
                go = NGUITools.AddChild(grid.transform.gameObject, go);
                // OnVip parses the level number back from this name, and ShowSelect builds its
                // path from it.
                go.name = i.ToString();
                go.transform.Find("Label").GetComponent<UILabel>().text = "VIP" + i;
                listSelect.Add(i);
                UIEventListener.Get(go.gameObject).onClick = OnVip;
            }
            grid.repositionNow = true;
            // A player at VIP 0 starts with tier 1 selected.
            if (Game.GetInstance().mainShape.tagPPty.wVIP > 0)
            {
                RefreshVip(Game.GetInstance().mainShape.tagPPty.wVIP);
            }
            else
            {
                RefreshVip(1);
            }
            
        }

        public void RefreshVip(ushort nVip)
        {
            ShowSelect(nVip);
            // Got and the Buy background are reset first, so a tier without bBuy does not keep the
            // previous tier's bought look. If FindVip returns null, nSelectVip keeps its earlier
            // value.
            data.GetUIObject("Got").SetActive(false);
            data.GetUIObject("Buy").transform.Find("Background").GetComponent<UISprite>().spriteName = "17";
            tagVIP tag = Singleton<QuestManager>.GetInstance().FindVip(nVip);
            if (tag != null)
            {
                nSelectVip = nVip;
                FillBoxItems(tag.boxGoodsList);
                data.GetUIElem<UILabel>("Info").text = tag.strInfo;
                data.GetUIElem<UILabel>("Price").text = tag.nPrice.ToString();
                data.GetUIElem<UILabel>("OffPrice").text = tag.nOffPrice.ToString();
                data.GetUIElem<UILabel>("Price").text = tag.nPrice.ToString();
                if (tag.bBuy > 0)
                {
                    data.GetUIObject("Got").SetActive(true);
                    data.GetUIObject("Buy").transform.Find("Background").GetComponent<UISprite>().spriteName = "35";
                }
            }
        }

        private void FillBoxItems(List<tagVIPBox> list)
        {
            GameObject itemList = data.GetUIObject("Item");
            // All slots are hidden first; only slots named by the box items are shown again.
            for (int i = 0; i < itemList.transform.childCount; i++)
            {
                itemList.transform.GetChild(i).gameObject.SetActive(false);
            }
            for (int i = 0; i < list.Count; i++)
            {
                // place is one-based: place 1 fills slot I0.
                GameObject go = itemList.transform.Find("I" + (list[i].place - 1)).gameObject;
                go.SetActive(true);

                Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(list[i].goodsID);
                // If the goods entry is not found, the slot stays visible with whatever icon and
                // count it already had.
                if (goods != null)
                {
                    go.transform.Find("Icon").GetComponent<UISprite>().spriteName = goods.strImage;
                    go.transform.Find("Icon").GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(list[i].count);
                    // The count label is renamed to the goods index, and clicks on the icon go to
                    // CloverUtils.OnClick4Item.
                    go.transform.Find("Icon").GetChild(0).gameObject.name = goods.dwIndex.ToString();
                    UIEventListener.Get(go.transform.Find("Icon").gameObject).onClick = CloverUtils.OnClick4Item;
                }
            }
        }

        private void OnVip(GameObject go)
        {
            RefreshVip(ushort.Parse(go.name));
        }

        private void ShowSelect(ushort nSelect)
        {
            for (int i = 0; i < listSelect.Count; i++)
            {
                // Depends on each button sitting under Panel/Grid and being named with its level.
                string name = "Panel/Grid/" + listSelect[i] + "/Background";
                if (listSelect[i] == nSelect)
                {
                    data.GetUIObject(name).GetComponent<UISprite>().spriteName = "07";
                }
                else
                {
                    data.GetUIObject(name).GetComponent<UISprite>().spriteName = "06";
                }

            }
        }
    }

}
