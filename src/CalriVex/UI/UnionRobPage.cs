/*
 * Shows a paged list of other unions that the player's union can raid or harass, ten rows per
 * page, and starts the attack when a row button is clicked. InitPage wires the buttons and calls
 * RefreshGrid, which sorts the union list, fills or reuses row objects and names each row with its
 * union's Guid string. OnClick and UpdateAllLabel read that name back to find the union, so the
 * row name is the only link between a grid child and its data. Update runs UpdateAllLabel every
 * frame to show countdowns and re-attach button handlers. uPage is set by the first RefreshGrid,
 * and Rob or Harass clicks rely on it being set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CalriVex
{
    public class UnionRobPage : UIPage
    {
        UIGrid grid;
        /// <summary>
        /// One-based current page; the Pre and Next branches keep it between 1 and maxPageNum.
        /// </summary>
        int pageNum = 1;
        /// <summary>
        /// Prepares the text of each newly loaded row prefab before it is instantiated into the
        /// grid.
        /// </summary>
        private UIDataManager textManager;
        private UILabel pageLabel;
        private UIScrollBar sbar;
        private UIInput input;
        private int maxPageNum;

        /// <summary>
        /// Holds the same List instance as UnionDataReader.unionDataList, or the filter result, so
        /// the in-place Sort in RefreshGrid reorders the reader's list too.
        /// </summary>
        private List<UnionData> list;

        private GameObject rulesDec;
        private UnionPage uPage;

        public UnionRobPage()
        {
            textManager = new UIDataManager();
        }

        public override void InitPage()
        {
            data.InitDM(gameObject);
            grid = data.GetUIElem<UIGrid>("Grid");
            rulesDec = data.GetUIObject("RulesDec");
            rulesDec.SetActive(false);

            pageLabel = data.GetUIElem<UILabel>("Page");
            sbar = data.GetUIElem<UIScrollBar>("ScrollBar");
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("tishi")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("RDecCollider")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Pre")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Next")).onClick = OnClick;
            list = Singleton<UnionDataReader>.GetInstance().unionDataList;
            // RefreshGrid also caches uPage, which the Rob and Harass branches of OnClick need.
            RefreshGrid();
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(gameObject);
        }

        public void RefreshTime()
        {
            data.GetUIElem<UILabel>("Time").text = Singleton<UnionDataReader>.GetInstance().robTime.ToString();
        }

        private void ClearGrid()
        {
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Row order: higher hatred first, then higher level, then union name ascending by
        /// String.Compare; two unions with equal hatred and levels 3 and 7 put the level-7 one
        /// first.
        /// </summary>
        private int ComapareUD(UnionData ud0, UnionData ud1)
        {
            if (ud0.hatred > ud1.hatred)
            {
                return -1;
            }
            else if (ud0.hatred < ud1.hatred)
            {
                return 1;
            }
            else
            {
                if (ud0.level > ud1.level)
                {
                    return -1;
                }
                else if (ud0.level < ud1.level)
                {
                    return 1;
                }
                else
                {
                    return String.Compare(ud0.unionName, ud1.unionName);
                }
            }
        }

        /// <summary>
        /// 删除标志天团成员
        /// </summary>
        /// <param name="childName"></param>
        private void DeleteTagGridChild(string childName)
        {
            GameObject child = grid.transform.Find(childName).gameObject;
            if (child)
            {
                // DestroyImmediate removes the row at once rather than at the end of the frame as
                // Destroy does, so the reposition requested below no longer includes it.
                DestroyImmediate(child);
            }
            grid.repositionNow = true;
        }

        public void RefreshGrid()
        {
            RefreshTime();
            // uPage is the UnionPage on the parent object and is looked up once; OnClick uses it
            // to replace the troop and lock the parent page.
            if (uPage == null)
                uPage = gameObject.transform.parent.GetComponent<UnionPage>();
            list.Sort(ComapareUD);
            // Page count uses Count - 1, matching the loop below that skips the player's own
            // union. With 25 unions, 24/10 = 2 with remainder 4, giving 3 pages. With 21 unions
            // the result is 2 pages, remainder 0. With 1 union, maxPageNum < 1 gives 1 page; with
            // 0, -1 % 10 is -1, which also increments to 1.
            maxPageNum = (list.Count - 1) / 10;
            if ((list.Count - 1) % 10 != 0 || (maxPageNum < 1))
                maxPageNum++;
            pageLabel.text = pageNum.ToString() + "/" + maxPageNum;
            // A page covers list indices from 10*(pageNum-1) to min(start+9, Count-1); page 3 of
            // 25 covers indices 20 to 24.
            int pageLineStart = 10 * (pageNum - 1);
            int pageLineEnd = (pageLineStart + 9) > (list.Count - 1) ? list.Count - 1 : pageLineStart + 9;
            int currentChildIndex = 0;
            for (int i = pageLineStart; i <= pageLineEnd; ++i)
            {
                // When the player's own union falls in the window it is skipped and the end moves
                // one index further, still capped at Count - 1, so the page can still show ten
                // rows.
                if (list[i].unionGuid == Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid) //要跳过自己
                {
                    pageLineEnd = pageLineEnd + 1 > (list.Count - 1) ? list.Count - 1 : pageLineEnd + 1;
                    continue;
                }
                GameObject line = null;
                // Existing grid children are reused in order. A new row is loaded from the prefab
                // and added only when the page needs more rows than the grid already has.
                if (currentChildIndex < grid.transform.childCount)
                {
                    line = grid.transform.GetChild(currentChildIndex).gameObject;
                }
                else
                {
                    line = ResourcesManager.GetInstance().Load("UI/Union/UnionRobItem") as GameObject;
                    textManager.InitText(line);
                    line = NGUITools.AddChild(grid.gameObject, line);
                }
                // The Guid string is the row's identity: OnClick parses it from a button's parent,
                // and UpdateAllLabel parses it from each child.
                line.name = list[i].unionGuid.ToString();
                FillSingleLine(line, list[i]);
                currentChildIndex++;
            }
            //清除多余的行
            for (int i = currentChildIndex; i < grid.transform.childCount; i++)
            {
                // Rows beyond those filled for this page are removed; Destroy takes effect at the
                // end of the frame, so childCount does not change while this loop runs.
                Destroy(grid.transform.GetChild(i).gameObject);
            }
            grid.repositionNow = true;
            // Moves the scroll view and scroll bar back to the top after the contents change.
            grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            sbar.value = 0f;
        }

        // 防务高于保护值且不在攻击冷却中的军团才能突袭、骚扰
        private bool CanAttack(UnionData data)
        {
            // Both conditions must hold; a defence equal to unionProtectDefence counts as
            // protected.
            return data.unionDefence > Singleton<GlobalConfig>.GetInstance().unionProtectDefence && Singleton<UnionDataReader>.GetInstance().CanInteractWithTagUnion(data.unionGuid);
        }

        /// <summary>
        /// Fills one row's name, level, hatred text and icon, and attaches or clears the Rob and
        /// Harass click handlers according to CanAttack.
        /// </summary>
        private void FillSingleLine(GameObject line, UnionData data)
        {
            line.transform.Find("UnionName").GetComponent<UILabel>().text = data.unionName;
            line.transform.Find("UnionLv").GetComponent<UILabel>().text = "LV" + data.level;
            string hatredStr = Singleton<UnionDataReader>.GetInstance().GetTagHatredText(data.hatred);
            line.transform.Find("Hatred").GetComponent<UILabel>().text = hatredStr;
            line.transform.Find("UnionIcon").GetComponent<UISprite>().spriteName = data.unionIcon.ToString();
            if (CanAttack(data)) // 这里要判断天团之间的距离
            {
                line.transform.Find("Protected").gameObject.SetActive(false);
                UIEventListener.Get(line.transform.Find("Rob").gameObject).onClick = OnClick;
                UIEventListener.Get(line.transform.Find("Harass").gameObject).onClick = OnClick;
            }
            else
            {
                // The Protected marker shows only when defence is at or below the threshold. A
                // union blocked only by CanInteractWithTagUnion has no marker, but its buttons
                // still have no handler.
                if (data.unionDefence <= Singleton<GlobalConfig>.GetInstance().unionProtectDefence)
                    line.transform.Find("Protected").gameObject.SetActive(true);
                else
                    line.transform.Find("Protected").gameObject.SetActive(false);
                UIEventListener.Get(line.transform.Find("Rob").gameObject).onClick = null;
                UIEventListener.Get(line.transform.Find("Harass").gameObject).onClick = null;
            }
        }

        /// <summary>
        /// An empty search box restores the reader's full list. Otherwise the list becomes
        /// FilterUnionByString's result, and the grid is rebuilt from it at the current pageNum.
        /// </summary>
        private void OnSearch()
        {
            if ("" == input.value)
            {
                list = Singleton<UnionDataReader>.GetInstance().unionDataList;
            }
            else
            {
                list = Singleton<UnionDataReader>.GetInstance().FilterUnionByString(input.value);
            }
            RefreshGrid();
        }

        private void EnemyBattleEnd(Vector3 pos)
        {
            // Invoke calls the named method on this component after 5 seconds.
            Invoke("ResetAllState", 5f);
        }

        private void OnClick(GameObject go)
        {
            // Close hands control back to the parent UnionPage by setting canOprate to true and
            // calling Refresh, then hides this page.
            if (go.name == "Close")
            {
                //隐藏自身
                gameObject.transform.parent.GetComponent<UnionPage>().canOprate = true;
                gameObject.transform.parent.GetComponent<UnionPage>().Refresh();
                gameObject.SetActive(false);
            }
            else if (go.name == "Rob")
            {
                // Rob and Harass both stop here, with a tip, when robTime is zero or below.
                if (Singleton<UnionDataReader>.GetInstance().robTime <= 0)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 231), null, 0, true, 0.8f); // "突袭时间已达上限！"
                    return;
                }
                // The target Guid is read from the row name of the button's parent and stored on
                // UnionDataReader before the checks, so it stays set even when a check below
                // returns.
                Singleton<UnionDataReader>.GetInstance().tagRobGuid = new Guid(go.transform.parent.name);
                if (Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid == Singleton<UnionDataReader>.GetInstance().tagRobGuid)
                {
                    // A row that is the player's own union is removed from the grid instead of
                    // attacked.
                    DeleteTagGridChild(Singleton<UnionDataReader>.GetInstance().tagRobGuid.ToString());
                    return;
                }
                if (!Singleton<UnionDataReader>.GetInstance().CanInteractWithTagUnion(Singleton<UnionDataReader>.GetInstance().tagRobGuid))
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 230), null, 0, true, 0.8f); // 距离过远 不能交互
                    return;
                }
                // Any troop UnionPage already holds is destroyed before a new main troop is
                // created. Setting canOprate to false locks the parent page; Close sets it back to
                // true.
                if (uPage.troop != null)
                {
                    uPage.troop.DestroyTroop();
                }
                uPage.troop = Singleton<War3>.GetInstance().AddMainTroop();
                uPage.canOprate = false;
                // Rob passes mode 1; Harass follows the same path and passes 2.
                Singleton<War3>.GetInstance().Go2Rob(uPage.troop, 1);
                //隐藏自身
                gameObject.SetActive(false);
            }
            else if (go.name == "Harass")
            {
                // Harass repeats every check in the Rob branch and differs only in the mode it
                // passes to Go2Rob.
                if (Singleton<UnionDataReader>.GetInstance().robTime <= 0)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 231), null, 0, true, 0.8f); // "突袭时间已达上限！"
                    return;
                }
                Singleton<UnionDataReader>.GetInstance().tagRobGuid = new Guid(go.transform.parent.name);
                if (Singleton<UnionDataReader>.GetInstance().myUnion.unionGuid == Singleton<UnionDataReader>.GetInstance().tagRobGuid)
                {
                    DeleteTagGridChild(Singleton<UnionDataReader>.GetInstance().tagRobGuid.ToString());
                    return;
                }
                if (!Singleton<UnionDataReader>.GetInstance().CanInteractWithTagUnion(Singleton<UnionDataReader>.GetInstance().tagRobGuid))
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 230), null, 0, true, 0.8f); // 距离过远 不能交互
                    return;
                }
                if (uPage.troop != null)
                {
                    uPage.troop.DestroyTroop();
                }
                uPage.troop = Singleton<War3>.GetInstance().AddMainTroop();
                uPage.canOprate = false;
                Singleton<War3>.GetInstance().Go2Rob(uPage.troop, 2);
                //隐藏自身
                gameObject.SetActive(false);
            }
            else if (go.name == "tishi")
            {
                // The rules panel opens from the tishi button and closes when its RDecCollider is
                // clicked.
                rulesDec.SetActive(true);
            }
            else if (go.name == "RDecCollider")
            {
                rulesDec.SetActive(false);
            }
            else if (go.name == "Pre")
            {
                //上一页
                if (pageNum > 1)
                {
                    pageNum--;
                    RefreshGrid();
                }
            }
            else if (go.name == "Next")
            {
                //下一页
                if (pageNum < maxPageNum)
                {
                    pageNum++;
                    RefreshGrid();
                }
            }
        }

        /// <summary>
        /// For each row, looks up the union by the Guid in the row's name. It then shows either a
        /// countdown to attackTime on both buttons or their normal texts.
        /// </summary>
        private void UpdateAllLabel()
        {
            DateTime now = Game.GetInstance().GetServerTime();
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                // Every grid child must be named with a Guid string, as RefreshGrid names it, or
                // the Guid constructor throws.
                UnionData ud = Singleton<UnionDataReader>.GetInstance().GetTagUnionData(new Guid(grid.transform.GetChild(i).name));
                if (ud == null)
                {
                    Debug.LogError(grid.transform.GetChild(i).name + "没有找到这个军团？");
                    continue;
                }
                TimeSpan ts = ud.attackTime - now;
                string str = "";
                if (ts > new TimeSpan(0))
                {
                    // For example, 1 h 5 min 9 s left shows "01:05:09" on both the Rob and Harass
                    // labels.
                    str = ts.Hours.ToString("D2") + ":" + ts.Minutes.ToString("D2") + ":" + ts.Seconds.ToString("D2");
                    grid.transform.GetChild(i).Find("Rob/Label").GetComponent<UILabel>().text = str;
                    grid.transform.GetChild(i).Find("Harass/Label").GetComponent<UILabel>().text = str;
                }
                else
                {
                    grid.transform.GetChild(i).Find("Rob/Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 928); // "发动突袭";
                    grid.transform.GetChild(i).Find("Harass/Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 927); // "骚扰"
                    //等时间更新结束后，恢复鼠标点击事件
                    if (CanAttack(ud))
                    {
                        UIEventListener.Get(grid.transform.GetChild(i).Find("Rob").gameObject).onClick = OnClick;
                        UIEventListener.Get(grid.transform.GetChild(i).Find("Harass").gameObject).onClick = OnClick;
                    }
                }
            }
        }

        private void Update()
        {
            UpdateAllLabel();
        }


    }

}
