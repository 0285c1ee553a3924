/*
 * Two pages for partner positions. PartnerPage builds rows of four slots from the partner-position
 * table and shows, for each slot, the troop holding it, an open marker or the unlock level. It
 * also lists the combination bonuses of fighting troops, each coloured by whether its partner
 * requirements are met. Clicking a slot hides the page and its parent and opens a shared
 * PartnerSelectPage, passing the slot number, the GUID of the troop there and a back reference.
 * PartnerSelectPage lists non-fighting troops, switches its button between deploy and remove,
 * sends the partner message and returns to PartnerPage, whose UpdateTroop later applies the result
 * to a single slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using USocket.Messages;
using BaseDef;

namespace CalriVex
{
    public class PartnerPage : UIPage
    {
        /// <summary>
        /// Slots per row; slot numbers are row * 4 + column + 1, so they start at 1.
        /// </summary>
        private const int MaxLineWidth = 4;

        /// <summary>
        /// Optional outer page, hidden while the select page is open and shown again when it
        /// closes.
        /// </summary>
        public GameObject parent = null;

        /// <summary>
        /// Created on the first slot click and reused afterwards; DestroyPage destroys it along
        /// with this page.
        /// </summary>
        private PartnerSelectPage selectPage = null;

        /// <summary>
        /// Slot objects in creation order; each is named with its slot number, and UpdateTroop
        /// matches slots by that name.
        /// </summary>
        private List<GameObject> listPos = new List<GameObject>();
        private UIGrid grid;

        private GameObject help;
        private UIGrid gridC;
        private GameObject itemC;



        public override void InitPage()
        {
            data.InitDM(gameObject);

            //层级
            gameObject.transform.localPosition = new Vector3(0,0,-4);

            grid = data.GetUIElem<UIGrid>("Grid");

            gridC = data.GetUIElem<UIGrid>("GridC");
            itemC = data.GetUIObject("ItemC");
            // The combination row template stays hidden; UpdateCombInfo clones it and activates
            // each clone.
            itemC.SetActive(false);

            //返回按钮事件
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Help")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Cancel")).onClick = OnClick;
            help = data.GetUIObject("HelpInfo");
            help.transform.localPosition = new Vector3(0, 0, -6);

            // Slots are built once, on init; later changes go through UpdateTroop.
            UpdateView();
        }
        /// <summary>
        /// Shows a row for each fighting troop that has combination data, at that troop's index in
        /// the list, reusing existing rows and destroying any extra. Each bonus group is green only
        /// if every required combination type is found among the partner troops other than the
        /// row's own troop; otherwise it is grey.
        /// </summary>
        private void UpdateCombInfo() 
        {         
            //找出出战部队组合属性
            List<TroopSelf> list = Game.GetInstance().mainShape.GetFilterTroopList(TROOP_BASEFILTER.FILTER_FIGHT, TROOP_TYPE.TYPE_ALL);
            // i is kept after the loop so that rows from index list.Count onward can be destroyed.
            int i = 0;
            for (; i < list.Count; i++)
            {
                TroopSelf lTroop = list[i];
                TroopCombData combData = Singleton<TroopDataReader>.GetInstance().GetTroopCombData(lTroop.armyData.cCombType);
                if (combData != null) 
                {
                    GameObject go;
                    // A row is added only when the grid has no child at this index yet.
                    if (i >= gridC.transform.childCount)
                    {
                        go = NGUITools.AddChild(gridC.gameObject, itemC);
                    }
                    else 
                    {
                        go = gridC.transform.GetChild(i).gameObject;
                    }
                    go.SetActive(true);

                    //查找武将列表找到该兵组的武将
                    List<TroopSelf> listTroop = Game.GetInstance().mainShape.GetFilterTroopList(TROOP_BASEFILTER.FILTER_PARTNER);
                    // Removes the row's own troop from the partner list so that it does not count
                    // toward its own bonus.
                    for (int k = 0; k < listTroop.Count; k++)
                    {
                        if (listTroop[k].guid == lTroop.guid)
                        {
                            listTroop.RemoveAt(k);
                            break;
                        }
                    }
                    go.transform.Find("Head").GetComponent<UISprite>().spriteName = lTroop.armyData.strICon;
                    go.transform.Find("Name").GetComponent<UILabel>().text = lTroop.armyData.strName;
                    //按照每组 填充 不同的效果
                    UILabel label = go.transform.Find("CombInfo").GetComponent<UILabel>();
                    label.text = "";
                    // Each group adds a yellow line with the skill name, then a description line
                    // that is grey unless the group is complete.
                    for (int j = 0; j < combData.listCombGroup.Count; j++) 
                    {
                        string hexColor = "[818481]";
                        // A group with no required types stays complete and shows green.
                        bool bCompletion = true;
                        for (int k = 0; k < combData.listCombGroup[j].listOther.Count; k++ ) 
                        {
                            if (HaveTroopBaseCombType(combData.listCombGroup[j].listOther[k], listTroop) == false)
                            {
                                bCompletion = false;
                                break;
                            }
                        }
                        if (bCompletion) 
                        {
                            hexColor = "[00ff00]";
                        }                       
                        SkillData pData = SkillReader.GetInstance().GetSkillData(combData.listCombGroup[j].dwEffectID);
                        label.text += "[ffe400]" + pData.name + "\n" + hexColor + pData.desc + "\n";
                    }
                }
            }
            // Destroys rows beyond the last fighting troop; e.g. 3 fighting troops and 5 rows
            // removes rows 3 and 4.
            for (; i < gridC.transform.childCount; i++)
            {
                Destroy(gridC.transform.GetChild(i).gameObject);
            }
            gridC.repositionNow = true;
        }

        /// <summary>
        /// True as soon as any troop in the list has the given combination type; false on an empty
        /// list.
        /// </summary>
        private bool HaveTroopBaseCombType(byte cType, List<TroopSelf> listTroop) 
        {
            for (int i = 0; i < listTroop.Count; i++)
            {
                if (listTroop[i].armyData.cCombType == cType)
                {
                    return true;
                }
            }         
            return false;
        }
        private void UpdateView()
        {
            //出战的武将
            List<TroopSelf> tlist = new List<TroopSelf>();
            // Collects the troops marked as partners; each one's wPartnerPos decides which slot
            // shows it.
            foreach (TroopSelf troop in Game.GetInstance().mainShape.m_mapTroop.Values)
            {
                if (troop.bPartner == true)
                {
                    tlist.Add(troop);
                }
            }

            //当前拥有的武将位置数
            int lineCount = Singleton<TroopDataReader>.GetInstance().dicPartnerPos.Count / MaxLineWidth;
            listPos.Clear();
            for (int i = 0; i < lineCount; i++)
            {
                // If the row prefab fails to load, that row is skipped and its slots never enter
                // listPos.
                GameObject prefab = ResourcesManager.GetInstance().Load("UI/TroopPackage/PartnerLine") as GameObject;
                if (null != prefab)
                {
                    GameObject line = NGUITools.AddChild(grid.gameObject, prefab);
                    // The row prefab needs at least four children, which are taken by index as the
                    // slot objects.
                    for (int j = 0; j < MaxLineWidth; j++)
                    {
                        GameObject go = line.transform.GetChild(j).gameObject;
                        UIEventListener listener = UIEventListener.Get(go);
                        listener.onClick = OnPosClick;

                        //该位置的位置信息
                        ushort wPos = (ushort)(i * MaxLineWidth + j + 1);
                        // e.g. row 1, column 2 gives slot 7; the number is stored as the object's
                        // name and parsed back on click.
                        go.name = wPos.ToString();

                        //查看是否上阵了该位置的武将
                        TroopSelf troop = null;
                        // The return value is ignored; troop stays null when no partner holds the
                        // slot.
                        HasTroopByPos(wPos, tlist, out troop);

                        //替换的guid 复制
                        go.transform.Find("Guid").GetChild(0).name = troop != null?troop.guid.ToString():Guid.Empty.ToString();
                        // The slot troop's GUID, or Guid.Empty for an empty slot, is kept as the
                        // name of the Guid child's first child; OnPosClick and UpdateTroop parse
                        // it back from there.
                        listPos.Add(go);
                        UpdatePosState(wPos, troop, go);
                    }
                }//end if
            }

            grid.repositionNow = true;

            UpdateCombInfo();
        }

        /// <summary>
        /// 删除界面的时候把打开的其他界面一并关闭 设置界面打开的时候  不和此界面冲突
        /// </summary>
        public override void DestroyPage()
        {
            // Unity defers Destroy to the end of the frame, so the select page is destroyed in the
            // same call.
            Destroy(gameObject);
            //删除兵组列表界面
            if (selectPage)
                selectPage.DestroyPage();
        }

        /// <summary>
        /// An occupied slot shows the troop's icon and name, an empty slot at or below the player's
        /// level shows the add and notice markers, and a locked slot shows its unlock level and
        /// gets no click handler.
        /// </summary>
        private void UpdatePosState(ushort wPos, TroopSelf troop, GameObject item)
        {
            //该位置已经上阵
            if (troop != null)
            {
                item.transform.Find("Head").GetComponent<UISprite>().spriteName = troop.armyData.strICon;
                item.transform.Find("Head").gameObject.SetActive(true);
                item.transform.Find("Lock").gameObject.SetActive(false);
                item.transform.Find("Notice").gameObject.SetActive(false);
                item.transform.Find("Add").gameObject.SetActive(false);
                item.transform.Find("Label").GetComponent<UILabel>().text = troop.armyData.strName;
                UIEventListener.Get(item).onClick = this.OnPosClick;
            }
            else
            {
                //当前等级已开启
                if (Game.GetInstance().mainShape.tagPPty.wLevel >= Singleton<TroopDataReader>.GetInstance().dicPartnerPos[wPos])
                {
                    item.transform.Find("Head").gameObject.SetActive(false);
                    item.transform.Find("Lock").gameObject.SetActive(false);
                    item.transform.Find("Notice").gameObject.SetActive(true);
                    item.transform.Find("Add").gameObject.SetActive(true);
                    item.transform.Find("Label").GetComponent<UILabel>().text = "";
                    UIEventListener.Get(item).onClick = this.OnPosClick;
                }
                else
                {
                    // Locked: the label shows the required level with the unlock suffix, and the
                    // click handler is removed.
                    item.transform.Find("Head").gameObject.SetActive(false);
                    item.transform.Find("Lock").gameObject.SetActive(true);
                    item.transform.Find("Notice").gameObject.SetActive(false);
                    item.transform.Find("Add").gameObject.SetActive(false);
                    item.transform.Find("Label").GetComponent<UILabel>().text = Singleton<TroopDataReader>.GetInstance().dicPartnerPos[wPos] + "级开启";
                    UIEventListener.Get(item).onClick = null;
                }
            }
        }

        /// <summary>
        /// Finds the first troop whose partner position equals pos; when none matches, troop is
        /// null and the result is false.
        /// </summary>
        private bool HasTroopByPos(ushort pos, List<TroopSelf> list, out TroopSelf troop)
        {
            troop = null;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].wPartnerPos == pos)
                {
                    troop = list[i];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Slot names must parse as ushort; locked slots have no handler, so their clicks never
        /// reach this method.
        /// </summary>
        private void OnPosClick(GameObject go)
        {
            //位置
            ushort wPos = ushort.Parse(go.name);

            // Hides this page and its parent before showing the select page; the select page's
            // buttons show them again.
            gameObject.SetActive(false);
            if (parent)
                parent.SetActive(false);

            if (null == selectPage)
            {
                selectPage = UIFactory.Creator<PartnerSelectPage>("UI/TroopPackage/", "PartnerSelectPage", true, true);
            }
            selectPage.gameObject.SetActive(true);

            selectPage.partnerPage = gameObject;
            //当前点击的位置
            selectPage.wPos = wPos;
            //选中的
            Guid guid = new Guid(go.transform.Find("Guid").GetChild(0).name);
            // Guid.Empty means the slot was empty, so no troop is replaced on deploy.
            selectPage.replaceGuid = guid;
            selectPage.gameObject.SetActive(true);

            selectPage.UpdateSelect();
            selectPage.UpdateTroopList();
        }

        private void OnClick(GameObject go)
        {
            if ("Close" == go.name)
            {
                // Destroys this page and its select page instead of hiding it, then shows the
                // parent again.
                DestroyPage();
                if (parent)
                    parent.SetActive(true);
            }
            else if ("Help" == go.name) 
            {
                help.SetActive(true);
            }
            else if ("Cancel" == go.name) 
            {
                help.SetActive(false);
            }
        }

        //替换武将列表同步信息
        /// <param name="bFight">true 出战 false 非出战列表</param>
        public void UpdateTroop(Guid guid, bool bFight, ushort wPos)
        {
            UpdateCombInfo();

            //出战中的武将更新
            for (int i = 0; i < listPos.Count; i++)
            {
                ushort pos = ushort.Parse(listPos[i].name);
                if (bFight)
                {
                    if (pos == wPos)
                    {
                        TroopSelf troop = Game.GetInstance().mainShape.GetTroop(guid);
                        // If the troop is not found, the slot is left as it is, but the loop still
                        // stops at that slot.
                        if (troop != null)
                        {
                            UpdatePosState(pos, troop, listPos[i]);
                            listPos[i].transform.Find("Guid").GetChild(0).name = guid.ToString();
                        }
                        break;
                    }
                }
                else 
                {
                    // Each slot's stored GUID is parsed back from its name to find where the
                    // removed troop sat.
                    Guid sel = new Guid(listPos[i].transform.Find("Guid").GetChild(0).name);
                    if (sel == guid)
                    {
                        UpdatePosState(pos, null, listPos[i]);
                        listPos[i].transform.Find("Guid").GetChild(0).name = Guid.Empty.ToString();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Troop picker for one partner slot, built on BaseTroopListView; PartnerPage.OnPosClick gives
    /// it the slot number, the replaced troop's GUID and a back reference.
    /// </summary>
    public class PartnerSelectPage : BaseTroopListView
    {
        public GameObject partnerPage;

        //选中替换武将界面
        public ushort wPos;

        //当前兵组的替换bGuid
        public Guid replaceGuid;

        private GameObject fightBtn;

        public override void InitPage()
        {
            // Set before base.InitPage so that the setting is already in place when the base
            // builds the list.
            SetNotice(false);
            //初始化兵组列表
            base.InitPage();

            data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);

            fightBtn = data.GetUIObject("FightPartner");
            UIEventListener.Get(fightBtn).onClick = this.OnClick;

            //返回按钮事件
            UIEventListener.Get(data.GetUIObject("Close")).onClick = OnClick;
        }

        public override void DestroyPage()
        {
            Destroy(gameObject);
        }

        public void UpdateView()
        {
            UpdateTroopList();
        }

        /// <summary>
        /// Limits the listed troops to the not-fighting filter.
        /// </summary>
        protected override void SetBaseFilter()
        {
            baseFilter = TROOP_BASEFILTER.FILTER_UNFIGHT;
        }

        /// <summary>
        /// Buttons are named with their list index; the highlight moves to the clicked one and the
        /// button text is refreshed.
        /// </summary>
        protected override void OnTroopClick(GameObject go)
        {
            indexSelect = int.Parse(go.name);
            for (int i = 0; i < troopBtnList.Count; i++)
            {
                troopBtnList[i].transform.Find("Selected").gameObject.SetActive(false);
            }
            go.transform.Find("Selected").gameObject.SetActive(true);

            UpdateSelect();
        }

        private void OnClick(GameObject go)
        {
            // Does nothing until a troop has been selected, while indexSelect is -1.
            if ("FightPartner" == go.name && -1 != indexSelect)
            {
                // A selected troop that is already a partner is sent with false to be removed; any
                // other is sent with true for slot wPos.
                TroopSelf troop = troopList[indexSelect];
                //如果当前选中的部队 替换之前是出战状态
                if (troop.bPartner)
                {
                    //从出战中卸下
                    NetManager.getInstance().SendPartnerFightMsg(troop.guid, false, wPos);
                }
                else 
                {
                    //出战武将
                    NetManager.getInstance().SendPartnerFightMsg(troop.guid, true, wPos);

                    //替换成功后 之前的兵组guid
                    if (Guid.Empty != replaceGuid)
                    {
                        // On deploy, the troop that held the slot is marked non-partner locally at
                        // once; GetTroop has to find it.
                        Game.GetInstance().mainShape.GetTroop(replaceGuid).bPartner = false;
                    }
                }
                
                // Both buttons close this page and show PartnerPage and its parent again.
                gameObject.SetActive(false);
                if (partnerPage)
                {
                    partnerPage.SetActive(true);
                    if (partnerPage.GetComponent<PartnerPage>().parent)
                        partnerPage.GetComponent<PartnerPage>().parent.SetActive(true);
                }  
            }
            else if ("Close" == go.name)
            {
                gameObject.SetActive(false);
                if (partnerPage)
                {
                    partnerPage.SetActive(true);
                    if (partnerPage.GetComponent<PartnerPage>().parent)
                        partnerPage.GetComponent<PartnerPage>().parent.SetActive(true);
                }  
            }
        }

        /// <summary>
        /// Labels the button as remove for a troop that is already a partner and as deploy
        /// otherwise; does nothing when no troop is selected.
        /// </summary>
        public void UpdateSelect()
        {
            if (-1 == indexSelect)
                return;

            if (troopList[indexSelect].bPartner)
            {
                fightBtn.transform.Find("Label").GetComponent<UILabel>().text = "下  阵";
            }
            else 
            {
                fightBtn.transform.Find("Label").GetComponent<UILabel>().text = "上  阵";
            }
        }
    }
}
