/*
 * Builds the troop album, a list of every recruitable troop with its unlock conditions and three
 * grade icons, greyed until owned. InitPage groups owned troops by army ID rounded down to tens
 * and keeps the highest ID in each group. It then makes one AlbumTroopData per recruit-table entry
 * and simulates a Tank click. Each tab click sets curSelectedType, moves the highlight, filters
 * troopList into curSelectedList, and calls Refresh. Refresh reuses grid rows, loads more as
 * needed and destroys extras. Back destroys the page and shows the main UI again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
	public class AlbumTroopData
	{
		public ushort uTroopID;
		public tagRecuitData conditions;	/// 获得条件
		public byte gotState;				/// 获得状态，0 为全部未获得，1 为低级已获得，2 为低级和高级都已获得

		public ushort wType; /// 部队类型

		/// <summary>
		/// Gives conditions a default object; InitTroopList replaces it with the recruit entry.
		/// </summary>
		public AlbumTroopData()
		{
			conditions = new tagRecuitData ();
		}
	}


	public class AlbumPage : UIPage
	{
		private UIDataManager textManager;
		private UIGrid grid;
		
		private GameObject oldGo;
		/// <summary>
		/// 255 matches no tab value (0 to 3), so the first Refresh is never skipped.
		/// </summary>
		private ushort  preSelectedType = 255;
		/// <summary>
		/// Sprite names swapped onto a tab's Background by ShowSelect.
		/// </summary>
		private string unSelected = "2";
		private string selected = "3";
		
		private Dictionary<ushort, TroopSelf> ownTroopDic; /// 每种部队类型所拥有的最高等级部队

		private List<AlbumTroopData> troopList;
		private List<AlbumTroopData> curSelectedList;
		private ushort curSelectedType;
		private UIScrollBar scroll;
		
		public AlbumPage() 
		{
			textManager = new UIDataManager();
			troopList = new List<AlbumTroopData>();
			curSelectedList = new List<AlbumTroopData>();
			ownTroopDic = new Dictionary<ushort, TroopSelf>();
		}
		
		public override void InitPage()
		{
			// 配置text数据
			data.InitDM(gameObject);
			grid = data.GetUIElem<UIGrid>("CropBox");
			scroll = data.GetUIElem<UIScrollBar>("ScrollBar");
			
			InitTroopList();
			
			
			// 注册功能事件
			UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Selectall")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Infantry")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Tank")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Artillery")).onClick = OnClick;
		}
		
		public override void DestroyPage()
		{
			UnityEngine.Object.Destroy(gameObject);
			Game.GetInstance().mainUI.gameObject.SetActive(true);
		}

		/// <summary>
		/// 将添加的部队按照类型进行排序，形成类型对应最高级的字典
		/// </summary>
		/// <param name="troop">Troop.</param>
		void AddTagTroop2OwnDic(TroopSelf troop)
		{
			// Integer division drops the last digit, so ID 1034 is grouped under key 1030. A later
			// troop replaces the stored one only if its ID is higher.
			ushort armyType = (ushort)(troop.tagTPty.wArmyID / 10 * 10);
			if (this.ownTroopDic.ContainsKey (armyType)) 
			{
				if (this.ownTroopDic[armyType].tagTPty.wArmyID < troop.tagTPty.wArmyID)
					this.ownTroopDic[armyType] = troop;
			} 
			else 
			{
				ownTroopDic.Add(armyType, troop);
			}
		}
		
		void InitTroopList()
		{
			// 从所有已拥有部队中，初始化部队等级字典
			foreach (KeyValuePair<System.Guid, TroopSelf> kv in Game.GetInstance().mainShape.m_mapTroop)
			{
				AddTagTroop2OwnDic(kv.Value);
			}
			
			Dictionary<ushort, tagRecuitData> dic = Singleton<RecruitReader>.GetInstance ().dicRecuit;
			foreach (var item in dic)
			{
				AlbumTroopData albumData = new AlbumTroopData();
				albumData.uTroopID = item.Value.uTroopID;
				albumData.conditions = item.Value;
				
				ArmyData armyData = Singleton<ArmyDataReader>.GetInstance().GetArmyData(albumData.uTroopID);
				// Recruit entries missing from the army table are logged and left out of the
				// album.
				if (armyData == null)
				{
					Debug.LogError("recruit_c里配置的部队ID为" + albumData.uTroopID + "的部队没有在Armylist中找到！");
					continue;
				}
				albumData.wType = armyData.wType;
				
				albumData.gotState = SetTroopGotState(albumData.uTroopID);
				
				this.troopList.Add(albumData);
			}

			// Opens on the Tank tab; Refresh runs because preSelectedType is still 255.
			this.OnClick (data.GetUIObject ("Tank"));
		}


		/// <summary>
		/// 设置部队获得状态，0 为全部未获得，1 为低级已获得，2 为低级和高级都已获得
		/// </summary>
		/// <returns>The troop got state.</returns>
		/// <param name="uTroopID">U troop I.</param>
		byte SetTroopGotState(ushort uTroopID)
		{
			byte state = 0;
			// The recruit ID is looked up directly among the tens-rounded keys. The last digit of
			// the highest owned ID gives the state: ending 0 gives 1, 2 gives 2, 4 gives 3.
			if (ownTroopDic.ContainsKey((ushort)uTroopID))
			{
				state = (byte)(ownTroopDic[(ushort)uTroopID].tagTPty.wArmyID % 10 / 2 + 1);
			}
			return state;
		}

		/// <summary>
		/// Refresh this list.根据当前所选显示图鉴列表
		/// </summary>
		void Refresh()
		{
			// 根据当前选中的部队类型，来更新图鉴列表
			if (this.preSelectedType == this.curSelectedType) return;

			for (int i = 0, max = this.curSelectedList.Count; i < max; i++)
			{
				GameObject go = null;
				// Existing rows are refilled by index, and prefab copies are added only past the
				// current child count.
				if (i < this.grid.transform.childCount)
				{
					go = this.grid.transform.GetChild(i).gameObject;
				}
				else
				{
					go = ResourcesManager.GetInstance().Load("UI/Album/AlbumItem") as GameObject;
					// Texts are set up on the loaded prefab before AddChild copies it into the
					// grid.
					textManager.InitText(go);
					go = NGUITools.AddChild(this.grid.gameObject, go);
				}

				this.FillSingleLine(go, this.curSelectedList[i]);
			}
			
			// 删除多余的行
			for (int i = this.curSelectedList.Count;
			     i < this.grid.transform.childCount; i++)
			{
				Destroy(this.grid.transform.GetChild(i).gameObject);
			}
			
			this.grid.repositionNow = true;
			this.preSelectedType = this.curSelectedType;
			// Invoke finds the method by name, so renaming SetScroll2Zero silently stops the
			// scroll reset 0.04 s later.
			Invoke ("SetScroll2Zero", 0.04f);
		}

		void SetScroll2Zero()
		{
			this.scroll.value = 0f;
		}

		/// <summary>
		/// Fills the single line.填充一行部队的获得条件和各等级部队信息
		/// </summary>
		/// <param name="line">Line.</param>
		/// <param name="data">Data.</param>
		void FillSingleLine(GameObject line, AlbumTroopData data)
		{
			FillLeft(line.transform.Find("Conditions"), data.conditions);
			// i takes 0, 2 and 4, naming icons TroopIcon0/2/4 from army IDs uTroopID+0, +2 and +4.
			// Each icon's wArmyID stays the base ID.
			for (int i = 0; i < 6; i+=2)
			{
				ArmyData army = Singleton<ArmyDataReader>.GetInstance().GetArmyData((ushort)(data.uTroopID + i));
				TroopSelf troop = new TroopSelf(Guid.NewGuid());
				troop.tagTPty.XD = army.XD;
				troop.tagTPty.wLevel = army.wLevel;
				troop.tagTPty.wType = army.wType;
				troop.tagTFPty.dwAtk = army.dwBaseAtk;
				troop.tagTFPty.dwDef = army.dwBaseDef;
				troop.tagTFPty.dwMaxHp = army.dwBaseHp;
				troop.tagTPty.wArmyID = data.uTroopID;
				troop.armyData = army;
				CloverUtils.FillTroopUIData(line.transform.Find("IconShow/TroopIcon" + i), troop);

				// With gotState 2, 4 > 0 and 4 > 2 unlock icons 0 and 2, while icon 4 stays grey.
				if (data.gotState * 2 > i)
				{
					line.transform.Find("IconShow/TroopIcon" + i + "/DisGot").gameObject.SetActive(false); // 已获得时不显示
				}
				else // 未获得显示置灰层
				{
					line.transform.Find("IconShow/TroopIcon" + i + "/DisGot").gameObject.SetActive(true);
				}
			}

		}

		void FillLeft(Transform needs, tagRecuitData data)
		{
			// 先将条件格子清空
			for (int i = 0, max = needs.childCount; i < max; i++) 
			{
				needs.GetChild(i).GetComponent<UILabel>().text = "";
			}
			
			int charCount = 0;
			MainPlayer mainShape = Game.GetInstance().mainShape;
			if (data.uPlayerLevel != 0)
			{
				needs.GetChild(charCount++).GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 423) + data.uPlayerLevel;
			}
			if (data.uMilitaryRank != 0)
			{
				needs.GetChild(charCount++).GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 424) + StringUtil.GetInstance().GetString(3, (uint)data.uMilitaryRank);
			}
			if (data.cVip != 0)
			{
				needs.GetChild(charCount++).GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 425) + (data.cVip);
			}
			// The chapter condition appears only if the dungeon is found; its text is the prefix,
			// the difficulty word and the chapter name.
			if (data.nChapterID != 0)
			{
				DungeonData dun = Singleton<DungeonDataReader>.GetInstance().GetDungeonData(data.nChapterID);
				if (dun != null)
				{
					string difficulty="";
					if (dun.normal)
					{
						difficulty = StringUtil.GetInstance().GetString(14, 417);
					}
					else 
					{
						difficulty = StringUtil.GetInstance().GetString(14,418);
					}
					string chapter = Singleton<ChapterDataReader>.GetInstance().GetChapterData(dun.chapterID).name;
					needs.GetChild(charCount++).GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 426) + difficulty + chapter;
				}
			}
		}

		void UpdateCurSelectedList()
		{
			this.curSelectedList.Clear();
			for (int i = 0, max = this.troopList.Count; i < max; i++)
			{
				// Type 0 keeps every troop; otherwise only matching wType, in troopList order.
				if (this.curSelectedType == 0)
				{
					this.curSelectedList.Add(this.troopList[i]);
				}
				else if (this.troopList[i].wType == this.curSelectedType)
				{
					this.curSelectedList.Add(this.troopList[i]);
				}
			}
		}

		void ShowSelect(GameObject go)
		{
			if (this.oldGo != null)
			{
				this.oldGo.transform.Find("Background").GetComponent<UISprite>().spriteName = unSelected;
			}
			go.transform.Find("Background").GetComponent<UISprite>().spriteName = selected;
			this.oldGo = go;
		}
		
		/// <summary>
		/// Hides the base OnClick. An unknown button name keeps the previous type but still takes
		/// the highlight.
		/// </summary>
		new void OnClick(GameObject go)
		{
			if("Back" == go.name)
			{
				DestroyPage();
				return;
			}

			if ("Selectall" == go.name)
			{
				this.curSelectedType = 0;
			}
			else if ("Infantry" == go.name)
			{
				this.curSelectedType = 1;
			}
			else if ("Tank" == go.name)
			{
				this.curSelectedType = 3;
			}
			else if ("Artillery" == go.name)
			{
				this.curSelectedType = 2;
			}
			this.ShowSelect(go);
			this.UpdateCurSelectedList();
			this.Refresh();
		}
	}
}
