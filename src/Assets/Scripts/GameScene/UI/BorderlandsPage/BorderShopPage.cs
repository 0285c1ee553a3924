/*
 * Shows the borderlands shop as a grid with one row per entry of BorderlandsReader's shop data.
 * Each row is named with its ushort key (the row number), and UpdateAllItemState and the Buy
 * handler parse that name to look the entry up again. InitPage builds the grid once;
 * UpdateAllItemState then sets each Buy button to active or greyed from remaining purchases, the
 * reader's buy conditions and the cost goods owned. It is public so it can be run again after
 * stock changes. Clicking a row only moves the selection highlight; Buy checks the limits again
 * and sends a purchase request.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CalriVex
{
    public class BorderShopPage : UIPage
    {
        private UIDataManager textManager = new UIDataManager();

        private UIGrid grid;

        private AudioClip anniu;

        /// <summary>
        /// The row that is currently highlighted, kept so ShowSelect can switch its highlight off
        /// when another row is clicked.
        /// </summary>
        private GameObject oldGo = null;

        public override void InitPage()
        {
            data.InitDM(gameObject);

            gameObject.transform.localPosition = new Vector3(0, 0, -2);

            LoadAudioClip();

            grid = data.GetUIElem<UIGrid>("Grid");
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;

            InitGrid();
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(gameObject);
        }

        private void LoadAudioClip()
        {
            anniu = ResourcesManager.GetInstance().Load("Audio/Effect/anniu") as AudioClip;
        }
        
        /// <summary>
        /// Reuses existing children by index, instantiates the BorderShopItem prefab for extra
        /// entries and destroys rows left over beyond the dictionary. It ends by updating the Buy
        /// buttons.
        /// </summary>
        private void InitGrid()
        {
            Dictionary<ushort, BorderShopData> dicValue = Singleton<BorderlandsReader>.GetInstance().GetBorderShopData();
            int curChildNum = 0;
            foreach (KeyValuePair<ushort, BorderShopData> kvp in dicValue)
            {
                GameObject go = null;
                if(curChildNum < grid.transform.childCount)
                {
                    go = grid.transform.GetChild(curChildNum).gameObject;
                }
                else
                {
                    go = ResourcesManager.GetInstance().Load("UI/Borderlands/BorderShopItem") as GameObject;
                    textManager.InitText(go);
                    go = NGUITools.AddChild(grid.gameObject, go);
                }
                // The dictionary key becomes the row name; every later lookup parses it back with
                // ushort.Parse.
                go.name = kvp.Key.ToString();
                UIEventListener.Get(go).onClick = ShowSelect;
                FillSingleLine(go, kvp.Value);
                ++curChildNum;
            }

            int tempCount;
            //要删掉的部分
            if (dicValue.Count < grid.transform.childCount)
            {
                // Destroy is deferred to the end of the frame, so the child indices stay valid
                // during this loop.
                for (tempCount = dicValue.Count, curChildNum = grid.transform.childCount; tempCount < curChildNum; ++tempCount)
                {
                    GameObject.Destroy(grid.transform.GetChild(tempCount).gameObject);
                }
            }
            grid.repositionNow = true;

            // Runs after the fill, so the Buy button state reflects the rows just built.
            UpdateAllItemState();
        }

        /// <summary>
        /// If the goods ID is not found, the method logs and returns before touching the widgets,
        /// so a reused row keeps its earlier contents.
        /// </summary>
        private void FillSingleLine(GameObject line, BorderShopData data)
        {
            Goods thisProp = Singleton<GoodsReader>.GetInstance().FindGoods(data.goodsID);
            if (null == thisProp)
            {
                Debug.LogError("没有找到商店配置中物品ID为 goodsID = " + data.goodsID + "的物品，检查配置！");
                return;
            }
            line.transform.Find("Icon").GetComponent<UISprite>().spriteName = thisProp.strImage;
            line.transform.Find("Icon").GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(data.count);
            line.transform.Find("Icon").GetChild(0).gameObject.name = thisProp.dwIndex.ToString();
            UIEventListener.Get(line.transform.Find("Icon").gameObject).onClick = CloverUtils.OnClick4Item;
            line.transform.Find("Name").GetComponent<UILabel>().text = thisProp.strName;
            line.transform.Find("Cost").GetComponent<UILabel>().text = CloverUtils.FormatShow(data.cost.nCount);
            // isRefresh 1 and 0 each pick their own description string. Any other value is only
            // logged, and the Times/Dec label is left unchanged.
            if (data.isRefresh == 1)
            {
                line.transform.Find("Times/Dec").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 614);
            }
            else if (data.isRefresh == 0)
            {
                line.transform.Find("Times/Dec").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 615);
            }
            else
            {
                Debug.Log("rowNum = " + data.rowNum + ",  isRefresh = " + data.isRefresh);
            }
        }

        /// <summary>
        /// Works from the grid's children, not the dictionary, so it depends on InitGrid having
        /// named every row with its row number.
        /// </summary>
        public void UpdateAllItemState()
        {
            for (int tempCount = 0, curChildNum = grid.transform.childCount; tempCount < curChildNum; ++tempCount)
            {
                Transform trans = grid.transform.GetChild(tempCount);
                ushort rowNum = ushort.Parse(trans.gameObject.name);
                BorderShopData temp = Singleton<BorderlandsReader>.GetInstance().GetTagRowBorderShopData(rowNum);
                if (null == temp)
                {
                    Debug.LogError("行号命名错误！错误出现行：rowNum = " + rowNum);
                    continue;
                }
                // Remaining purchases are clamped at zero. For example, limit 5 with 7 used gives
                // −2, which is shown as 0.
                short canGetTimes = (short)(temp.limitTime - temp.usedTime);
                if (canGetTimes < 0)
                {
                    canGetTimes = 0;
                }
                trans.Find("Times").GetComponent<UILabel>().text = canGetTimes.ToString();

                string str = "";
                uint haveGoodsNum = Game.GetInstance().mainShape.FindGoodsINResPkg(temp.cost.nGoodsID);
                // A row is greyed and silenced when the reader's buy conditions fail, no purchases
                // remain or the player owns fewer cost goods than nCount.
                if (!Singleton<BorderlandsReader>.GetInstance().CanBuyTagShopItem(temp, ref str) || canGetTimes == 0 || haveGoodsNum < temp.cost.nCount)
                {
                    trans.Find("Buy/Background").GetComponent<UISprite>().spriteName = "04_1";
                    trans.Find("Buy").GetComponent<UIPlaySound>().audioClip = null;
                }
                else
                {
                    trans.Find("Buy/Background").GetComponent<UISprite>().spriteName = "12";
                    trans.Find("Buy").GetComponent<UIPlaySound>().audioClip = anniu;
                    UIEventListener.Get(trans.Find("Buy").gameObject).onClick = OnClick;
                }

                // str is filled through ref by CanBuyTagShopItem and shown as the row's condition
                // text; it stays empty if that call writes nothing.
                trans.Find("Condition").GetComponent<UILabel>().text = str;
            }
        }

        private void OnClick(GameObject go)
        {
            #region 返回
            if ("Back" == go.name)
            {
                gameObject.SetActive(false);
                // 返回突围主页面
                GameObject borderPage = CloverUtils.GetUIObjByName("BorderlandsPage");
                if (borderPage)
                {
                    borderPage.GetComponent<BorderlandsPage>().isClick = true;
                    borderPage.GetComponent<BorderlandsPage>().SpecialUpdate();
                }
            }
            #endregion
            #region 购买
            else if ("Buy" == go.name)
            {
                // 一，判断额度购买次数是否已够
                // 二，判断所给出的物品数量是否够
                // 三，两个都通过才可发消息
                ushort rowNum = ushort.Parse(go.transform.parent.name);
                // The Buy button sits directly under its row, so the parent's name is the row
                // number.
                BorderShopData temp = Singleton<BorderlandsReader>.GetInstance().GetTagRowBorderShopData(rowNum);
                if (null == temp)
                {
                    Debug.LogError("行号命名错误！错误出现行：rowNum = " + rowNum);
                    // A row whose number has no data causes the whole grid to be rebuilt from the
                    // current shop data.
                    InitGrid();
                    return;
                }
                short canGetTimes = (short)(temp.limitTime - temp.usedTime);
                uint haveGoodsNum = Game.GetInstance().mainShape.FindGoodsINResPkg(temp.cost.nGoodsID);
                if (canGetTimes <= 0)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 110), null, 0, true, 0.8f);
                    return;
                }
                else if (haveGoodsNum < temp.cost.nCount)
                {
                    string strCost = Singleton<GoodsReader>.GetInstance().FindGoods(temp.cost.nGoodsID).strImage;
                    Game.GetInstance().ShowTips(strCost + StringUtil.GetInstance().GetString(11, 105), null, 0, true, 0.8f);
                    return;
                }
                // Only the request is sent here. No local count changes, so the displayed limits
                // change only when UpdateAllItemState runs again.
                NetManager.getInstance().ShopTagRowItem(rowNum);
            }
            #endregion
        }

        /// <summary>
        /// Keeps at most one row highlighted. Clicking the same row again just shows its highlight
        /// once more.
        /// </summary>
        private void ShowSelect(GameObject go)
        {
            if (oldGo != null)
            {
                oldGo.transform.Find("Selected").gameObject.SetActive(false);
            }
            go.transform.Find("Selected").gameObject.SetActive(true);
            go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
            oldGo = go;
        }
    }
}
