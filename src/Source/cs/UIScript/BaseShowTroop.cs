/*
 * Abstract page base that lists the player's troops in rows of four with type and grade filter
 * popups. InitPage wires every popup child and the Type and Grade buttons to OnClick, hides both
 * popups, and builds the list with no filter. Choosing a popup entry stores the filter and
 * rebuilds. Every troop button reports to OnTroopClick, which each subclass implements.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
	public abstract class BaseShowTroop : UIPage
	{
		/// <summary>
		/// A float, so the division yields fractions for Ceil: 9 troops give 2.25, which rounds up
		/// to 3 rows.
		/// </summary>
		private const float maxLineCount = 4f;
		
		public UIGrid grid;
		public GameObject filterType;
		public GameObject filterGrade;

		protected BaseDef.TROOP_BASEFILTER baseFilter;
		protected List<TroopSelf> troopList;

		protected List<GameObject> troopBtnList;
		protected int indexSelect;
		private BaseDef.TROOP_TYPE typeSelect;
		private byte XDSelect;
		
		protected abstract void OnTroopClick(GameObject go);

		public BaseShowTroop()
		{
			troopList = new List<TroopSelf>();
			troopBtnList = new List<GameObject>();
			indexSelect = -1;
			typeSelect = BaseDef.TROOP_TYPE.TYPE_ALL;
			// TYPE_ALL with grade 0 is the starting filter.
			XDSelect = 0;
		}
		
		public override void InitPage()
		{
			data.InitDM(gameObject);
			grid = data.GetUIElem<UIGrid>("Grid");
			this.filterType = data.GetUIObject("Filter_Type");
			for (int i = 0; i < this.filterType.transform.childCount; i++) 
			{
				UIEventListener.Get(this.filterType.transform.GetChild(i).gameObject).onClick = OnClick;
			}
			this.filterType.SetActive(false);

			this.filterGrade = data.GetUIObject("Filter_Grade");
			for (int i = 0; i < this.filterGrade.transform.childCount; i++) 
			{
				UIEventListener.Get(this.filterGrade.transform.GetChild(i).gameObject).onClick = OnClick;
			}
			this.filterGrade.SetActive(false);
			
			this.UpdateTroopList(this.typeSelect, this.XDSelect);
			
			UIEventListener.Get(data.GetUIObject("Type")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Grade")).onClick = OnClick;
		}
		
		public override void DestroyPage()
		{}

		public void UpdateTroopList()
		{
			this.UpdateTroopList(this.typeSelect, this.XDSelect);
		}
		
		private void UpdateTroopList(BaseDef.TROOP_TYPE type, byte XD)
		{
			this.troopList.Clear();
			// The list comes from GetFilterTroopList with the subclass's baseFilter.
			this.troopList = Game.GetInstance().mainShape.GetFilterTroopList(this.baseFilter, type, XD);
			this.troopBtnList.Clear();
			for (int i = 0; i < this.grid.transform.childCount; i++) 
			{
				// Destroy is deferred to frame end, so the loop sees a stable childCount.
				Destroy(grid.transform.GetChild(i).gameObject);
			}
			int line = (int)Mathf.Ceil(this.troopList.Count / maxLineCount);
			for (int i = 0; i < line; i++)
			{
				GameObject oLine = null;
				// The row prefab path depends on uiID, and only these two page IDs are handled.
				if (this.uiID == "TroopSelectPage")
				{
					oLine = ResourcesManager.GetInstance().Load("UI/TroopSelect/TroopLine") as GameObject;
				}
				else if (this.uiID == "TroopPackagePage")
				{
					oLine = ResourcesManager.GetInstance().Load("UI/TroopPackage/TroopLine") as GameObject;
				}
				
				oLine = NGUITools.AddChild(this.grid.gameObject, oLine);
				
				for (int j = 0; j < maxLineCount; j++)
				{
					// Index is row*4+column; the last row fills only the slots it has troops for.
					int index = i * (int)maxLineCount + j;
					if (index < this.troopList.Count)
					{
						Transform posBtn = oLine.transform.GetChild(j);
						// The button's name is its index into troopList.
						posBtn.name = index.ToString();
						posBtn.transform.Find("Border").GetComponent<UITexture>().mainTexture 
							= ResourcesManager.GetInstance().Load("Texture/Cards/XD" + this.troopList[index].tagTPty.XD) as Texture;
						posBtn.transform.Find("TroopIcon").GetComponent<UITexture>().mainTexture
							= ResourcesManager.GetInstance().Load(this.troopList[index].armyData.strICon) as Texture;
						// The in-battle label is shown only on the package page.
						if (this.uiID == "TroopPackagePage" && this.troopList[index].IsFight())
						{
							posBtn.transform.Find("Label").gameObject.SetActive(true);
						}
						UIEventListener.Get(posBtn.gameObject).onClick = OnTroopClick;
						this.troopBtnList.Add(posBtn.gameObject);
					}
				}
			}
			this.grid.GetComponent<UIGrid>().repositionNow = true;
		}
		
		private void OnClick(GameObject go)
		{
			if ("Type" == go.name)
			{
				this.filterType.SetActive(true);
				return;
			}
			
			if (go.name.StartsWith("TYPE_"))
			{
				this.filterType.SetActive(false);
				// The whole child name must be a TROOP_TYPE member name; Enum.Parse throws
				// otherwise.
				this.typeSelect = (BaseDef.TROOP_TYPE)Enum.Parse(typeof(BaseDef.TROOP_TYPE), go.name);
				this.UpdateTroopList(this.typeSelect, this.XDSelect);
				return;
			}

			if ("Grade" == go.name)
			{
				this.filterGrade.SetActive(true);
				return;
			}

			if (go.name.StartsWith("Grade_"))
			{
				this.filterGrade.SetActive(false);
				// Drops the six characters of "Grade_", so "Grade_3" gives grade 3; byte.Parse
				// throws on a non-number.
				this.XDSelect = byte.Parse(go.name.Substring(6));
				this.UpdateTroopList(this.typeSelect, this.XDSelect);
				return;
			}
		}
	}
}
