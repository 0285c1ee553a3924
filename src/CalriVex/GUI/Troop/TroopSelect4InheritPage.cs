/*
 * Lists candidate troops for TroopInheritPage and returns the chosen one to it. TroopInheritPage
 * sets inheritPage, leftTroop and both hide guids, then calls UpdateTroopList. FilterTroopList
 * drops those two troops and any troop at level 1 or below or in a fight. A click only greys the
 * troop's icon and records indexSelect. Confirm passes troopList[indexSelect] to the side named by
 * leftTroop and reopens the inherit page.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace CalriVex
{
    public class TroopSelect4InheritPage : BaseTroopListView
    {
        /// <summary>
        /// 部队继承页面
        /// </summary>
        public TroopInheritPage inheritPage;
        /// <summary>
        /// 需要过滤掉的左侧部队
        /// </summary>
        public Guid hideGuidLeft = Guid.Empty;
        /// <summary>
        /// 需要过滤掉的右侧部队
        /// </summary>
        public Guid hideGuidRight = Guid.Empty;
        /// <summary>
        /// True when the chosen troop goes to the left side; TroopInheritPage sets it before
        /// opening this page.
        /// </summary>
        public bool leftTroop;

        public override void InitPage()
        {
            SetNotice(false);
            base.InitPage();

            data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);
            UIEventListener.Get(data.GetUIObject("Confirm")).onClick = OnClick;
            UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
        }

        /// <summary>
        /// Left empty: TroopInheritPage.DestroyPage destroys this page's object.
        /// </summary>
        public override void DestroyPage()
        {
        }

        protected override void SetBaseFilter() 
        {
            baseFilter = BaseDef.TROOP_BASEFILTER.FILTER_ALL_BUTP;
        }

        protected override void OnTroopClick(GameObject go) 
        {
            indexSelect = int.Parse(go.name);
            GameObject icon = null;
            // Every icon is reset to white before the clicked one is greyed, so only one looks
            // selected.
            for (int i = 0; i < troopBtnList.Count; i++)
            {
                icon = troopBtnList[i].transform.Find("TroopIcon").GetComponent<UITexture>().gameObject;
                icon.GetComponent<UITexture>().color = Color.white;
            }
            icon = go.transform.Find("TroopIcon").GetComponent<UITexture>().gameObject;
            icon.GetComponent<UITexture>().color = Color.gray;
          
        }

        protected override void FilterTroopList(List<TroopSelf> troopList)
        {
            // With no right troop guid the list is emptied and nothing can be picked.
            if (hideGuidRight == Guid.Empty)
            {
                troopList.Clear();
                return;
            }
            List<TroopSelf> removeObj = new List<TroopSelf>();
            for (int i = 0; i < troopList.Count; i++)
            {
                if(troopList[i].guid == hideGuidLeft || troopList[i].guid == hideGuidRight)
                {
                    removeObj.Add(troopList[i]);
                    continue;
                }
                if(troopList[i].tagTPty.wLevel <= 1)
                {
                    removeObj.Add(troopList[i]);
                    continue;
                }
                if(troopList[i].IsFight())
                {
                    removeObj.Add(troopList[i]);
                    continue;
                }
            }
            for (int i = 0; i < removeObj.Count; i++)
            {
                troopList.Remove(removeObj[i]);
            }
        }

		#region 监听
        private void OnClick(GameObject go)
        {
            if ("Confirm" == go.name)
            {
                // An indexSelect of -1 is taken as no selection; Confirm then does nothing and the
                // page stays open.
                if(-1 != indexSelect)
                {
                    gameObject.SetActive(false);                    
                    if (leftTroop)
                    {
                        inheritPage.UpdateLeftTroop(troopList[indexSelect]);
                    }
                    else
                    {
                        inheritPage.UpdateRightTroop(troopList[indexSelect]);
                    }
                    inheritPage.gameObject.SetActive(true);
                }
            }
			else if("Back" == go.name)
			{
				gameObject.SetActive(false);
                inheritPage.gameObject.SetActive(true);
			}
        }
		#endregion
    }
}
