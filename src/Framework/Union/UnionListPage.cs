/*
 * Shows a searchable list of unions from UnionDataReader, ten per page, and handles creating a
 * union and applying to join one. RefreshUnionListView sorts the current list and reuses or
 * instantiates one row per visible union. It records each row's union Guid in indexList by
 * position, and names the row by that same position. OnAppClick and UpdateTagUnionState use that
 * name to map between rows and unions. The list field holds either the reader's full list or a
 * filtered result from OnSearch, and each search resets pageNum to 1.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
    public class UnionListPage : UIPage
    {
        /// <summary>
        /// Used only to run InitText on a freshly loaded row prefab before it is cloned into the
        /// grid.
        /// </summary>
        UIDataManager textManager;
        public GameObject inputUnionName;
        UIInput input;
        /// <summary>
        /// The Guid of the union shown in each grid row, indexed by the row's position, which is
        /// also the row's object name.
        /// </summary>
        List<System.Guid> indexList;
        UIGrid grid;
        UILabel pageLabel;
        UIScrollBar sbar;
        UIInput searchInput;

        List<UnionData> list;

        string can = "39";
        string unCan = "29";

        /// <summary>
        /// 1-based current page. maxPageNum is computed in RefreshUnionListView and is the upper
        /// bound for the Next button.
        /// </summary>
        int pageNum = 1;
        int maxPageNum;

        public UnionListPage()
        {
            indexList = new List<System.Guid>();
            textManager = new UIDataManager();
        }

        public override void InitPage()
        {
            data.InitDM( this.gameObject );
            inputUnionName = data.GetUIObject("InputUnionName");
            inputUnionName.SetActive(false);
            input = data.GetUIElem<UIInput>("Input");
            grid = data.GetUIElem<UIGrid>("Grid");
            pageLabel = data.GetUIElem<UILabel>("Page");
            sbar = data.GetUIElem<UIScrollBar>("ScrollBar");
            searchInput = data.GetUIElem<UIInput>("SearchInput");
            EventDelegate.Add(searchInput.onChange, this.OnSearch);

            // The full union list is requested from the server only when isSend4UnionData is not
            // already set.
            if (!Singleton<UnionDataReader>.GetInstance().isSend4UnionData)
            {
                NetManager.getInstance().Quest4UnionAllInfo();
            }
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("CreateUnion")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("CreateUnionCollider")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("OK")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Concel")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Pre")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Next")).onClick = OnClick;

            list = Singleton<UnionDataReader>.GetInstance().unionDataList;
        }

        public override void DestroyPage()
        {
            Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// Object.Destroy is deferred to the end of the frame, so childCount does not shrink while
        /// this loop runs.
        /// </summary>
        void ClearGrid()
        {
            for (int i = 0, max = grid.transform.childCount; i < max; i++ )
            {
                Object.Destroy(grid.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Finds the row whose indexList entry matches the union's Guid and switches its join
        /// button to the disabled sprite and the string at (14, 902). A union not on the current
        /// page matches no row and is ignored.
        /// </summary>
        public void UpdateTagUnionState(UnionData data)
        {
            Transform tagGrid = null;
            for (int i = 0, max = indexList.Count; i < max; i++)
            {
                if (indexList[i] == data.unionGuid)
                {
                    tagGrid = grid.transform.Find(i.ToString());
                }
            }

            if (null != tagGrid)
            {
                
                string joinStr = StringUtil.GetInstance().GetString(14, 902);
                UIEventListener.Get(tagGrid.Find("Join").gameObject).onClick = null;
                tagGrid.Find("Join/Background").GetComponent<UISprite>().spriteName = unCan;
                tagGrid.Find("Join/Label003").GetComponent<UILabel>().text = joinStr;
            }
        }

        public void RefreshUnionListView()
        {
            // The create button is shown only while the player's union Guid is empty.
            if (Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid != System.Guid.Empty)
            {
                data.GetUIObject("CreateUnion").SetActive(false);
            }
            else
            {
                data.GetUIObject("CreateUnion").SetActive(true);
            }

            indexList.Clear();
            // An empty search box resets the list to the reader's full list; otherwise the
            // filtered list set by OnSearch is kept.
            if ("" == searchInput.value)
            {
                list = Singleton<UnionDataReader>.GetInstance().unionDataList;
            }
            // The page count rounds up and is at least 1. For example, 25 unions give 2 plus 1 for
            // the remainder, 20 give 2, and 0 give 0, which is raised to 1.
            maxPageNum = list.Count / 10;
            if( list.Count % 10 != 0 || maxPageNum < 1 )
            {
                maxPageNum++;
            }
            pageLabel.text = pageNum.ToString() + "/" + maxPageNum;

            // An empty list clears the grid and returns before the sort and the page range, which
            // would otherwise index into it.
            if (list.Count <= 0)
            {
                ClearGrid();
                return;
            }
            // The list is sorted with SortFunc on every refresh, so pages follow level and then
            // member count.
            list.Sort( SortFunc );
            // Page bounds are inclusive. Page 3 of 25 unions gives pageMin 20 and pageMax 24,
            // because 29 would pass the last index.
            int pageMin = 10 * (pageNum - 1);
            int pageMax = ( (pageMin + 9) >= list.Count ) ? (list.Count - 1) : pageMin + 9;

            int j = 0;//grid里面的索引
            for (int i = pageMin; i <= pageMax; i++ )//军团列表的索引
            {
                GameObject tagUnion = null;
                // Existing grid children are reused in order. A new row is loaded from
                // "UI/Union/UnionItem" only when the page needs more rows than the grid already
                // has.
                if (j < grid.transform.childCount)
                {
                    tagUnion = grid.transform.GetChild(j).gameObject;
                }
                else
                {
                    tagUnion = ResourcesManager.GetInstance().Load("UI/Union/UnionItem") as GameObject;
                    textManager.InitText(tagUnion);
                    tagUnion = NGUITools.AddChild(grid.gameObject, tagUnion);
                }

                // The row name and the indexList position both equal j, and OnAppClick relies on
                // this to find the Guid.
                tagUnion.name = j.ToString();
                indexList.Add(list[i].unionGuid);

                FillSingleLine( tagUnion, list[i]);

                j++;
            }

            //删除剩余的节点
            for (int i = j, max = grid.transform.childCount; i < max; i++)
            {
                // Rows beyond this page's count are destroyed, so a short last page leaves no
                // stale entries.
                Object.Destroy(grid.transform.GetChild(i).gameObject);
            }

            grid.repositionNow = true;
            grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            sbar.value = 0;
        }

        void FillSingleLine(GameObject line, UnionData data)
        {
            // If no level data exists for the union's level, an error is logged and the method
            // returns before writing any field of the row.
            UnionLvData lvData = Singleton<UnionDataReader>.GetInstance().GetTagUnionLvlData(data.level);
            if (null == lvData)
            {
                Debug.LogError("没有配置等级为" + data.level + "的军团数据！" + data.unionName + "军团的数据无法显示！");
                return;
            }
            line.transform.Find("Name").GetComponent<UILabel>().text = data.unionName;
            line.transform.Find("LeaderName").GetComponent<UILabel>().text = data.leaderName;
            line.transform.Find("Level").GetComponent<UILabel>().text = "LV" + data.level;
            line.transform.Find("UnionIcon").GetComponent<UISprite>().spriteName = data.unionIcon.ToString();
            bool beJoinEnable = true;
            // A union counts as full once m_Count reaches memberLimit, for example 30 of 30.
            if (data.m_Count >= lvData.memberLimit)
            {
                beJoinEnable = false;
            }
            line.transform.Find("MemCount").GetComponent<UILabel>().text = data.m_Count + "/" + lvData.memberLimit;
            string btStr = StringUtil.GetInstance().GetString(14, 901);
            // proState 2 hides the join button and returns before the label is set; every other
            // state shows the button.
            if (data.proState == 2)
            {
                line.transform.Find("Join").gameObject.SetActive(false);
                return;
            }
            else
            {
                line.transform.Find("Join").gameObject.SetActive(true);
                // Joining is offered only when the union is not full, the player has no union and
                // canJoinUnion holds. proState 1 then overrides this with a disabled button
                // labelled with the string at (14, 902).
                if (beJoinEnable &&
                    Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid == System.Guid.Empty &&
                    Singleton<UnionDataReader>.GetInstance().canJoinUnion)
                {
                    line.transform.Find("Join/Background").GetComponent<UISprite>().spriteName = can;
                    UIEventListener.Get(line.transform.Find("Join").gameObject).onClick = OnAppClick;

                    if ( data.proState == 1)
                    {
                        btStr = StringUtil.GetInstance().GetString(14, 902);
                        line.transform.Find("Join/Background").GetComponent<UISprite>().spriteName = unCan;
                        UIEventListener.Get(line.transform.Find("Join").gameObject).onClick = null;
                    }
                }
                else
                {
                    line.transform.Find("Join/Background").GetComponent<UISprite>().spriteName = unCan;
                    UIEventListener.Get(line.transform.Find("Join").gameObject).onClick = null;
                }
            }

            
            line.transform.Find("Join/Label003").GetComponent<UILabel>().text = btStr;
        }

        /// <summary>
        /// Orders unions by level descending, then by member count descending. Levels 5 and 3 put
        /// the level-5 union first, and equal levels with 12 and 8 members put the union with 12
        /// first.
        /// </summary>
        int SortFunc(UnionData ud1, UnionData ud0)
        {
            if( ud1.level > ud0.level )
            {
                return -1;
            }
            else if( ud1.level < ud0.level )
            {
                return 1;
            }
            else
            {
                if (ud1.m_Count > ud0.m_Count)
                {
                    return -1;
                }
                else if (ud1.m_Count < ud0.m_Count)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Bound to searchInput's onChange in InitPage, so every edit refilters the list and jumps
        /// back to page 1.
        /// </summary>
        void OnSearch()
        {
            if ("" == searchInput.value)
            {
                list = Singleton<UnionDataReader>.GetInstance().unionDataList;
            }
            else
            {
                list = Singleton<UnionDataReader>.GetInstance().FilterUnionByString(searchInput.value);
            }
            pageNum = 1;
            RefreshUnionListView();
        }

        /// <summary>
        /// Runs as the confirm handler of the create prompt. If the count of item 50003 is below
        /// price4CreateUnion, it opens a Go2Charge message box instead of the name input.
        /// </summary>
        void OnConfirm()
        {
            uint goldNum = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
            if (goldNum < Singleton<GlobalConfig>.GetInstance().price4CreateUnion)
            {
                CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), "UnionPage", CloverUtils.Go2Charge, null);
                return;
            }

            inputUnionName.SetActive(true);
        }

        void OnClick(GameObject go)
        {
            if ("Close" == go.name)
            {
                this.gameObject.transform.parent.GetComponent<UnionPage>().canOprate = true;
                this.gameObject.SetActive(false);
                searchInput.value = "";
            }
            else if ("CreateUnion" == go.name)
            {
                string tipStr = StringUtil.GetInstance().GetString(14, 903);
                tipStr = string.Format(tipStr, Singleton<GlobalConfig>.GetInstance().price4CreateUnion);
                CloverUtils.OpenMessageBox(tipStr, BaseDef.MSGBOX_TYPE.NORMAL, OnConfirm, null);
            }
            else if ("CreateUnionCollider" == go.name)
            {
                inputUnionName.SetActive(false);
            }
            else if ("OK" == go.name)
            {
                string text = input.value;
                // Name checks run in order. Empty input just closes the panel. The name must then
                // be 2 to 8 characters long, must not be matched by IsQNMLGB, and may hold no
                // newline or space. Each failure shows its own tip and keeps the panel open.
                if (string.IsNullOrEmpty(text))
                {
                    inputUnionName.SetActive(false);
                    return;
                }

                if (text.Length < 2 || text.Length > 8)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 220));
                    return;
                }

                if (Singleton<QNMLGB>.GetInstance().IsQNMLGB(text))
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 239));
                    return;
                }

                if ( text.Contains("\n") || text.Contains( " ") )
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 240));
                    return;
                }

                // Random.Range with int bounds excludes the upper bound, so the icon is 0 to 5.
                // The icon is stored on myUnion before the create request is sent.
                ushort icon = (ushort)Random.Range(0, 6);
                Singleton<UnionDataReader>.GetInstance().myUnion.unionIcon = icon;
                NetManager.getInstance().Confirm2CreateUnion(text, icon);
                input.value = "";
                inputUnionName.SetActive(false);

                CloverUtils.PurchasDiamond( BaseDef.PurchaseWay.Union_Create, Singleton<GlobalConfig>.GetInstance().price4CreateUnion, 1, "");
            }
            else if ("Concel" == go.name)
            {
                inputUnionName.SetActive(false);
            }
            else if ("Pre" == go.name)
            {
                // Pre and Next move only within 1 to maxPageNum, and refresh only when the page
                // actually changes.
                if (pageNum > 1)
                {
                    pageNum--;
                    RefreshUnionListView();
                }
            }
            else if ("Next" == go.name)
            {
                if (pageNum < maxPageNum)
                {
                    pageNum++;
                    RefreshUnionListView();
                }
            }
        }

        void OnAppClick(GameObject go)
        {
            // The clicked button's parent row name is its index into indexList, which gives the
            // union's Guid. If the reader has no union with that Guid, an error is logged and no
            // request is sent.
            System.Guid unionID = indexList[int.Parse(go.transform.parent.name)];
            UnionData tagUnion = Singleton<UnionDataReader>.GetInstance().GetTagUnionData(unionID);
            if( null == tagUnion )
            {
                Debug.LogError("没有在服务器发送过来的军团数据中找到GUID为" + unionID + "的军团数据！");
                return;
            }
            NetManager.getInstance().Apply4JoinUnion(tagUnion.unionGuid);
        }
    }
}
