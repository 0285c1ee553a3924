/*
 * Drives a two-tab target list: the rob tab reads dichRob and the revenge tab reads dichRevange,
 * chosen by isRevange. UpdateTarList sorts the chosen dictionary and reuses or instantiates one
 * grid row per entry. Each row is named by the entry's hGuid, so the button handlers can find the
 * entry again from the clicked object's parent name. UpdateOther stores the slot id that is later
 * sent with a catch request, and it shows or hides the refresh controls. OnClick switches tabs by
 * calling UpdateTarList and then UpdateOther, closes the page, or pays for a refreshed target list
 * and requests it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace CalriVex
{
    /// <summary>
    /// 美女抢夺界面
    /// </summary>
    public class ArrestPage : UIPage
    {
        GameObject arrest, revange;
        UIGrid grid;
        UILabel refreshCost;
        /// <summary>
        /// Sprite names that ShowChoice puts on the selected and the unselected tab backgrounds.
        /// </summary>
        string onChoice = "07", offChoice = "06";
        bool canRefresh;
        /// <summary>
        /// Slot id passed in through UpdateOther; tab switches reuse it to rerun UpdateOther, and
        /// OnTarOperate sends it with the catch request.
        /// </summary>
        ushort pos;
        /// <summary>
        /// Selects the tab: false reads dichRob and GetRobTagData, true reads dichRevange and
        /// GetRevangeTagData; the list building, row filling and click handlers all branch on it.
        /// </summary>
        public bool isRevange;
        public ArrestPage() : base()
        {
            isRevange = false;
            canRefresh = false;
        }
        public override void InitPage()
        {
            // InitDM must run first, since every element below is looked up by name through data.
            data.InitDM(gameObject);
            grid = data.GetUIElem<UIGrid>("Grid");
            arrest = data.GetUIObject("Arrest");
            revange = data.GetUIObject("Revenge");
            refreshCost = data.GetUIElem<UILabel>("RefreshCost");
            // All four buttons share OnClick, which tells them apart by GameObject name.
            UIEventListener.Get(arrest).onClick = OnClick;
            UIEventListener.Get(revange).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Refresh")).onClick = OnClick;
        }
        public override void DestroyPage()
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        /// <summary>
        /// Stores posID first, so pos is updated even when GetTagTimeCost returns null and the
        /// method returns early. On the rob tab both refresh objects are shown, and the cost label
        /// is hidden again when the cost is zero or less; on the revenge tab both are hidden.
        /// </summary>
        public void UpdateOther(ushort posID)
        {
            pos = posID;
            tcData needDm = Singleton<HRobDataReader>.GetInstance().GetTagTimeCost();
            if (needDm == null)
            {
                Debug.Log("记录到的刷新次数不对，检查代码！");
                return;
            }
            if (!isRevange)
            {
                data.GetUIObject("Refresh").SetActive(true);
                data.GetUIObject("RefreshCost").SetActive(true);
                if (needDm.tcValue <= 0)
                {
                    refreshCost.gameObject.SetActive(false);
                    return;
                }
                refreshCost.gameObject.SetActive(true);
                refreshCost.text = CloverUtils.FormatShow(needDm.tcValue);
            }
            else
            {
                data.GetUIObject("Refresh").SetActive(false);
                data.GetUIObject("RefreshCost").SetActive(false);
            }
        }
        /// <summary>
        /// Requests target data without the update type argument that the paid refresh in OnClick
        /// passes.
        /// </summary>
        void GetNewTarget()
        {
            NetManager.getInstance().Quest4TargetData();
        }
        /// <summary>
        /// Destroys every row under the grid; used when the current tab's list is empty.
        /// </summary>
        void ClearGrid()
        {
            for (int i = 0, max = grid.transform.childCount; i < max; ++i)
            {
                UnityEngine.Object.Destroy(grid.transform.GetChild(i).gameObject);
            }
        }
        /// <summary>
        /// Marks t1 as the selected tab and t2 as the unselected one by swapping their background
        /// sprites, resizing each to its sprite, and moving the selected background 7 units down
        /// while the other returns to its origin.
        /// </summary>
        void ShowChoice(GameObject t1, GameObject t2)
        {
            UISprite sp1 = t1.transform.Find("Background").GetComponent<UISprite>();
            UISprite sp2 = t2.transform.Find("Background").GetComponent<UISprite>();
            sp1.spriteName = onChoice;
            sp2.spriteName = offChoice;
            sp1.MakePixelPerfect();
            sp2.MakePixelPerfect();
            sp1.transform.localPosition = new Vector3(0, -7, 0);
            sp2.transform.localPosition = Vector3.zero;
        }
        /// <summary>
        /// Rebuilds the current tab's rows in place: row i is reused if the grid already has an
        /// i-th child, otherwise it is instantiated from the ArrestItem prefab. Example: with 5
        /// rows and 3 entries, rows 0 to 2 are refilled and rows 3 and 4 are destroyed; with 2 rows
        /// and 4 entries, rows 2 and 3 are added.
        /// </summary>
        public void UpdateTarList()
        {
            Dictionary<System.Guid, hRobData> tmpDic = Singleton<BorderlandsReader>.GetInstance().dichRob;
            data.GetUIElem<UILabel>("Title").text = StringUtil.GetInstance().GetString(14, 600);
            if (isRevange)
            {
                data.GetUIElem<UILabel>("Title").text = StringUtil.GetInstance().GetString(14, 601);
                tmpDic = Singleton<BorderlandsReader>.GetInstance().dichRevange;
            }
            // SortTarDic turns the dictionary into the list in display order.
            List<hRobData> arrestList = Singleton<BorderlandsReader>.GetInstance().SortTarDic(tmpDic);
            if (arrestList.Count < 1)
            {
                ClearGrid();
                return;
            }
            for (int i = 0, max = arrestList.Count; i < max; ++i)
            {
                UnityEngine.GameObject singleLine;
                if (i < grid.transform.childCount)
                {
                    singleLine = grid.transform.GetChild(i).gameObject;
                }
                else
                {
                    singleLine = ResourcesManager.GetInstance().Load("UI/Borderlands/ArrestItem") as GameObject;
                    singleLine = NGUITools.AddChild(grid.gameObject, singleLine);
                }
                // The row name carries the hGuid string; OnTarOperate and OnPlayerClick parse it
                // back with new Guid, so renaming rows would break those lookups.
                singleLine.name = arrestList[i].hGuid.ToString();
                // The handler is attached again on every fill because FillSingleLine sets it to
                // null for entries that cannot be robbed, and rows are reused across entries and
                // tabs.
                UIEventListener.Get(singleLine.transform.Find("Arrest").gameObject).onClick = OnTarOperate;
                FillSingleLine(singleLine, arrestList[i]);
            }
            for (int i = arrestList.Count, max = grid.transform.childCount; i < max; ++i)
            {
                UnityEngine.Object.Destroy(grid.transform.GetChild(i).gameObject);
            }
            // Asks the grid to lay out the added, refilled or destroyed children.
            grid.repositionNow = true;
        }
        /// <summary>
        /// Resets the reused row before applying this entry: Delete is hidden, HighProfit gets its
        /// default sprite and the button gets the tab's label, so nothing carries over from the
        /// row's previous entry.
        /// </summary>
        void FillSingleLine(GameObject line, hRobData data)
        {
            line.transform.Find("Delete").gameObject.SetActive(false);
            line.transform.Find("HighProfit").GetComponent<UISprite>().spriteName = "23";
            UILabel label = line.transform.Find("Arrest/Label").GetComponent<UILabel>();
            label.text = StringUtil.GetInstance().GetString(14, 600);
            if (isRevange)
            {
                label.text = StringUtil.GetInstance().GetString(14, 601);
                line.transform.Find("Delete").gameObject.SetActive(true);
                UIEventListener.Get(line.transform.Find("Delete").gameObject).onClick = OnTarOperate;
            }
            // An entry with canRob false gets one of two labels, chosen by CheckTagIsRobed, and
            // its Arrest button loses its click handler in both cases.
            if (!data.canRob)
            {
                if (Singleton<BorderlandsReader>.GetInstance().CheckTagIsRobed(data.hGuid))
                {
                    label.text = StringUtil.GetInstance().GetString(14, 602);
                    UIEventListener.Get(line.transform.Find("Arrest").gameObject).onClick = null;
                }
                else
                {
                    label.text = StringUtil.GetInstance().GetString(14, 603);
                    UIEventListener.Get(line.transform.Find("Arrest").gameObject).onClick = null;
                }
            }
            else if (!isRevange && data.manState == 0)
            {
                // Only robbable entries on the rob tab with manState 0 get the alternate
                // HighProfit sprite.
                line.transform.Find("HighProfit").GetComponent<UISprite>().spriteName = "24";
            }
            Goods tt = Singleton<GoodsReader>.GetInstance().FindGoods(data.goodsID);
            // When the goods record is missing, the head, name and fighting fields keep whatever
            // the reused row showed before.
            if (tt == null)
            {
                Debug.Log("没有找到物品ID为" + data.goodsID + "的美女副官物品！");
                return;
            }
            line.transform.Find("Info/Head").GetComponent<UISprite>().spriteName = tt.strImage;
            line.transform.Find("Info/cmdName").GetComponent<UILabel>().text = data.cmdName;
            line.transform.Find("Info/Fighting").GetComponent<UILabel>().text = data.fight.ToString();
            // The head sits under Info, so OnPlayerClick reads the row name from the head's
            // grandparent.
            UIEventListener.Get(line.transform.Find("Info/Head").gameObject).onClick = OnPlayerClick;
        }
        /// <summary>
        /// Handles a row's Arrest and Delete buttons; the button's parent is the row, whose name is
        /// the entry's hGuid. The entry is looked up in the current tab's data, and Delete acts
        /// only on the revenge tab.
        /// </summary>
        void OnTarOperate(UnityEngine.GameObject go)
        {
            Guid guidTmp = new Guid(go.transform.parent.name);
            hRobData data = Singleton<BorderlandsReader>.GetInstance().GetRobTagData(guidTmp);
            if(isRevange)
                data = Singleton<BorderlandsReader>.GetInstance().GetRevangeTagData(guidTmp);
            if (data == null)
            {
                Debug.Log(guidTmp + "不存在于" + (isRevange ? "dicRevange" : "dicRob") + "中");
                return;
            }
            if ("Delete" == go.name)
            {
                if(!isRevange)
                    return;
                NetManager.getInstance().DeleteTarEnemy(data.cmdGuid);
                return;
            }
            if ("Arrest" == go.name)
            {
                // The tap is ignored while isSendBattleReadyFlag is set.
                if (NetManager.getInstance().isSendBattleReadyFlag)
                    return;
                // Battlefield gets a random battle scene, dungeon id -1 and the capture PK type
                // before the ready request is sent with the commander guid, the entry guid and
                // pos.
                Battlefield.GetInstance().SetSceneID(Singleton<SceneManager>.GetInstance().GetRandomBattleScene());
                Battlefield.GetInstance().SetDungeonID(-1);
                Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_CAPTURE_CATCH;
                NetManager.getInstance().GetReady4Catch(data.cmdGuid, data.hGuid, pos);

            }
        }
        /// <summary>
        /// Builds a tagPlayerInfo from the row's entry and picks a head icon from its military rank
        /// and sex; it then passes both, with cmdGuid and the fight value, to AddPlayerInfo.
        /// </summary>
        void OnPlayerClick(UnityEngine.GameObject go)
        {
            Guid guidTmp = new Guid(go.transform.parent.parent.name);
            hRobData data = Singleton<BorderlandsReader>.GetInstance().GetRobTagData(guidTmp);
            if (isRevange)
                data = Singleton<BorderlandsReader>.GetInstance().GetRevangeTagData(guidTmp);
            if (data == null)
            {
                Debug.Log(guidTmp + "不存在于" + (isRevange ? "dicRevange" : "dicRob") + "中");
                return;
            }
            tagPlayerInfo pInfo = new tagPlayerInfo();
            pInfo.strName = data.cmdName;
            pInfo.nLevel = data.wLevel;
            pInfo.cSex = data.cSex;
            pInfo.nMilitaryRank = data.wMilitaryRank;
            string headRes = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIconSquare(pInfo.nMilitaryRank, pInfo.cSex);
            Singleton<PVPDataReader>.GetInstance().AddPlayerInfo(data.cmdGuid, pInfo, data.fight, headRes);
        }
        void OnClick(UnityEngine.GameObject go)
        {
            if ("Back" == go.name)
            {
                gameObject.SetActive(false);
                return;
            }
            // Each tab button acts only when switching away from the other tab; tapping the active
            // tab returns at once.
            if ("Arrest" == go.name)
            {
                if (!isRevange)
                    return;
                isRevange = false;
                ShowChoice(arrest, revange);
                UpdateTarList();
                UpdateOther(pos);
                return;
            }
            if ("Revenge" == go.name)
            {
                if (isRevange)
                    return;
                // Enemy data is requested only while isSend4RevangeData is false; the list below
                // is built from whatever dichRevange holds at this moment.
                if(!Singleton<BorderlandsReader>.GetInstance().isSend4RevangeData)
                    NetManager.getInstance().Quest4EnemyData();
                isRevange = true;
                ShowChoice(revange, arrest);
                UpdateTarList();
                UpdateOther(pos);
                Game.GetInstance().DeleteTagTypeShortInfo(3);
                return;
            }
            if ("Refresh" == go.name)
            {
                tcData needDm = Singleton<HRobDataReader>.GetInstance().GetTagTimeCost();
                // Held count of goods 50003 in the resource package, compared with the refresh
                // cost.
                uint hasDm = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
                if (needDm == null)
                {
                    Debug.Log("记录到的刷新次数不对，检查代码！");
                    return;
                }
                // When the held count is too low, a message box offering Go2Charge opens and
                // nothing is requested; for example, holding 20 against a cost of 30 opens it.
                if (hasDm < needDm.tcValue)
                {
                    CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), gameObject.transform.parent.name,
                        CloverUtils.Go2Charge, null);
                    return;
                }
                byte updateType = 1;
                NetManager.getInstance().Quest4TargetData(updateType);
                // The label shows the cost read before this refresh, and PurchasDiamond is called
                // only when that cost is nonzero.
                if (needDm.tcValue == 0)
                {
                    refreshCost.gameObject.SetActive(false);
                }
                else
                {
                    refreshCost.gameObject.SetActive(true);
                    refreshCost.text = CloverUtils.FormatShow(needDm.tcValue);
                    CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Border_RefreshSlave, needDm.tcValue, 1, "");
                }
                // The local refresh counter goes up after each paid refresh request.
                Singleton<HRobDataReader>.GetInstance().refreshTime++;
            }
        }
        void Update()
        {
        }
    }
}
