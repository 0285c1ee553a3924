/*
 * Lists equipment for one slot type of one troop. First come the items the troop already wears in
 * that slot, then package items of that type usable by all troop types or by this troop's type.
 * Equip and Unload send a mount request and hide the page, while Strengthen opens the embedded
 * GoodsStrengthen panel with the chosen item. Callers must call UpdateView(troop, eType) first,
 * because the parameterless UpdateView and the delayed refresh reuse those stored values. Close
 * hides the page rather than destroying it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 部队装备选择界面：列出部队该部位已装备的和背包里可装备的物品，可装备、卸下、强化
    /// </summary>
    public class GoodsSelectPage : UIPage
    {
        /// <summary>
        /// Created in the constructor and bound to the StrengthenPage child in InitPage, and it
        /// gets a back reference to this page.
        /// </summary>
        public GoodsStrengthen strengthen;
        public TroopShowPage troopShow;

        private UIGrid grid;
        private GameObject strengthenPage;
        private TroopSelf troop;
        private BaseDef.EQUIP_TYPE eType;
        //已装备的排在前面
        private List<tagGoods> goodsList = new List<tagGoods>();
        /// <summary>
        /// Counts the leading entries of goodsList that are equipped. Indexes below it show Unload,
        /// and the rest show Equip.
        /// </summary>
        private int nMounted;

        public GoodsSelectPage()
        {
            strengthen = new GoodsStrengthen();
        }

        public override void InitPage()
        {
            data.InitDM(gameObject);

            grid = data.GetUIElem<UIGrid>("Grid");
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;

            strengthenPage = data.GetUIObject("StrengthenPage");
            strengthen.Init(strengthenPage);
            strengthen.goodsSelect = this;
            strengthenPage.SetActive(false);
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        protected override void UpdateView4Dely()
        {
            UpdateView();
        }

        public void UpdateView(TroopSelf troop, BaseDef.EQUIP_TYPE eType)
        {
            this.troop = troop;
            this.eType = eType;
            UpdateView();
        }

        public void UpdateView()
        {
            // Does nothing until a troop has been given.
            if (troop == null)
            {
                return;
            }

            goodsList.Clear();
            foreach (tagGoods goods in troop.m_mapEquipt.Values)
            {
                // Equipped goods are filtered only by slot type, not by troop type.
                if ((int)eType == (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE).lValue1)
                {
                    goodsList.Add(goods);
                }
            }
            nMounted = goodsList.Count;
            foreach (tagGoods goods in Game.GetInstance().mainShape.m_mapPackage.Values)
            {
                int cEpType = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE).lValue1;
                int cOccu = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_OCCUPATION).lValue1;
                // For example, a package item for the right slot with occupation PT_ALL is listed
                // for any troop, while one with occupation 2 is listed only for a troop of type 2.
                if ((int)eType == cEpType && (cOccu == (byte)BaseDef.PERSON_TYPE.PT_ALL || troop.tagTPty.wType == cOccu))
                {
                    goodsList.Add(goods);
                }
            }

            for (int i = 0; i < goodsList.Count; i++)
            {
                GameObject line = null;
                if (i < grid.transform.childCount)
                {
                    line = grid.transform.GetChild(i).gameObject;
                    line.SetActive(true);
                }
                else
                {
                    line = ResourcesManager.GetInstance().Load("UI/TroopPackage/GoodsSelectLine") as GameObject;
                    line = NGUITools.AddChild(grid.gameObject, line);
                }
                // Line names hold the goodsList index, and OnOperate parses it back, so goodsList
                // must not change between a refresh and a click.
                line.name = i.ToString();
                FillLine(line, goodsList[i].goods, i < nMounted);
            }
            // Surplus lines from a longer earlier list are hidden, not destroyed.
            for (int i = goodsList.Count; i < grid.transform.childCount; i++)
            {
                grid.transform.GetChild(i).gameObject.SetActive(false);
            }
            grid.repositionNow = true;
        }

        private void FillLine(GameObject line, Goods goods, bool bMounted)
        {
            line.transform.Find("Icon/Background").GetComponent<UISprite>().spriteName = goods.strImage;
            int quality = (int)goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
            line.transform.Find("Name").GetComponent<UILabel>().text = Singleton<GoodsReader>.GetInstance().GetGoodsNameColor(quality) + goods.strName;
            int level = (int)goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1;
            // Level 0 shows no suffix.
            line.transform.Find("Level").GetComponent<UILabel>().text = level != 0 ? "+" + level : "";

            GameObject equip = line.transform.Find("Equip").gameObject;
            GameObject unload = line.transform.Find("Unload").gameObject;
            equip.SetActive(!bMounted);
            unload.SetActive(bMounted);
            UIEventListener.Get(equip).onClick = OnOperate;
            UIEventListener.Get(unload).onClick = OnOperate;
            UIEventListener.Get(line.transform.Find("Strengthen").gameObject).onClick = OnOperate;
        }

        private void OnOperate(GameObject go)
        {
            // The button's parent is the line, named by its index.
            int index = int.Parse(go.transform.parent.name);
            tagGoods goods = goodsList[index];

            if ("Strengthen" == go.name)
            {
                strengthenPage.SetActive(true);
                strengthen.UpdatePage(goods, index < nMounted, troop.guid);
            }
            else
            {
                //装备或卸下后回到部队界面，服务器回复时刷新部队界面
                NetManager.getInstance().SendTroopMountMsg(troop.guid, goods.guid, "Equip" == go.name);
                gameObject.SetActive(false);
            }
        }

        private void OnClick(GameObject go)
        {
            if ("Close" == go.name)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
