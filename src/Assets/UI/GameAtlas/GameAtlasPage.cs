/*
 * Atlas screen with three tabs (troops, equipment and materials) that switches tabs by toggling
 * three list panels, with CurPageType remembering the active tab and PageBtn holding its
 * highlight. InitPage must run first: it looks up the widgets, binds the clicks to OnClick and
 * creates the hidden TroopShowPage sub-page. The equipment list builds its rows once from the
 * atlas manager, grouped by goods type and equip type with LineItemNum slots per row. Later filter
 * changes refill those same rows through the flat ChildItemList. Clicking a troop opens its detail
 * page; clicking an equipment or material item opens a panel of dungeon links, and a completed
 * dungeon link closes this screen and opens that dungeon.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 百科界面类
/// </summary>
namespace CalriVex
{
    public class GameAtlasPage : BaseTroopListView
    {
        /// <summary>
        /// When set, Back re-activates this object instead of returning to the scene.
        /// </summary>
        public GameObject parent;

        /// <summary>
        /// Troop detail sub-page made by CreatSubPage; it is shown in place of this page when a
        /// troop is picked, and DestroyPage destroys it too.
        /// </summary>
        TroopShowPage page;

        //兵种界面
        GameObject page_All_Troop;						//兵种界面

        UILabel TroopAttrLabel;							//兵种加成属性
        GameObject TroopListPage;                       //兵种列表
        GameObject EquipListPage;						//装备列表
        GameObject EquipListObj;						//装备列表obj
		GameObject GoodsListPage;						//材料列表
        GameObject GoodsListObj;						//材料列表obj
        GameObject infoDetail;
        /// <summary>
        /// Tab buttons indexed by CurPageType: 0 troops, 1 equipment, 2 materials.
        /// </summary>
        private GameObject[] PageBtn = new GameObject[3];
        /// <summary>
        /// One row per material, created only while this list is empty.
        /// </summary>
        private List<GameObject> GoodsListItem = new List<GameObject>();

        /// <summary>
        /// Equipment rows created on the first UpdateEquipList call and reused by every later call.
        /// </summary>
        private List<GameObject> ChildList = new List<GameObject>();
        /// <summary>
        /// Every slot of every equipment row in row order, so slot k of row r sits at r *
        /// LineItemNum + k; e.g. slot 2 of row 1 is index 9.
        /// </summary>
        private List<GameObject> ChildItemList = new List<GameObject>();

        /// <summary>
        /// Y of the first equipment row; each next row is ItemHeight lower, giving 125, -35, -195
        /// and so on.
        /// </summary>
        private float StartPos = 125f;
        /// <summary>
        /// Y of the first material row; with ItemGoodsHeight 210 the rows sit at 165, -45, -255 and
        /// so on.
        /// </summary>
        private float StartGoodsPos = 165f;
        /// <summary>
        /// Current troop-type filter; TYPE_ALL disables it.
        /// </summary>
        private BaseDef.TROOP_TYPE SelectType = BaseDef.TROOP_TYPE.TYPE_ALL;
        /// <summary>
        /// Slots per equipment row; also the stride of ChildItemList.
        /// </summary>
        private ushort LineItemNum = 7;
        private ushort ItemHeight = 160;
        private ushort ItemGoodsHeight = 210;

        private GameObject SelectTroop;
        public GameObject EquipfilterType;
        public GameObject EquipfilterGrade;
        public GameObject btnEquipType;
        public GameObject btnEquipGrade;
        public GameObject EquipLinkPage;
        private List<GameObject> GoodsLinkList = new List<GameObject>();
        /// <summary>
        /// Item marked Selected while the link panel is open, so LinkPageCollider can unmark it.
        /// </summary>
        private GameObject tempGo;
        /// <summary>
        /// Grade filter taken from a Grade_ button; 0 disables it.
        /// </summary>
        private byte SelectXD;
        /// <summary>
        /// Active tab; starts at 0, so the first UpdatePageSelect clears and then sets the troop
        /// button.
        /// </summary>
        private byte CurPageType;
        /// <summary>
        /// UIText per material row, keyed by row name, which is the goods index.
        /// </summary>
        private Dictionary<string, UIText> FormatTextList = new Dictionary<string,UIText>();
        private UIText CEquipLinkText = new UIText();
        
        #region Init
        /// <summary>
        /// Makes the base list show all troops.
        /// </summary>
        public GameAtlasPage() {
            SetListPageType(BaseDef.TROOPLIST_PAGE.ALL_TROOP);
        }

        /// <summary>
        /// The order of steps below matters: UpdatePageSelect needs PageBtn filled, and
        /// UpdateTroopAddBuff needs TroopAttrLabel.
        /// </summary>
        public override void InitPage()
        {
            base.InitPage();

            TroopAttrLabel = data.GetUIElem<UILabel>("TroopAttrText");
            EquipListObj = data.GetUIObject("ListPanel");
            TroopListPage = data.GetUIObject("BaseTroopListView");
            EquipListPage = data.GetUIObject("EquipList");
            GoodsListPage = data.GetUIObject("GoodsList");
			GoodsListObj = data.GetUIObject("GoodsListPanel");
            EquipLinkPage = data.GetUIObject("EquipLinkPage");
            infoDetail = this.data.GetUIObject("InfoDetail");
			// Missing material widgets are only logged, and initialisation goes on.
			if(GoodsListPage == null || GoodsListObj == null)
			{
				DebugUtil.GetInstance().Log("GoodsListObj  Error!");
				
			}

            //绑定事件
            EquipfilterType = data.GetUIObject("Filter_EquipType");
            // Each child of the type dropdown is a filter button handled by OnClick's TYPE_
            // branch; the dropdown starts hidden.
            for (int i = 0; i < EquipfilterType.transform.childCount; i++)
            {
                UIEventListener.Get(EquipfilterType.transform.GetChild(i).gameObject).onClick = OnClick;
            }
            EquipfilterType.SetActive(false);

            // Grade dropdown children go to OnClick's Grade_ branch; the dropdown starts hidden.
            EquipfilterGrade = data.GetUIObject("Filter_EquipGrade");
            for (int i = 0; i < this.filterGrade.transform.childCount; i++)
            {
                UIEventListener.Get(EquipfilterGrade.transform.GetChild(i).gameObject).onClick = OnClick;
            }
            EquipfilterGrade.SetActive(false);

            btnEquipType = data.GetUIObject("EquipType");
            btnEquipGrade = data.GetUIObject("EquipGrade");

            //页面切换
            PageBtn[0] = this.data.GetUIObject("TroopBtn");
            PageBtn[1] = this.data.GetUIObject("EquipBtn");
            PageBtn[2] = this.data.GetUIObject("GoodsBtn");

			//建筑材料付费性问题显示屏蔽处理
			bool bShowGoodsBuilding = Singleton<GlobalConfig>.GetInstance().bVip;
            // The materials tab is shown only when GlobalConfig.bVip is set.
            PageBtn[2].SetActive(bShowGoodsBuilding);

            GoodsLinkList.Clear();
            // Link buttons named "1" to "6" enter GoodsLinkList in that order; OnTroopClick later
            // renames the ones it uses to dungeon ids, which OnEquipLinkPageClick parses.
            for (int i = 1; i <= 6; i++)
            {
                GoodsLinkList.Add(data.GetUIObject(i.ToString()));
                UIEventListener.Get(data.GetUIObject(i.ToString())).onClick = OnEquipLinkPageClick;
            }

            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("TroopBtn")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("EquipBtn")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("GoodsBtn")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("EquipType")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("EquipGrade")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("LinkPageCollider")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Info")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Collider4InfoDetail")).onClick = OnClick;

            data.GetUIObject("TroopList").transform.localPosition = new Vector3(-235, 120, 0);
            data.GetUIObject("Technology").SetActive(false);
            TroopListPage.SetActive(true);

            // Highlights the troop tab, binds the link text, fills the buff summary, then builds
            // the hidden troop sub-page.
            UpdatePageSelect(0);
            InitEquipLinkPage();

            UpdateTroopAddBuff();
            CreatSubPage();
        }

        /// <summary>
        /// Destroys this page's object, then the troop sub-page if CreatSubPage has made one.
        /// </summary>
        public override void DestroyPage()
        {
            GameObject.Destroy(this.gameObject);
            if (null != page)
            {
                page.DestroyPage();
            }
        }

        /// <summary>
        /// Creates the troop detail page with its buttons hidden and hands it this page's object;
        /// it stays inactive until OnSelectTroop shows it.
        /// </summary>
        private void CreatSubPage()
        {
            page = UIFactory.Creator<TroopShowPage>("UI/TroopPackage/", "TroopShowPage", true, true, false) as TroopShowPage;
            page.gameAtlasPage = this.gameObject;
            page.HideButton();
            page.gameObject.SetActive(false);
        }
        #endregion Init

        #region Event
        /// <summary>
        /// Goes through OnClick, so nothing happens when the equipment tab is already active.
        /// </summary>
        public void OpenEquipPage()
        {
            OnClick(data.GetUIObject("EquipBtn"));
        }

        /// <summary>
        /// Dispatches by object name. Tab buttons and panel buttons form two separate if-chains, so
        /// each click is tested by both; a tab branch whose tab is already active returns before
        /// the second chain.
        /// </summary>
        void OnClick(GameObject go)
        {
            if ("Back" == go.name)
            {

                // The page is destroyed first, then parent is revealed or, with no parent, the
                // game returns to the scene.
                DestroyPage();

                if (null != parent)
                {
                    parent.SetActive(true);
                }
                else {
                    Game.GetInstance().Return2Scene(true);
                }
                
            }
            else if ("TroopBtn" == go.name)
            {
                if (CurPageType == 0) return;
                UpdatePageSelect(0);
                TroopListPage.SetActive(true);
                EquipListPage.SetActive(false);
                GoodsListPage.SetActive(false);
                UpdateTroopList();
            }
            else if ("EquipBtn" == go.name)
            {
                if (CurPageType == 1) return;
                UpdatePageSelect(1);
                EquipListPage.SetActive(true);
                TroopListPage.SetActive(false);
                GoodsListPage.SetActive(false);
                UpdateEquipList(SelectType, SelectXD);
            }
            else if ("GoodsBtn" == go.name)
            {
                if (CurPageType == 2) return;
                UpdatePageSelect(2);
                GoodsListPage.SetActive(true);
                EquipListPage.SetActive(false);
                TroopListPage.SetActive(false);
                UpdateGoodsList(SelectType, SelectXD );
            }

            if ("EquipType" == go.name)
            {
                EquipfilterType.SetActive(true);
            }
            else if (go.name.StartsWith("TYPE_"))
            {
                EquipfilterType.SetActive(false);
                // The button name must equal a TROOP_TYPE member name, e.g. TYPE_ALL, or
                // Enum.Parse throws. The button's label is copied onto the dropdown button, and
                // only the equipment or materials list is refreshed, never the troop tab.
                SelectType = (BaseDef.TROOP_TYPE)System.Enum.Parse(typeof(BaseDef.TROOP_TYPE), go.name);
                btnEquipType.transform.Find("Label").GetComponent<UILabel>().text = go.transform.Find("Label").GetComponent<UILabel>().text;
                if (CurPageType == 1) {
                    UpdateEquipList(SelectType, SelectXD);
                }
                else if (CurPageType == 2)
                {
                    UpdateGoodsList(SelectType, SelectXD);
                }
            }
            else if ("EquipGrade" == go.name)
            {
                EquipfilterGrade.SetActive(true);
            }
            else if (go.name.StartsWith("Grade_"))
            {
                EquipfilterGrade.SetActive(false);
                // Substring(6) drops the "Grade_" prefix, so Grade_3 gives SelectXD 3 and Grade_0
                // turns the grade filter off; a non-numeric suffix makes byte.Parse throw.
                SelectXD = byte.Parse(go.name.Substring(6));
                btnEquipGrade.transform.Find("Label").GetComponent<UILabel>().text = go.transform.Find("Label").GetComponent<UILabel>().text;
                if (CurPageType == 1) {
                    UpdateEquipList(SelectType, SelectXD);
                }
                else if (CurPageType == 2)
                {
                    UpdateGoodsList(SelectType, SelectXD);
                }
            }

            else if ("Collider" == go.name)
            {
                EquipfilterGrade.SetActive(false);
                EquipfilterType.SetActive(false);
            }
            else if ("LinkPageCollider" == go.name)
            {
                // Hides the link panel and unmarks the item that opened it.
                EquipLinkPage.SetActive(false);
                if(null != tempGo)
                    tempGo.transform.Find("Selected").gameObject.SetActive(false);
                tempGo = null;
            }
            else if ("Info" == go.name)
            {
                //弹出详细介绍界面
                infoDetail.SetActive(true);
            }
            else if ("Collider4InfoDetail" == go.name)
            {
                //关闭详细介绍界面
                infoDetail.SetActive(false);
            }
        }

        void UpdateTroopPage()
        {

            
        }
        #endregion Event

        #region funcs
        /// <summary>
        /// Same as the EquipBtn branch but without its already-active check, so the equipment list
        /// is always refreshed.
        /// </summary>
        public void SetEquipList()
        {
            UpdatePageSelect(1);
            EquipListPage.SetActive(true);
            TroopListPage.SetActive(false);
            GoodsListPage.SetActive(false);
            UpdateEquipList(SelectType, SelectXD);
        }

        /// <summary>
        /// 筛选某些兵种
        /// </summary>
        protected override void SetBaseFilter()
        {
            // The base list keeps every troop.
            baseFilter = BaseDef.TROOP_BASEFILTER.FILTER_ALL;
        }

        /// <summary>
        /// Item names are integers: a troop index on the troop tab, a goods index elsewhere, since
        /// UpdateLines names slots by dwIndex. Off the troop tab it opens the link panel with the
        /// dungeons from the atlas manager's channel list for that goods index.
        /// </summary>
        protected override void OnTroopClick(GameObject go)
        {
            indexSelect = int.Parse(go.name);
            if (CurPageType == 0)
            {
                OnSelectTroop(go);
            }
            else
            {
                //打开装备来源界面
                EquipLinkPage.SetActive(true);
                go.transform.Find("Selected").gameObject.SetActive(true);
                tempGo = go;
                // All six buttons start hidden, then the known dungeons fill them from the first
                // onward; ids with no DungeonData are skipped without using a button.
                for (int i= 0; i<6; i++){
                    GoodsLinkList[i].SetActive(false);
                }
                //插入可用链接;
                int temp = 0;
                foreach (uint tempCpId in Singleton<GameAtlasManeger>.GetInstance().FindEquipChannel((uint)indexSelect).ChannelList)
                {
                    DungeonData tempDungeonData = Singleton<DungeonDataReader>.GetInstance().GetDungeonData((int)tempCpId);
                    if (tempDungeonData != null)
                    {
                        GoodsLinkList[temp].SetActive(true);
                        UILabel label = GoodsLinkList[temp].transform.FindChild("Label").GetComponent<UILabel>();
                        if (Singleton<DungeonDataReader>.GetInstance().IsCompleteDungeon((int)tempCpId))
                        {
                            // NGUI colour tags: green for completed dungeons, grey otherwise;
                            // OnEquipLinkPageClick opens only completed ones.
                            label.text = "[00ff00]" + tempDungeonData.name;
                        }
                        else
                        {
                            label.text = "[949494]" + tempDungeonData.name;
                        }
                        // The button now carries the dungeon id for OnEquipLinkPageClick.
                        GoodsLinkList[temp].name = tempCpId.ToString();
                        temp++;
                    }
                }
            }
        }

        /// <summary>
        /// The button name is the dungeon id set by OnTroopClick. A completed dungeon closes this
        /// page and opens DungeonPage at chapter id / 1000 (e.g. 12005 opens chapter 12), then goes
        /// to that dungeon; otherwise a tip from string table 11, entry 23, is shown and nothing
        /// closes.
        /// </summary>
        void OnEquipLinkPageClick(GameObject go)
        {
            if (Singleton<DungeonDataReader>.GetInstance().IsCompleteDungeon(int.Parse(go.name)))
            {
                int wDungeonID = int.Parse(go.name);
                //关闭所有界面
                DestroyPage();
                //打开地下城;
                Singleton<DungeonDataReader>.GetInstance().dungeonParent = "GameAtlasPage";
                DungeonData tempDungeonData = Singleton<DungeonDataReader>.GetInstance().GetDungeonData(wDungeonID);
                DungeonPage dungeonPage = UIFactory.Creator<DungeonPage>("UI/Dungeon/", "DungeonPage", true, true, false) as DungeonPage;
                dungeonPage.SetChapterID(wDungeonID / 1000, tempDungeonData.normal);
                dungeonPage.Go2TargetDungeon(wDungeonID);
            }
            else
            {
                //提示
                Game.GetInstance().AddForcePlayTips(StringUtil.GetInstance().GetString(11, 23), null, 0, true, 0.8f);
            }
        }

        void InitEquipLinkPage()
        {
            // Binds CEquipLinkText to the EquipLinkFormatText widget, with this object as owner.
            CEquipLinkText.SetParentObj(data.GetUIObject("EquipLinkFormatText"), this.gameObject);
        }

        /// <summary>
        /// 兵种属性加载
        /// </summary>
        /// <param name="data"></param>
        void UpdateTroopAttr( ArmyData data )
        {
            // Fills the seven slots of string 38/100 with the troop's raw stats; null data is only
            // logged and leaves the label as it was.
            if ( data != null ) {
                TroopAttrLabel.text = string.Format( StringUtil.GetInstance().GetString( 38, 100),
                    data.dwBaseAtk.ToString(),
                    data.dwBaseDef.ToString(),
                    data.dwBaseHp.ToString(),
                    data.fDodgeRatio.ToString(),
                    data.fPowerRatio.ToString(),
                    data.fHitRatio.ToString(),
                    data.fAtkSpeed.ToString()
                );
            }
            else { 
                DebugUtil.GetInstance().Log("GetTroopFaild!!!");
            }
        }

        void UpdateTroopAddBuff()
        {
            // Uses the same seven-slot template as UpdateTroopAttr, filled with atlas buff values;
            // the last four are fetched with true and multiplied by 100, so 0.05 shows as 5.
            TroopAttrLabel.text = string.Format(StringUtil.GetInstance().GetString(38, 100),
                Singleton<GameAtlasManeger>.GetInstance().GetAdBuffValueByType(3),
                Singleton<GameAtlasManeger>.GetInstance().GetAdBuffValueByType(5),
                Singleton<GameAtlasManeger>.GetInstance().GetAdBuffValueByType(1),
                Singleton<GameAtlasManeger>.GetInstance().GetAdBuffValueByType(18,true)*100,
                Singleton<GameAtlasManeger>.GetInstance().GetAdBuffValueByType(16, true) * 100,
                Singleton<GameAtlasManeger>.GetInstance().GetAdBuffValueByType(17, true) * 100,
                Singleton<GameAtlasManeger>.GetInstance().GetAdBuffValueByType(10, true) * 100 
            );

        }

        /// <summary>
        /// Lists equipment that passes both filters (TYPE_ALL and XD 0 disable them). The first
        /// call, while ChildList is empty, creates rows and labels each with SetEquipListNote.
        /// Later calls hide all rows and slots and refill the existing ones instead of creating
        /// more.
        /// </summary>
        public void UpdateEquipList(BaseDef.TROOP_TYPE type = BaseDef.TROOP_TYPE.TYPE_ALL, byte XD = 0)
        {
            //加载列表
            float iTempPosY = StartPos;
            EquipListObj.transform.localPosition = new Vector3(0, 0, 0);
            int iPosX = 0;

            GameObject CurLineObj = null; ;
            bool bFirst = true;
            byte btGoodsLine = 0;
            byte btEquipType = 0;

            if (ChildList.Count == 0) {
                for (int i = 0; i < Singleton<GameAtlasManeger>.GetInstance().GetAtlasEquipList().Count; ++i)
                {
                    TagAtlas tempAtlas = Singleton<GameAtlasManeger>.GetInstance().GetAtlasEquipList()[i];
                    Goods temp = Singleton<GoodsReader>.GetInstance().FindGoods(tempAtlas.Index);
                    if (temp != null)
                    {
                        byte wGoodsXD = (byte)temp.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
                        if (temp.IsEquipt())
                        {
                            if (type == BaseDef.TROOP_TYPE.TYPE_ALL || temp.bType == (ushort)type)
                            {
                                if (XD == 0 || wGoodsXD == XD)
                                {
                                    byte wGoodsEquipType = (byte)temp.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE).lValue1;
                                    // The first match sets the current group; bFirst then forces
                                    // the first row.
                                    if (btEquipType == 0)
                                    {
                                        btEquipType = temp.bType;
                                        btGoodsLine = wGoodsEquipType;
                                    }
                                    // A new row starts on the first match, when LineItemNum slots
                                    // are used, or when goods type or equip type changes. E.g.
                                    // eight items of one group put seven on row 0 and the eighth
                                    // in slot 0 of row 1.
                                    if (iPosX >= LineItemNum || bFirst || btEquipType != temp.bType ||  btGoodsLine != wGoodsEquipType)
                                    {
                                        btEquipType = temp.bType;
                                        btGoodsLine = wGoodsEquipType;
                                        GameObject looginPrefab = ResourcesManager.GetInstance().Load("UI/GameAtlas/AtlasLine") as GameObject;
                                        GameObject obj = NGUITools.AddChild(EquipListObj, looginPrefab);
                                        CurLineObj = obj;
                                        obj.transform.localPosition = new Vector3(0, iTempPosY, 0);
                                        iTempPosY -= ItemHeight;
                                        ChildList.Add(obj);//记录排行项
                                        bFirst = false;

                                        iPosX = 0;

                                        SetEquipListNote(obj, btEquipType, btGoodsLine);

                                        // Slots are registered before UpdateLines fills slot
                                        // iPosX.
                                        AddLineItem(obj);//添加项item
                                    }
                                    UpdateLines(CurLineObj, iPosX, temp);
                                    iPosX++;
                                }

                            }
                        }
                    }
                }
            }
            else {
                //先重置Y坐标.
                for (int i = 0; i < ChildList.Count; ++i)
                {
                    // Restacks every existing row from StartPos in list order.
                    ChildList[i].transform.localPosition = new Vector3(0, iTempPosY, 0);
                    iTempPosY -= ItemHeight; 
                }
                //隐藏item
                HideGoodsItemObj();
                //再更新
                int iCurLine = 0;
                for (int i = 0; i < Singleton<GameAtlasManeger>.GetInstance().GetAtlasEquipList().Count; ++i)
                {
                    TagAtlas tempAtlas = Singleton<GameAtlasManeger>.GetInstance().GetAtlasEquipList()[i];
                    Goods temp = Singleton<GoodsReader>.GetInstance().FindGoods(tempAtlas.Index);
                    if (temp != null)
                    {
                        byte wGoodsXD = ((byte)temp.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1);
                        if (temp.IsEquipt())
                        {
                            if (type == BaseDef.TROOP_TYPE.TYPE_ALL || temp.bType == (ushort)type)
                            {
                                if (XD == 0 || wGoodsXD == XD)
                                {
                                    byte wGoodsEquipType = (byte)temp.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_EQUIPTYPE).lValue1;
                                    // The first match sets the group and labels row 0.
                                    if ( btEquipType == 0 || bFirst) 
                                    {
                                        btEquipType = temp.bType;
                                        btGoodsLine = wGoodsEquipType;
                                        GameObject CurLineObjTemp = ChildList[iCurLine];
                                        SetEquipListNote(CurLineObjTemp, btEquipType, btGoodsLine);
                                        bFirst = false;
                                    }

                                    // A group change jumps to the start of the next row: after
                                    // three items on row 0 (iPosX 3), iCurLine becomes 1 and iPosX
                                    // 7. Within one group, passing slot 6 moves on by itself,
                                    // since iCurLine is recomputed as iPosX / LineItemNum.
                                    if (btEquipType != temp.bType || btGoodsLine != wGoodsEquipType)
                                    {
                                        btEquipType = temp.bType;
                                        btGoodsLine = wGoodsEquipType;
                                        iCurLine ++;
                                        iPosX = iCurLine * LineItemNum;
                                    }

                                    // Only rows made on the first call exist, so a filter that
                                    // needs more slots stops here; the remaining rows stay hidden
                                    // and the scroll reset below is skipped.
                                    if (iPosX >= ChildItemList.Count)
                                    {
                                        DebugUtil.GetInstance().Log("CurLineNum Out:" + iPosX.ToString() + ChildItemList.Count.ToString());
                                        return;
                                    }

                                    iCurLine = iPosX / LineItemNum;
                                    GameObject CurLineObj1 = ChildList[iCurLine];
                                    SetEquipListNote(CurLineObj1, btEquipType, btGoodsLine);
                                    UpdateLine(ChildItemList[iPosX], temp);
                                    iPosX++;
                                }

                            }
                        }
                    }
                }
                // Shows rows 0 through iPosX / LineItemNum; e.g. ten placed items give 10 / 7 = 1,
                // so rows 0 and 1. If no item matched, every row stays hidden.
                if (!bFirst)
                {
                    iPosX = iPosX / LineItemNum;
                    //显示行
                    for (int i = 0; i <= iPosX; ++i)
                    {
                        if (i >= ChildList.Count)
                        {
                            DebugUtil.GetInstance().Log("CurLineNumEx Out:" + i.ToString() + ChildList.Count.ToString());
                            continue;
                        }
                        ChildList[i].SetActive(true);
                    }
                }
            }
            // Resets the scroll now and again 0.2 s later through UpdateListPosition, which also
            // resets the materials list.
            EquipListObj.GetComponent<UIScrollView>().ResetPosition();
            Invoke("UpdateListPosition", 0.2f);
        }

        /// <summary>
        /// The note key is GoodsType * 10 + 1000 + EquipType; e.g. 2 and 3 give 1023, looked up in
        /// string table 38. An empty entry shows the bare number, and a row without a Note child is
        /// left alone.
        /// </summary>
        void SetEquipListNote(GameObject LineObj, byte GoodsType, byte EquipType)
        {
            Transform t = LineObj.transform.FindChild("Note");
            if ((bool)t)
            {
                string notestr = StringUtil.GetInstance().GetString(38, (uint)(GoodsType * 10 + 1000 + EquipType));
                if (notestr != "") {
                    t.gameObject.GetComponent<UILabel>().text = notestr;
                    return;
                }
                t.gameObject.GetComponent<UILabel>().text = (GoodsType * 10 + 1000 + EquipType).ToString();
            }
        }


        /// <summary>
        /// Both filters are overwritten, so every material is listed whatever the selection. Rows
        /// are created only while GoodsListItem is empty; later calls only reset the scroll.
        /// </summary>
        public void UpdateGoodsList(BaseDef.TROOP_TYPE type = BaseDef.TROOP_TYPE.TYPE_ALL, byte XD = 0)
        {
            type = BaseDef.TROOP_TYPE.TYPE_ALL;
            XD = 0;


            float iTempPosY = StartGoodsPos;
            GoodsListObj.transform.localPosition = new Vector3(0, 0, 0);

            GameObject CurLineObj = null; 

            if (GoodsListItem.Count == 0) {

                foreach (TagAtlas tempAtlas in Singleton<GameAtlasManeger>.GetInstance().GetAtlasGoodsList())
                {

                    Goods temp = Singleton<GoodsReader>.GetInstance().FindGoods(tempAtlas.Index);
                    if (temp != null)
                    {
                        byte wGoodsXD = ((byte)temp.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1);
                        if (type == BaseDef.TROOP_TYPE.TYPE_ALL || temp.bType == (ushort)type)
                        {
                            if (XD == 0 || wGoodsXD == XD)
                            {

                                GameObject looginPrefab = ResourcesManager.GetInstance().Load("UI/GameAtlas/GoodsAtlasLine") as GameObject;
                                dM4Text.InitText(looginPrefab);
                                GameObject obj = NGUITools.AddChild(GoodsListObj, looginPrefab);
                                CurLineObj = obj;
                                obj.transform.localPosition = new Vector3(0, iTempPosY, 0);
                                iTempPosY -= ItemGoodsHeight;
                                GoodsListItem.Add(obj);
                                // Renames the row to the goods index before that name becomes the
                                // dictionary key; Dictionary.Add throws if two rows share a goods
                                // index.
                                UpdateGoodsLine(CurLineObj, temp);

                                Transform t = obj.transform.FindChild("FormatText");
                                if ((bool)t)
                                {
                                    UIText formattext = new UIText();
                                    FormatTextList.Add(CurLineObj.name, formattext);
                                    formattext.SetParentObj(t.gameObject, this.gameObject);
                                    // The material's channel Value1 serves as the string-table-38
                                    // id for the row's formatted text.
                                    uint CpId = Singleton<GameAtlasManeger>.GetInstance().FindGoodsChannel(temp.dwIndex).Value1;
                                    formattext.SetText(StringUtil.GetInstance().GetString(38, CpId));
                                }

                            }

                        }
                    }
                }
            }
            GoodsListObj.GetComponent<UIScrollView>().ResetPosition();
            Invoke("UpdateListPosition", 0.2f);
        }


        /// <summary>
        /// Fills slot Pos of a newly created row: names it after the goods index (read back by
        /// OnTroopClick), shows image and name, and binds OnTroopClick. Later refills go through
        /// UpdateLine and keep this binding.
        /// </summary>
        public void UpdateLines(GameObject LineObj, int Pos, Goods goods)
        {
            Transform TextItem = LineObj.transform.GetChild(Pos);

            if (TextItem != null) { 
                TextItem.gameObject.name = goods.dwIndex.ToString();
                GameObject dd = TextItem.gameObject.transform.FindChild("Image").gameObject;
                dd.SetActive(true);
                dd.GetComponent<UISprite>().spriteName = goods.strImage;
                GameObject bb = TextItem.gameObject.transform.FindChild("Name").gameObject;
                bb.SetActive(true);
                bb.GetComponent<UILabel>().text = goods.strName;
                UIEventListener.Get(TextItem.gameObject).onClick = OnTroopClick;
            }
        }

        /// <summary>
        /// Appends the row's first LineItemNum children in child order, keeping ChildItemList
        /// aligned with row * LineItemNum + slot.
        /// </summary>
        void AddLineItem(GameObject LineObj)
        {
            for (int i = 0; i < LineItemNum; ++i)
            {
                //加载item;
                Transform TextItem = LineObj.transform.GetChild(i);
                if ((bool)TextItem)
                {
                    ChildItemList.Add(TextItem.gameObject);
                }
            }
        }

        /// <summary>
        /// Refills a reused slot; its click handler is still the one bound when the row was built.
        /// </summary>
        public void UpdateLine(GameObject LineObj, Goods goods)
        {
            LineObj.gameObject.name = goods.dwIndex.ToString();
            GameObject dd = LineObj.gameObject.transform.FindChild("Image").gameObject;
            dd.SetActive(true);
            dd.GetComponent<UISprite>().spriteName = goods.strImage;
            GameObject bb = LineObj.gameObject.transform.FindChild("Name").gameObject;
            bb.SetActive(true);
            bb.GetComponent<UILabel>().text = goods.strName;
        }

        /// <summary>
        /// Material rows look up a lower-case "name" child, unlike equipment slots.
        /// </summary>
        public void UpdateGoodsLine(GameObject LineObj, Goods goods)
        {
            LineObj.gameObject.name = goods.dwIndex.ToString();
            GameObject dd = LineObj.gameObject.transform.FindChild("Image").gameObject;
            dd.SetActive(true);
            dd.GetComponent<UISprite>().spriteName = goods.strImage;
            GameObject bb = LineObj.gameObject.transform.FindChild("name").gameObject;
            bb.SetActive(true);
            bb.GetComponent<UILabel>().text = goods.strName;
        }


        /// <summary>
        /// Hides every equipment row, plus each slot's image and name, ahead of a refill.
        /// </summary>
        void HideGoodsItemObj()
        {
            foreach (GameObject item in ChildList)
            {
                item.SetActive(false);
            }
            foreach (GameObject item in ChildItemList)
            {
                GameObject dd = item.gameObject.transform.FindChild("Image").gameObject;
                dd.SetActive(false);
                GameObject bb = item.gameObject.transform.FindChild("Name").gameObject;
                bb.SetActive(false);
            }

        }

        /// <summary>
        /// Run through Invoke by both list updates; each run resets both lists.
        /// </summary>
        public void UpdateListPosition() {
            EquipListObj.transform.localPosition = new Vector3(0, 0, 0);
            EquipListObj.GetComponent<UIScrollView>().ResetPosition();

            GoodsListObj.transform.localPosition = new Vector3(0, 0, 0);
            GoodsListObj.GetComponent<UIScrollView>().ResetPosition();
        }

        /// <summary>
        /// Moves the Selected marker from the previous troop to this one. If the name parses to an
        /// index inside troopList, the sub-page shows that troop and this page hides; an index out
        /// of range still moves the marker.
        /// </summary>
        void OnSelectTroop(GameObject TroopObj)
        {
            if (SelectTroop != null)
            {
                Transform CreditTrans = SelectTroop.transform.FindChild("Selected");
                if ((bool)CreditTrans)
                {
                    CreditTrans.gameObject.SetActive(false);
                }
            }

            SelectTroop = TroopObj;

            Transform CreditTran = SelectTroop.transform.FindChild("Selected");
            if ((bool)CreditTran)
            {
                CreditTran.gameObject.SetActive(true);
            }

            //设置界面内容.
            int iIndex = int.Parse(TroopObj.name);
            if (iIndex < troopList.Count)
            {
                TroopSelf item = troopList[iIndex];

                //显示兵种界面.
                this.page.UpdateView(item);
                this.gameObject.SetActive(false);
                this.page.gameObject.SetActive(true);
            }
        }

        #endregion funcs

        #region page
        /// <summary>
        /// Type must be 0, 1 or 2 to index PageBtn. The old tab is unmarked before CurPageType
        /// changes, and a button without a Selected child is skipped.
        /// </summary>
        private void UpdatePageSelect(byte Type) {
            //undo Last
            Transform CreditTrans = PageBtn[CurPageType].transform.FindChild("Selected");
            if ((bool)CreditTrans)
            {
                CreditTrans.gameObject.SetActive(false);
            }
            CurPageType = Type;
            //set new
            CreditTrans = PageBtn[CurPageType].transform.FindChild("Selected");
            if ((bool)CreditTrans)
            {
                CreditTrans.gameObject.SetActive(true);
            }

        }
        #endregion;

        void SetFormatTextByGoods()
        {

        }
    }
}
