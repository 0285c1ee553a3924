/*
 * Lists the player's troops under the FILTER_ALL_BUTP base filter and lets the user put the
 * selected troop into or out of the fight line-up through NetManager. Clicking a troop marks it
 * selected and relabels the Fight button to match its current state. Fight sends the toggle
 * message and redraws the list. Back destroys this page and re-shows whichever of commanderPage or
 * pvpPage is assigned.
 */
using UnityEngine;
using System;

namespace CalriVex {
	public class SpartanSelectPage : BaseTroopListView 
	{
		public CommanderPage commanderPage;
		public PVPPage       pvpPage;
		
		private GameObject btn;

		public Guid selectTroopIDInParentPage;
		
		public override void InitPage ()
		{
            SetNotice(false);
			base.InitPage();
			data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);
			btn = data.GetUIObject("Fight");
			UIEventListener.Get(btn).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
		}
		
		public override void DestroyPage()
		{
			Destroy(gameObject);
		}
		
		public void UpdateView()
		{
			UpdateTroopList();
		}
		
		protected override void SetBaseFilter()
		{
            baseFilter = BaseDef.TROOP_BASEFILTER.FILTER_ALL_BUTP;
		}
		
		protected override void OnTroopClick (GameObject go)
        {     
           	// The button's GameObject name is parsed as its index into troopList, so every troop
           	// button must be named with its position. All Selected markers are cleared before the
           	// clicked one is lit.
           	indexSelect = int.Parse(go.name);
            for(int i=0; i<troopBtnList.Count; i++)
            {
                troopBtnList[i].transform.Find("Selected").gameObject.SetActive(false);
            }
            go.transform.Find("Selected").gameObject.SetActive(true);
			if(troopList[indexSelect].IsFight())
			{
				btn.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 207);
			}
			else
			{
				btn.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 208);
			}
        }
        
        void OnClick(GameObject go)
        {
          	// Fight does nothing while indexSelect is -1, which is the case until a troop has been
          	// clicked.
          	if("Fight" == go.name && -1 != indexSelect)
          	{
          		TroopSelf troop = troopList[indexSelect];
                if(troop.IsFight())
                {
                    NetManager.getInstance().SendTroopFightMsg(System.Guid.Empty, false, troop.guid);
                    Debug.Log(troop.guid + " 下阵");
                }
                else
                {
                    NetManager.getInstance().SendTroopFightMsg(troopList[indexSelect].guid, true);
                }
                UpdateTroopList();
          	}
			else if("Back" == go.name)
			{
				Back();
			}
        }

		void Back()
		{
			// The page is destroyed before the parent is re-shown. If both parents are assigned,
			// only commanderPage is restored, along with its model and a view refresh.
			DestroyPage();
            if(commanderPage)
            {
                commanderPage.gameObject.SetActive(true);
                commanderPage.model.SetActive(true);
                commanderPage.UpdateView();
            }
            else if(pvpPage)
            {
                pvpPage.gameObject.SetActive(true);
			}
			
		}
	}
}
