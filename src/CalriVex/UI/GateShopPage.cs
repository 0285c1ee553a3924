/*
 * Builds and keeps up an exchange list of shop rows inside an NGUI grid. InitPage looks up the
 * labels and the grid, hooks the Back button and calls FillGrid. FillGrid creates or reuses one
 * child per entry in GateRewardReader's gateShopList, names each child after its rowNum, fills its
 * fixed texts through FillSingleLine and then calls Refresh. Refresh and OnExchangeClick both find
 * rows again by that rowNum name, so the naming in FillGrid must stay in step with them. The row
 * last clicked is kept in oldGo, so ShowSelect can clear the previous highlight.
 */
using System.Collections.Generic;
using UnityEngine;
using CalriVex;


namespace CalriVex
{
    public class GateShopPage : UIPage
    {
        /// <summary>
        /// Applied to each newly loaded row prefab in FillGrid before the prefab is cloned into the
        /// grid.
        /// </summary>
        UIDataManager textManager;
        UILabel myPoint;
        UIGrid grid;
        /// <summary>
        /// Row whose Selected child is currently shown; null until the first row is clicked.
        /// </summary>
        GameObject oldGo;

        public GateShopPage()
        {
            textManager = new UIDataManager();


            oldGo = null;
        }

        public override void InitPage()
        {
            // Runs before the GetUIElem and GetUIObject lookups below, which go through the same
            // data object.
            data.InitDM(gameObject);

            gameObject.transform.localPosition = new Vector3(0, 0, -2f);
            // The server request is made only while isGotBorderShopData is false; FillGrid still
            // runs right away with whatever list GateRewardReader holds at this point.
            if (!Singleton<BorderlandsReader>.GetInstance().isGotBorderShopData)
            {
                NetManager.getInstance().QuestBorderShopData();
            }
            myPoint = data.GetUIElem<UILabel>("MyScore");
            grid = data.GetUIElem<UIGrid>("Grid");
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            FillGrid();
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(gameObject);
        }

        /// <summary>
        /// 客户端自己刷新相关资源并更新界面，初始化打开界面,积分发生变化等时都需调用
        /// </summary>
        void RefreshRes()
        {
            // Reads the owned count of goods 27079 from the resource package and shows it
            // formatted in the MyScore label.
            uint score = Game.GetInstance().mainShape.FindGoodsINResPkg(27079);
            myPoint.text = CloverUtils.FormatShow(score);


        }

        /// <summary>
        /// 打开界面，生成列表，根据商店表数据填充瀑布流
        /// </summary>
        void FillGrid()
        {
            RefreshRes();

            // Children are matched to list entries by position. With 3 existing rows and 5
            // entries, rows 0 to 2 are reused and 2 new ones are created. With 7 rows and 5
            // entries, rows 5 and 6 are destroyed below.
            List<BorderShopData> gsList = Singleton<GateRewardReader>.GetInstance().gateShopList;

            int listCount = gsList.Count;

            for (int i = 0; i < listCount; i++)
            {
                GameObject line = null;
                if (i < grid.transform.childCount)
                {
                    line = grid.transform.GetChild(i).gameObject;
                }
                else
                {
                    line = ResourcesManager.GetInstance().Load("UI/Activity/GateShopItem") as GameObject;
                    // InitText runs on the loaded prefab, so the copy that AddChild makes under
                    // the grid starts with the same setup.
                    textManager.InitText(line);
                    line = NGUITools.AddChild(grid.gameObject,line);
                }


                // The row's name holds its rowNum; Refresh finds rows by this name and
                // OnExchangeClick parses it back from the button's parent.
                line.name = gsList[i].rowNum.ToString();

                FillSingleLine(line, gsList[i]);
            }

            for (int i = listCount; i < grid.transform.childCount; i++)
            {
                GameObject.Destroy(grid.transform.GetChild(i).gameObject);
            }

            // Asks the grid to lay out its children again after rows were added or removed.
            grid.repositionNow = true;

            Refresh();
        }

        /// <summary>
        /// 客户端界面数据刷新，根据收到的data数据，控制界面按钮形态，Multilog物品剩余数量label显示
        /// </summary>
        public void Refresh()
        {
            RefreshRes();
            List<BorderShopData> gsList = Singleton<GateRewardReader>.GetInstance().gateShopList;

            // Walks as many entries as the grid has children, looks each row up by its rowNum name
            // rather than by position, and skips any row that is not found.
            int listCount = grid.transform.childCount;

            for (int i = 0; i < listCount; i++)
            {
                Transform line = grid.transform.Find(gsList[i].rowNum.ToString());
                if (line)
                {
                    GameObject btn = line.Find("Exchange").gameObject;

                    // 剩余兑换次数Times
                    int leftTime = gsList[i].limitTime - gsList[i].usedTime;
                    // A used count above the limit is clamped so the label never goes negative:
                    // limit 3 and used 5 shows 0.
                    leftTime = leftTime < 0 ? 0 : leftTime;
                    line.Find("Times").GetComponent<UILabel>().text = leftTime.ToString();
                    UIEventListener.Get(btn).onClick = OnExchangeClick;

                    // Exchange按钮形态
                    uint hasNum = Game.GetInstance().mainShape.FindGoodsINResPkg(gsList[i].cost.nGoodsID);
                    // The button gets sprite 21 only when times remain and the owned count of the
                    // cost goods covers nCount; otherwise it gets sprite 22. The click listener is
                    // set either way, and OnExchangeClick repeats both checks.
                    if (leftTime > 0 && hasNum >= gsList[i].cost.nCount)
                    {
                        btn.transform.Find("Background").GetComponent<UISprite>().spriteName = "21";
                    }
                    else
                    {
                        btn.transform.Find("Background").GetComponent<UISprite>().spriteName = "22";
                    }
                }
            }
        }

