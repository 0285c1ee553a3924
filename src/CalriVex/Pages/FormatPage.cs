/*
 * Shows the formation list on the left and, on the right, the selected formation's troop
 * requirements, current-level buffs and next-level star cost, and sends activate, level-up and
 * reset requests to the server. Every selection goes through UpdateRight: it stores the ID in
 * wSelectID, rebuilds the list so the Selected marker follows, then fills the detail labels and
 * decides which action buttons appear. List lines are named by formation ID, and OnFormClick
 * parses that name back to reselect. The action buttons send wSelectID, so UpdateRight must have
 * accepted an ID first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    /// <summary>
    /// 阵法界面：左边阵法列表，右边选中阵法的条件、加成，激活/提升/重置
    /// </summary>
    public class FormatPage : UIPage
    {
        /// <summary>
        /// Set by the opener and shown again when Close is pressed, if it is set.
        /// </summary>
        public GameObject parent;

        private UIGrid grid;
        /// <summary>
        /// Holds the ID of the formation shown on the right. It stays zero until UpdateRight
        /// accepts an ID, and the action buttons send it as is.
        /// </summary>
        private ushort wSelectID;

        public override void InitPage()
        {
            data.InitDM(gameObject);

            grid = data.GetUIElem<UIGrid>("Grid");
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Activate")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("LevelUp")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Reset")).onClick = OnClick;

            // Selects the first formation in the dictionary's enumeration order, because the loop
            // breaks after one key. An empty table leaves the right side unfilled.
            foreach (ushort wID in Singleton<ArmyDataReader>.GetInstance().dicArmyForm.Keys)
            {
                UpdateRight(wID);
                break;
            }
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        private void UpdateList()
        {
            MainPlayer player = Game.GetInstance().mainShape;
            int i = 0;
            foreach (ArmyFormData form in Singleton<ArmyDataReader>.GetInstance().dicArmyForm.Values)
            {
                GameObject line = null;
                // Existing grid children are reused by position, and only the shortfall is
                // instantiated, so repeated refreshes don't pile up lines.
                if (i < grid.transform.childCount)
                {
                    line = grid.transform.GetChild(i).gameObject;
                }
                else
                {
                    line = ResourcesManager.GetInstance().Load("UI/Format/FormatLine") as GameObject;
                    line = NGUITools.AddChild(grid.gameObject, line);
                }
                // The name holds the formation ID so OnFormClick can parse it back.
                line.name = form.wID.ToString();
                line.transform.Find("Name").GetComponent<UILabel>().text = form.strName;
                line.transform.Find("Level").GetComponent<UILabel>().text = "Lv" + player.GetArmyformLevel(form.wID);
                line.transform.Find("Active").gameObject.SetActive(form.wID == player.wActivatedArmyformID);
                line.transform.Find("Selected").gameObject.SetActive(form.wID == wSelectID);
                UIEventListener.Get(line).onClick = OnFormClick;
                i++;
            }
            // Makes the grid lay out its children again on its next update.
            grid.repositionNow = true;
        }

        //显示阵法详情(服务器回复激活/提升/重置后也调用)
        public void UpdateRight(ushort wFormID)
        {
            ArmyFormData form = Singleton<ArmyDataReader>.GetInstance().GetArmyformData(wFormID);
            // An unknown ID leaves both the selection and the view unchanged.
            if (form == null)
            {
                return;
            }
            wSelectID = wFormID;
            UpdateList();

            MainPlayer player = Game.GetInstance().mainShape;
            ushort wLevel = player.GetArmyformLevel(wFormID);
            data.GetUIElem<UILabel>("FormName").text = form.strName;
            data.GetUIElem<UILabel>("FormDesc").text = form.strDesc;
            data.GetUIElem<UILabel>("FormLevel").text = "Lv" + wLevel;
            data.GetUIElem<UILabel>("Star").text = player.wStar.ToString();

            //出战部队数量是否满足条件，按部队类型(1步兵 2机械 3坦克)统计
            List<TroopSelf> listFight = player.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_FIGHT, BaseDef.TROOP_TYPE.TYPE_ALL);
            // Index 0 counts all fighting troops, and indexes 1 to 3 count each troop type. A type
            // outside 1..3 is counted only in the total.
            int[] have = new int[4];
            have[0] = listFight.Count;
            foreach (TroopSelf troop in listFight)
            {
                if (troop.tagTPty.wType > 0 && troop.tagTPty.wType < have.Length)
                {
                    have[troop.tagTPty.wType]++;
                }
            }
            // need lines up with have by index. For example, with 5 fighters of which 2 are
            // infantry, and a requirement of total 4 and infantry 3, the labels show 5/4 in green
            // and 2/3 in red, and bReach ends false.
            byte[] need = new byte[] { form.cTotalNum, form.cInfantryNum, form.cMachineryNum, form.cTankNum };
            bool bReach = true;
            for (int i = 0; i < need.Length; i++)
            {
                UILabel label = data.GetUIElem<UILabel>("Need" + i);
                label.text = have[i] + "/" + need[i];
                label.color = have[i] >= need[i] ? Color.green : Color.red;
                bReach = bReach && have[i] >= need[i];
            }

            //当前等级的加成
            string buff = "";
            // Buffs are shown for the current level. A level with no entry, or a buff ID missing
            // from BuffReader, adds nothing to the text.
            ArmyFormUp up = form.GetArmyFormUp(wLevel);
            if (up != null)
            {
                for (int i = 0; i < up.listBuff.Count; i++)
                {
                    BuffData buffData = Singleton<BuffReader>.GetInstance().GetBuff(up.listBuff[i]);
                    if (buffData != null)
                    {
                        buff += buffData.buffDesc + "\n";
                    }
                }
            }
            data.GetUIElem<UILabel>("Buff").text = buff;

            //下一级消耗的星
            ArmyFormUp next = form.GetArmyFormUp((ushort)(wLevel + 1));
            data.GetUIElem<UILabel>("Cost").text = next != null ? next.wStarNum.ToString() : StringUtil.GetInstance().GetString(14, 99);

            // Activate needs the formation learned (level above 0), all four counts met, and the
            // formation not already active. Reset shows only above level 1.
            data.GetUIObject("Activate").SetActive(wLevel > 0 && bReach && wFormID != player.wActivatedArmyformID);
            data.GetUIObject("LevelUp").SetActive(next != null && player.wStar >= next.wStarNum);
            data.GetUIObject("Reset").SetActive(wLevel > 1);
        }

        private void OnFormClick(GameObject go)
        {
            // The line name was set to the formation ID in UpdateList.
            UpdateRight(ushort.Parse(go.name));
        }

        private void OnClick(GameObject go)
        {
            if ("Close" == go.name)
            {
                DestroyPage();
                if (parent != null)
                {
                    parent.SetActive(true);
                }
            }
            else if ("Activate" == go.name)
            {
                NetManager.getInstance().SendArmyformActivate(wSelectID);
            }
            else if ("LevelUp" == go.name)
            {
                NetManager.getInstance().SendArmyformLevelUp(wSelectID);
            }
            else if ("Reset" == go.name)
            {
                NetManager.getInstance().SendArmyformReset(wSelectID);
            }
        }
    }
}
