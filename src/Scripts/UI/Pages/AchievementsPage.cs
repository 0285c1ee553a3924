/*
 * Shows the player's achievement quests in a reusable grid, grouped as claimable, unfinished and
 * completed. A header shows achievement points, progress toward the next title, and the current
 * and next titles. InitPage caches the elements, wires click handlers and calls Refresh, which
 * UIPage's delayed update also triggers through UpdateView4Dely. Refresh rebuilds the three lists,
 * fills rows in that order by reusing existing grid children, and hides rows left over from a
 * longer earlier list. Each row is named with its quest ID, which GetReward reads back before
 * sending a finish-quest request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class AchievementsPage : UIPage
    {
        /// <summary>
        /// Row whose Selected marker is showing, so ShowSelect can turn it off when another row is
        /// clicked.
        /// </summary>
        private GameObject oldGo;
        private GameObject appeItem;
        private UISlider exp;
        private UIGrid grid;
        private UILabel curPoint;
        private UILabel expLabel;
        private UILabel cApp, nApp;
        private AudioClip getAward;
        /// <summary>
        /// Used only to prepare the row prefab's text before the prefab is instantiated.
        /// </summary>
        private UIDataManager textManager;

        /// <summary>
        /// Rebuilt by SortAchive on every Refresh; their order is the display order of the grid.
        /// </summary>
        private List<CQuestEx> listCando = new List<CQuestEx>();
        private List<CQuestEx> listUndo = new List<CQuestEx>();
        private List<CQuestEx> listDone = new List<CQuestEx>();

        public AchievementsPage()
        {
            oldGo = null;
            textManager = new UIDataManager();
        }

        public override void InitPage()
        {
            data.InitDM(gameObject);
            exp = data.GetUIElem<UISlider>("Exp");
            expLabel = exp.transform.Find("ExpLabel").GetComponent<UILabel>();
            grid = data.GetUIElem<UIGrid>("CropBox");
            curPoint = data.GetUIElem<UILabel>("CurPoint");
            cApp = gameObject.transform.Find("Appe/AppLabel").GetComponent<UILabel>();
            nApp = gameObject.transform.Find("Appe_1/AppLabel").GetComponent<UILabel>();
            appeItem = data.GetUIObject("AppeItem");
            // Hidden until the current-title or next-title button is clicked.
            appeItem.SetActive(false);

            getAward = ResourcesManager.GetInstance().Load("Audio/lingqu") as AudioClip;

            UIEventListener.Get(data.GetUIObject("Appe")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Appe_1")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("AppeItemCollider")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
            Refresh();
        }

        public override void DestroyPage()
        {
            GameObject.Destroy(gameObject);
            // The main UI reference may be unset, so it is checked before being shown again with
            // the achievement notice.
            if (Game.GetInstance().mainUI)
            {
                Game.GetInstance().mainUI.gameObject.SetActive(true);
                Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
            }
        }

        /// <summary>
        /// Called by UIPage a little over 0.1 seconds after DelyUpdate.
        /// </summary>
        protected override void UpdateView4Dely()
        {
            Refresh();
        }

        public void Refresh()
        {
            RefreshHead();
            SortAchive();
            

            
            // Each group starts where the previous one ended. Example: 2 claimable and 3
            // unfinished quests fill rows 0-1 and then 2-4, and completed quests start at row 5.
            AddGridChild(0, this.listCando);
            AddGridChild(listCando.Count, this.listUndo);
            AddGridChild(listCando.Count + listUndo.Count, this.listDone);


            // Rows beyond the filled count remain from an earlier, longer refresh; they are hidden
            // rather than destroyed.
            int index = listCando.Count + listUndo.Count + listDone.Count;
            int childCount = grid.transform.childCount;
            for (int i = index; i < childCount; i++)
            {
                var tras = grid.transform.GetChild(i);
                tras.gameObject.SetActive(false);
            }
            grid.repositionNow = true;
        }

        /// <summary>
        /// Shows the title panel for the current level (addLevel 0) or the next one (addLevel 1);
        /// at level 0 with addLevel 0 nothing is shown.
        /// </summary>
        private void UpdateAppeItem(byte addLevel)
        {
            uint exp = 0;
            AchieveData a = QuestManager.GetInstance().GetAchieveData(ref exp);

            if ( (a.aLevel + addLevel) <= 0 )
                return;

            a = QuestManager.GetInstance().GetAchieveData((byte)(a.aLevel + addLevel));
            appeItem.transform.Find("AppeName").GetComponent<UILabel>().text = a.designation;
            appeItem.transform.Find("JS").GetComponent<UILabel>().text = a.advanceJS.ToString();
            appeItem.transform.Find("XS").GetComponent<UILabel>().text = a.advanceXS.ToString();
            appeItem.transform.Find("HQ").GetComponent<UILabel>().text = a.advanceHQ.ToString();
            appeItem.SetActive(true);
        }
        /// <summary>
        /// Hides every grid row, whereas Refresh hides only the rows past the filled ones.
        /// </summary>
        private void ClearGrid()
        {
            int childCount = grid.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                grid.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 刷新称号信息及经验信息
        /// </summary>
        private void RefreshHead()
        {
            curPoint.text = Game.GetInstance().mainShape.dwAchievePoint.ToString();


            // GetAchieveData fills exp with the amount subtracted from the player's points, so the
            // bar shows the points beyond it over upExp. Example: 350 points, exp 300 and upExp
            // 200 give "50/200" and a slider value of 0.25.
            uint exp = 0;
            AchieveData a = QuestManager.GetInstance().GetAchieveData(ref exp);

            // An upExp of 0 shows a full bar and a fixed string instead, which also keeps the
            // division below from using zero.
            if (a.upExp == 0)
            {
                expLabel.text = StringUtil.GetInstance().GetString(StringUtil.TYPEDID.MAIN, 99);
                this.exp.value = 1f;
            }
            else
            {
                this.exp.value = (float)(Game.GetInstance().mainShape.dwAchievePoint - exp) / (float)(a.upExp);
                expLabel.text = (Game.GetInstance().mainShape.dwAchievePoint - exp) + "/" + a.upExp;
            }

            cApp.text = a.designation;
            UIEventListener.Get(cApp.transform.parent.gameObject).onClick = OnClick;

            nApp.text = "";
            // With no data for the next level, the next-title button is hidden, so
            // UpdateAppeItem(1) cannot be clicked then.
            a = QuestManager.GetInstance().GetAchieveData((byte)(a.aLevel + 1));
            if (a != null)
            {
                nApp.text = a.designation;
            }
            else
            {
                nApp.transform.parent.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Classifies every quest key in mapQuest and skips keys missing from either lookup. A
        /// completed flag wins over progress; otherwise, reaching nScale makes a quest claimable.
        /// </summary>
        private void SortAchive()
        {
            listCando.Clear();
            listUndo.Clear();
            listDone.Clear();
            var dict = Game.GetInstance().mainShape.mapQuest;
            foreach (var item in dict)
            {
                CQuestEx q = QuestManager.GetInstance().FindOtherQuest(item.Key);
                BaseDef.tagQuest tq = Game.GetInstance().mainShape.FindQuest(item.Key);
                if (q != null && tq != null)
                {
                    if (tq.bComplete)
                    {
                        listDone.Add(q);
                    }
                    else if (q.nCurScale >= q.nScale)
                    {
                        listCando.Add(q);
                    }
                    else
                    {
                        listUndo.Add(q);
                    }
                }
            }
        }


        /// <summary>
        /// Fills rows from start onward. An existing child at that index is reactivated and reused;
        /// otherwise the prefab is loaded, its text prepared and a new child added. The click
        /// handler is reassigned on every reuse.
        /// </summary>
        private void AddGridChild(int start, List<CQuestEx> list)
        {
            GameObject line = null;
            int index = start;

            for (int i = 0, count = list.Count; i < count; ++i)
            {
                if (index < grid.transform.childCount)
                {
                    line = grid.transform.GetChild(index).gameObject;
                    line.SetActive(true);
                }
                else
                {
                    line = ResourcesManager.GetInstance().Load("UI/Achievements/Achievements_Item") as GameObject;
                    textManager.InitText(line);
                    line = NGUITools.AddChild(grid.transform.gameObject, line);
                }

                UIEventListener.Get(line).onClick = ShowSelect;
                FillQuestData(line, list[i]);
                ++index;
            }
        }

        /// <summary>
        /// Resets every part of the row first, because rows are reused across refreshes and groups,
        /// then applies the reward and claim state.
        /// </summary>
        private void FillQuestData(GameObject line, CQuestEx quest)
        {
            // GetReward parses this quest ID back from the Get button's parent.
            line.name = quest.nID.ToString();
            BaseDef.tagQuest tq = Game.GetInstance().mainShape.FindQuest(quest.nID);
            if (tq == null)
            {
                Debug.LogError("玩家身上没有这个任务！nID = " + quest.nID);
                // Returns with only the name updated, so the row keeps whatever it showed before.
                return;
            }
            UILabel type = line.transform.Find("Get/Label").GetComponent<UILabel>();
            line.transform.Find("Get/Background").gameObject.SetActive(false);
            line.transform.Find("Get").GetComponent<UIPlaySound>().audioClip = null;
            type.text = StringUtil.GetInstance().GetString(StringUtil.TYPEDID.MAIN, 715);//需完成
            type.color = Color.grey;

            line.transform.Find("Diamod").gameObject.SetActive(false);
            line.transform.Find("Ac").gameObject.SetActive(false);
            UISprite icon = line.transform.Find("Icon").GetComponent<UISprite>();
            icon.spriteName = quest.strIcon;
            UILabel name = line.transform.Find("Name").GetComponent<UILabel>();
            name.text = StringUtil.GetInstance().GetString(StringUtil.TYPEDID.OTHERQUESTNAME, (uint)quest.nID);
            UILabel info = line.transform.Find("Info").GetComponent<UILabel>();
            info.text = StringUtil.GetInstance().GetString(StringUtil.TYPEDID.OTHERQUESTDES, (uint)quest.nID);
            UILabel progress = line.transform.Find("Progress").GetComponent<UILabel>();

            // Up to two rewards are shown: the first goods entry in the Diamod slot and the second
            // in the Ac slot.
            if (quest.listGoods.Count > 0)
            {
                line.transform.Find("Diamod").gameObject.SetActive(true);
                line.transform.Find("Diamod").GetComponent<UISprite>().spriteName = "11";
                line.transform.Find("Diamod/Number").GetComponent<UILabel>().text = CloverUtils.FormatShow(quest.listGoods[0].nCount);
            }

            if (quest.listGoods.Count > 1)
            {
                line.transform.Find("Ac").gameObject.SetActive(true);
                line.transform.Find("Ac").GetComponent<UISprite>().spriteName = "12";
                line.transform.Find("Ac/Number").GetComponent<UILabel>().text = CloverUtils.FormatShow(quest.listGoods[1].nCount);
            }

            if (tq.bComplete)
            {
                line.transform.Find("Get" + "/Background").gameObject.SetActive(true);
                line.transform.Find("Get" + "/Background").GetComponent<UISprite>().spriteName = "20";
                line.transform.Find("Get" + "/Background").GetComponent<UISprite>().MakePixelPerfect();

                //play sound
                line.transform.Find("Get").GetComponent<UIPlaySound>().audioClip = null;

                //text
                type.text = "";
            }
            else
            {
                // Only claimable rows get the award sound, white text and the GetReward handler. A
                // handler left on a reused row from an earlier state stays attached, and GetReward
                // rechecks the quest before sending anything.
                if (quest.nCurScale >= quest.nScale)
                {
                    line.transform.Find("Get" + "/Background").gameObject.SetActive(true);
                    line.transform.Find("Get" + "/Background").GetComponent<UISprite>().spriteName = "14";
                    line.transform.Find("Get" + "/Background").GetComponent<UISprite>().MakePixelPerfect();

                    //sound
                    line.transform.Find("Get").GetComponent<UIPlaySound>().audioClip = getAward;

                    //text
                    type.color = Color.white;
                    type.text = StringUtil.GetInstance().GetString(StringUtil.TYPEDID.MAIN, 716);//领取奖励

                    UIEventListener.Get(line.transform.Find("Get").gameObject).onClick = GetReward;
                }
            }

            progress.text = quest.nCurScale.ToString() + "/" + quest.nScale.ToString();
        }

        /// <summary>
        /// Dispatches on the clicked object's name, matching the objects wired in InitPage and
        /// RefreshHead.
        /// </summary>
        private void OnClick(GameObject go)
        {
            if ("Back" == go.name)
            {
                DestroyPage();
            }
            else if ("AppeItemCollider" == go.name)
            {
                appeItem.SetActive(false);
            }
            else if ("Appe" == go.name)
            {
                UpdateAppeItem(0);
            }
            else if ("Appe_1" == go.name)
            {
                UpdateAppeItem(1);
            }
        }

        /// <summary>
        /// Keeps a single selected row by hiding the previous row's marker before showing this
        /// one's.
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

        private void GetReward(GameObject go)
        {
            // go is the row's Get child, so its parent's name is the quest ID; int.Parse throws if
            // that name is not a number.
            int id = int.Parse(go.transform.parent.name);
            CQuestEx q = QuestManager.GetInstance().FindOtherQuest(id);
            BaseDef.tagQuest q2 = Game.GetInstance().mainShape.FindQuest(id);

            // The request is sent only for a quest that exists in both lookups, has reached nScale
            // and is not yet complete. The page is not refreshed here.
            if (q != null && q2 != null && q.nCurScale >= q.nScale && !q2.bComplete)
            {
                NetManager.getInstance().SendFinishQuestMsg(id);
            }
        }


        private void Update()
        {
        }
    }
}