        /// <summary>
        /// 填充瀑布流地“行”
        /// </summary>
        /// <param name="line">行窗口</param>
        /// <param name="gsData">行数据</param>
        void FillSingleLine(GameObject line, BorderShopData gsData)
        {
            Goods itemGoodsData = Singleton<GoodsReader>.GetInstance().FindGoods(gsData.goodsID);
            //防止Xls表中写错倒置客户端崩溃
            if (null == itemGoodsData)
            {
                // A goods ID that GoodsReader does not know is logged and its row destroyed, so no
                // listeners or texts are set on that row.
                Debug.LogError("客户端配置中的穿越火线商店配置lineNo = " + gsData.rowNum + "," + "物品ID为" + gsData.goodsID + "的物品没找到！");
                GameObject.Destroy(line);
                return;
            }
            UIEventListener.Get(line).onClick = ShowSelect;

            //购买物体的icon
            line.transform.Find("Icon").GetComponent<UISprite>().spriteName = itemGoodsData.strImage ;
            //购买数量
            line.transform.Find("Icon").GetChild(0).GetComponent<UILabel>().text = CloverUtils.FormatShow(gsData.count);
            // The count label under Icon is renamed to the goods dwIndex, and clicks on the icon
            // go to CloverUtils.OnClick4Item.
            line.transform.Find("Icon").GetChild(0).name = (itemGoodsData.dwIndex).ToString();
            UIEventListener.Get(line.transform.Find("Icon").gameObject).onClick = CloverUtils.OnClick4Item;


            //购买物品的名字
            line.transform.Find("Name").GetComponent<UILabel>().text = itemGoodsData.strName;
            //兑换需消耗的道具数量
            line.transform.Find("Point").GetComponent<UILabel>().text = CloverUtils.FormatShow(gsData.cost.nCount);        

            // Text 614 of string table 14 is used when isRefresh is nonzero, and text 615 when it
            // is 0.
            uint stringIndex = 614;
            if (gsData.isRefresh == 0)
            {
                stringIndex = 615;
            }
            line.transform.Find("TimeDec").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, stringIndex);
        }

        /// <summary>
        /// 选中状态
        /// </summary>
        /// <param name="go"></param>
        void ShowSelect(GameObject go)
        {
            // Hides the previous row's Selected child before showing the new one, so at most one
            // row looks selected; clicking the same row again just shows it again.
            if (null != oldGo)
            {
                oldGo.transform.Find("Selected").gameObject.SetActive(false);
            }
            go.transform.Find("Selected").gameObject.SetActive(true);
            go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
            oldGo = go;
        }

        /// <summary>
        /// 兑换物品响应函数
        /// </summary>
        /// <param name="go"></param>
        void OnExchangeClick(GameObject go)
        {
            // The button's parent is the row, whose name FillGrid set to rowNum; a name that is
            // not a number in ushort range makes Parse throw.
            ushort lineNo = ushort.Parse(go.transform.parent.name);
            BorderShopData shopData = Singleton<GateRewardReader>.GetInstance().GetTaglineShopItem(lineNo);
            uint hasNum = Game.GetInstance().mainShape.FindGoodsINResPkg(shopData.cost.nGoodsID);

            // Checks remaining times first, then the owned count of the cost goods, and shows a
            // tip and stops at the first check that fails; the exchange request for this row is
            // sent only when both pass.
            if (shopData.usedTime >= shopData.limitTime)
            {
                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 110));
                return;
            }
            if (hasNum < shopData.cost.nCount)
            {
                string str = Singleton<GoodsReader>.GetInstance().FindGoods(shopData.cost.nGoodsID).strName + StringUtil.GetInstance().GetString(11, 62);
                Game.GetInstance().ShowTips(str);
                return;
            }
            NetManager.getInstance().ShopTagRowItem(lineNo);
        }

        /// <summary>
        /// 退出响应函数
        /// </summary>
        /// <param name="go"></param>
        void OnClick(GameObject go)
        {
            // InitPage wires only the Back button to this handler, and it destroys the page's
            // GameObject.
            if ("Back" == go.name)
            {
                DestroyPage();
            }
        }
    }
}
