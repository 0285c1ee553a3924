/*
 * Lists troops to pick for the disintegrate machine page, keeping the selection in
 * disMpage.dicSelectState keyed by list index. The base list uses FILTER_UNFIGHT. FilterTroopList
 * then keeps only troops with PJ 0 at level 1 that are not partners, sorted by ascending XD. A
 * click toggles a troop through disMpage, which also decides whether more can be chosen.
 * HideAllSelected rebuilds the state map with one false entry per troop, and Refresh redraws the
 * marks from that map, so disMpage must be assigned before any of these run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
    public class TroopSelect4DisPage : BaseTroopListView
    {
        public DisintegrateMechinePage disMpage;

        public override void InitPage()
        {
            SetNotice(false);
            base.InitPage();

            data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);
            UIEventListener.Get(data.GetUIObject("Confirm")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;

            gameObject.SetActive(false);
        }

        /// <summary>
        /// 销毁控件
        /// </summary>
        public override void DestroyPage()
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        protected override void SetBaseFilter() 
        {
            baseFilter = BaseDef.TROOP_BASEFILTER.FILTER_UNFIGHT;
        }

        public void RefreshTroop()
        {
            UpdateTroopList();
            HideAllSelected();
        }

        public void HideAllSelected()
        {
            for (int i = 0, imax = troopBtnList.Count; i < imax; i++)
            {
                troopBtnList[i].transform.Find("Selected").gameObject.SetActive(false);
            }

            // Key i matches troopList[i], so the state follows the current sort order; for five
            // troops, keys 0..4 are all false.
            disMpage.dicSelectState.Clear();
            for (int i = 0, imax = troopList.Count; i < imax; i++)
            {
                disMpage.dicSelectState.Add(i, false);
            }
        }

        public void Refresh()
        {
            UpdateTroopList();
           
            for (int i = 0, imax = troopBtnList.Count; i < imax; i++)
            {
                // Reads the stored state for each button index; Refresh keeps the map as it is and
                // only redraws from it.
                bool isActive = disMpage.dicSelectState[i];
                troopBtnList[i].transform.Find("Selected").gameObject.SetActive(isActive);
            }

            
        }

        /// <summary>
        /// Returns null for an index past the end of the list.
        /// </summary>
        public TroopSelf GetTagIndexTroop(int index)
        {
            if (index >= troopList.Count)
            {
                return null;
            }
            return troopList[index];
        }

        protected override void OnTroopClick(GameObject go) 
        {
            int index = int.Parse(go.name);
            // A new selection is refused with a tip when disMpage reports no room; deselecting is
            // allowed at any time.
            if(false == disMpage.IsSelected(index) && false == disMpage.CanChooseMore())
            {
                Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 50));
                return;
            }
            disMpage.ChangeSelectedState(index);
            GameObject showTag = go.transform.Find("Selected").gameObject;
            // The mark is flipped locally, not read back from disMpage.
            showTag.SetActive(!showTag.activeSelf);
        }

        protected override void FilterTroopList(List<TroopSelf> troopList)
        {
            List<TroopSelf> removeObj = new List<TroopSelf>();
            for (int i = 0, imax = troopList.Count; i < imax; i++)
            {
                // Troops with PJ above 0, level above 1 or bPartner set are collected here and
                // removed after the scan, so no index shifts during the loop.
                if (troopList[i].armyData.PJ > 0 || troopList[i].tagTPty.wLevel > 1 || troopList[i].bPartner)
                {
                    removeObj.Add(troopList[i]);
                }
            }
            for (int i = 0, imax = removeObj.Count; i < imax; i++)
            {
                troopList.Remove(removeObj[i]);
            }
            troopList.Sort(Func4Sort);
        }

        /// <summary>
        /// Orders by armyData.XD ascending, e.g. XD 2 before XD 5. Equal XD returns 0, and
        /// List.Sort does not keep the earlier order of such troops.
        /// </summary>
        int Func4Sort(TroopSelf troop1, TroopSelf troop0)
        {
            int iRet = 0;
            if(troop1.armyData.XD > troop0.armyData.XD)
            {
                iRet = 1;
            }
            else if(troop1.armyData.XD < troop0.armyData.XD)
            {
                iRet = -1;
            }
            return iRet;
        }


        private void OnClick(GameObject go)
        {
            // Back and Confirm do the same thing: hide this page and let disMpage refresh from the
            // current selection.
            if ("Back" == go.name)
            {
                gameObject.SetActive(false);
                disMpage.Refresh();
            }
            else if ("Confirm" == go.name)
            {
                gameObject.SetActive(false);             
                disMpage.Refresh();
            }
        }
    }
}
