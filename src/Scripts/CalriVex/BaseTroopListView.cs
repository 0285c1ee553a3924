/*
 * Shows a filterable grid of troops for page subclasses, laid out in lines of five slots, or three
 * in the all-troop mode. A subclass sets baseFilter at construction and handles slot clicks.
 * InitPage wires the type and grade popups, and each filter choice runs UpdateTroopList or
 * UpdateTroopListALL, which rebuild troopList and start a coroutine. That coroutine reuses,
 * creates or destroys line objects and fills each slot. troopBtnList collects filled slots in
 * troop order, and each slot is named with its index into troopList; OnTroopClick handlers and
 * UpdateTroopListState rely on both. TroopType, set by SetListPageType, chooses between the owned
 * list and a list built from atlas entries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalriVex
{
	public abstract class BaseTroopListView : UIPage
	{
		public UIGrid grid;

		public GameObject filterType;
		public GameObject filterGrade;

		public GameObject btnType;
		public GameObject btnGrade;

		/// <summary>
		/// Set by the subclass's SetBaseFilter during construction and passed to GetFilterTroopList
		/// on every owned-list refresh.
		/// </summary>
		protected BaseDef.TROOP_BASEFILTER baseFilter;

		/// <summary>
		/// Troops currently shown; troop k sits in line k / maxLineCount, slot k % maxLineCount,
		/// and its slot object is named k.
		/// </summary>
		protected List<TroopSelf> troopList = new List<TroopSelf>();
		/// <summary>
		/// Filled slot objects in the order they were filled, so once all lines are loaded entry i
		/// belongs to troopList[i].
		/// </summary>
		protected List<GameObject> troopBtnList = new List<GameObject>();

		/// <summary>
		/// Index into troopList of the chosen troop, or -1 for none; every list rebuild resets it
		/// because slot indices change with the new list.
		/// </summary>
		protected int indexSelect = -1;

		/// <summary>
		/// Current filters: TYPE_ALL for type and 0 for grade both mean no filtering on that
		/// criterion.
		/// </summary>
		private BaseDef.TROOP_TYPE typeSelect = BaseDef.TROOP_TYPE.TYPE_ALL;
		private byte XDSelect = 0;

		/// <summary>
		/// Slots used per line; only SetListPageType with ALL_TROOP changes it, to 3.
		/// </summary>
		private int maxLineCount = 5;

		private BaseDef.TROOPLIST_PAGE TroopType = BaseDef.TROOPLIST_PAGE.MY_TROOPLIST;

		/// <summary>
		/// When false, FillLine hides every Notice marker; BorderTroopSelectPage clears it before
		/// calling base.InitPage.
		/// </summary>
		private bool bNotice = true;
		/// <summary>
		/// Reused backing list for GetAllTroopList; after an all-troop refresh troopList refers to
		/// this same object.
		/// </summary>
		protected List<TroopSelf> troopListALL = new List<TroopSelf>();
		protected abstract void SetBaseFilter();

		public BaseTroopListView()
		{
			// Runs the subclass override here so baseFilter is set before InitPage or any refresh
			// reads it.
			SetBaseFilter();
		}

		public override void InitPage()
		{
			data.InitDM(this.gameObject);

			grid = data.GetUIElem<UIGrid>("Grid");

			filterType = data.GetUIObject("Filter_Type");
			// Every child of each popup gets OnClick; children named TYPE_* or Grade_* are filter
			// choices and the child named Collider closes the popups, all sorted out by name in
			// OnClick.
			for (int k = 0; k < filterType.transform.childCount; ++k) {
				UIEventListener.Get(filterType.transform.GetChild(k).gameObject).onClick = OnClick;
			}
			filterType.SetActive(false);
			filterGrade = data.GetUIObject("Filter_Grade");
			for (int k = 0; k < filterGrade.transform.childCount; ++k) {
				UIEventListener.Get(filterGrade.transform.GetChild(k).gameObject).onClick = OnClick;
			}
			filterGrade.SetActive(false);

			btnType = data.GetUIObject("Type");
			btnGrade = data.GetUIObject("Grade");

			// SetListPageType must run before InitPage for the first load to use the all-troop
			// list and three slots per line.
			if (TroopType == BaseDef.TROOPLIST_PAGE.MY_TROOPLIST) {
				UpdateTroopList(typeSelect, XDSelect);
			} else {
				UpdateTroopListALL(typeSelect, XDSelect);
			}

			UIEventListener.Get(btnType).onClick = OnClick;
			UIEventListener.Get(btnGrade).onClick = OnClick;
			UIEventListener.Get(filterType.transform.Find("Collider").gameObject).onClick = OnClick;
			UIEventListener.Get(filterGrade.transform.Find("Collider").gameObject).onClick = OnClick;
		}

		/// <summary>
		/// Hook for subclasses to change the freshly built list in place before any line is filled;
		/// the base version does nothing.
		/// </summary>
		protected virtual void FilterTroopList(List<TroopSelf> troopList)
		{

		}

		/// <summary>
		/// Toggles only the partner icon on already filled slots, pairing troopBtnList[i] with
		/// troopList[i]; it does not rebuild the grid.
		/// </summary>
		public void UpdateTroopListState()
		{
			int count = troopBtnList.Count;
			for (int i = 0; i < count; ++i) {
				GameObject go = troopBtnList[i];
				go.transform.Find("PartnerICon").gameObject.SetActive(troopList[i].bPartner);
			}
		}

		/// <summary>
		/// Reloads with the current type and grade filters in whichever mode TroopType selects.
		/// </summary>
		public void UpdateTroopList()
		{
			if (TroopType == BaseDef.TROOPLIST_PAGE.MY_TROOPLIST) {
				UpdateTroopList(typeSelect, XDSelect);
			} else {
				UpdateTroopListALL(typeSelect, XDSelect);
			}
		}

		public void UpdateTroopList(BaseDef.TROOP_TYPE type, byte XD)
		{
			indexSelect = -1;
			troopList.Clear();
			// troopList is replaced by the list GetFilterTroopList returns.
			troopList = Game.GetInstance().mainShape.GetFilterTroopList(baseFilter, type, XD);
			FilterTroopList(troopList);
			troopBtnList.Clear();
			// Unity cannot start a coroutine on an inactive object, so the grid is rebuilt only
			// while active; otherwise troopBtnList stays empty until a later refresh.
			if (gameObject.activeSelf) {
				StartCoroutine(LoadLines());
			}
		}

		public void UpdateTroopListALL(BaseDef.TROOP_TYPE type, byte XD)
		{
			indexSelect = -1;
			troopList.Clear();
			troopList = GetAllTroopList(type, XD);
			FilterTroopList(troopList);
			troopBtnList.Clear();
			
			StartCoroutine(LoadLinesEx());
		}

		private void FillLine(GameObject line, int i)
		{
			// In three-per-line mode the prefab's fourth and fifth children are hidden and the
			// loop below never reaches them.
			if (maxLineCount == 3) {
				Transform FouthIcon = line.transform.GetChild(3);
				if (FouthIcon) {
					FouthIcon.gameObject.SetActive(false);
				}

				Transform FifthIcon = line.transform.GetChild(4);
				if (FifthIcon) {
					FifthIcon.gameObject.SetActive(false);
				}
			}

			for (int j = 0; j < maxLineCount; ++j) {
				Transform trans = line.transform.GetChild(j);
				trans.Find("Selected").gameObject.SetActive(false);
				int index = i * maxLineCount + j;

				if (index < troopList.Count) {
					trans.Find("TroopIcon").GetComponent<UITexture>().color = Color.white;
					trans.Find("TroopIcon").gameObject.SetActive(true);
					// The slot name carries the troop index that OnTroopClick implementations
					// parse back with int.Parse.
					trans.name = index.ToString();
					trans.Find("TroopIcon").FillTroopUIData(troopList[index]);
					trans.Find("TroopIcon").UpdateTroopAttrColor((troopList[index].m_mapEquipt));
					// On the TroopSelect4InheritPage the Fight and PartnerICon children are left
					// untouched, here and for empty slots.
					if (uiID != "TroopSelect4InheritPage") {
						if (troopList[index].IsFight()) {
							trans.transform.Find("Fight").gameObject.SetActive(true);
						} else {
							trans.transform.Find("Fight").gameObject.SetActive(false);
						}

						if (troopList[index].bPartner) {
							trans.transform.Find("PartnerICon").gameObject.SetActive(true);
						} else {
							trans.transform.Find("PartnerICon").gameObject.SetActive(false);
						}
					}

					if (Singleton<BorderlandsReader>.GetInstance().IsTraining(troopList[index].guid)) {
						trans.transform.Find("Training").gameObject.SetActive(true);
					} else {
						trans.transform.Find("Training").gameObject.SetActive(false);
					}
					
					UIEventListener.Get(trans.gameObject).onClick = OnTroopClick;

					// The notice appears only when notices are on, the troop is fighting, and
					// TroopDataReader reports an upgrade, a mount or a better equip for it.
					if (bNotice && troopList[index].IsFight() && (Singleton<TroopDataReader>.GetInstance().CanUpgrade(troopList[index]) || Singleton<TroopDataReader>.GetInstance().CanMount(troopList[index]) || Singleton<TroopDataReader>.GetInstance().HasBetterEquip(troopList[index]))) {
						trans.transform.Find("Notice").gameObject.SetActive(true);
					} else {
						// Notice is looked up before use on this path, so a slot without a Notice
						// child is tolerated.
						if (trans.transform.Find("Notice")) {
							trans.transform.Find("Notice").gameObject.SetActive(false);
						}
					}

					// Added in index order, which keeps troopBtnList aligned with troopList.
					troopBtnList.Add(trans.gameObject);
				} else {
					UIEventListener.Get(trans.gameObject).onClick = null;
					trans.Find("TroopIcon").gameObject.SetActive(false);
					if (uiID != "TroopSelect4InheritPage") {
						trans.transform.Find("Fight").gameObject.SetActive(false);
						trans.transform.Find("PartnerICon").gameObject.SetActive(false);
					}
					trans.transform.Find("Training").gameObject.SetActive(false);
					if (trans.transform.Find("Notice")) {
						trans.transform.Find("Notice").gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Fills line i for the all-troop mode with the same slot indexing as FillLine. Notice
		/// shows when GameAtlasManeger.IsGetTroop returns false for the troop's army ID, and no
		/// fight, partner or training markers are set.
		/// </summary>
		private void FillLineEx(GameObject line, int i)
		{
			for (int j = 0; j < maxLineCount; ++j) {
				Transform trans = line.transform.GetChild(j);
				if (trans == null) {
					continue;
				}
				trans.Find("Selected").gameObject.SetActive(false);
				int index = i * maxLineCount + j;

				if (index < troopList.Count) {
					trans.Find("TroopIcon").GetComponent<UITexture>().color = Color.white;
					trans.Find("TroopIcon").gameObject.SetActive(true);
					trans.name = index.ToString();
					if (!Singleton<GameAtlasManeger>.GetInstance().IsGetTroop(troopList[index].armyData.wArmyID))
					{
						trans.Find("Notice").gameObject.SetActive(true);
					}
					else
					{
						trans.Find("Notice").gameObject.SetActive(false);
					}
					trans.Find("TroopIcon").FillTroopUIData(troopList[index]);

					UIEventListener.Get(trans.gameObject).onClick = OnTroopClick;

					troopBtnList.Add(trans.gameObject);
				} else {
					// Empty slots keep whatever click handler they had; only the icon is hidden.
					trans.Find("TroopIcon").gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Makes the grid hold exactly ceil(troopList.Count / maxLineCount) lines: 12 troops at 5
		/// per line give 3 lines. Existing children are reused first, the rest are instantiated,
		/// and lines left from a longer list are destroyed.
		/// </summary>
		private IEnumerator LoadLines()
		{
			int count = Mathf.CeilToInt((float)troopList.Count / (float)maxLineCount);
			bool bWait = false;
			int i = 0;

			for (; i < count; ++i) {
				GameObject line;
				if (grid.transform.childCount > i) {
					bWait = false;
					line = grid.transform.GetChild(i).gameObject;
				} else {
					// Only freshly instantiated lines wait 0.2 seconds before the next one, so
					// reused lines all fill in one frame.
					bWait = true;
					if (uiID == "TroopSelect4InheritPage")
					{
						line = ResourcesManager.GetInstance().Load("UI/Commander/TroopLine") as GameObject;
					}
					else
					{
						line = ResourcesManager.GetInstance().Load("UI/TroopPackage/TroopLine") as GameObject;
					}
					line = NGUITools.AddChild(grid.gameObject, line);
				}
				FillLine(line, i);
				if (bWait) {
					yield return new WaitForSeconds(.2f);
				}
				// Asks UIGrid to re-layout after each line so lines are placed as they load.
				grid.GetComponent<UIGrid>().repositionNow = true;
			}
			// i equals the line count here, and every child from that index on is surplus; Destroy
			// takes effect at the end of the frame, so childCount stays fixed while this loop
			// walks them.
			while (i < grid.transform.childCount) {
				Destroy(grid.transform.GetChild(i).gameObject);
				++i;
			}
			grid.GetComponent<UIGrid>().repositionNow = true;
		}

		/// <summary>
		/// Same line management as LoadLines, but new lines come from the atlas prefab and are
		/// filled by FillLineEx.
		/// </summary>
		private IEnumerator LoadLinesEx()
		{
			int count = Mathf.CeilToInt((float)troopList.Count / (float)maxLineCount);
			bool bWait = false;
			int i = 0;

			for (; i < count; ++i) {
				GameObject line;
				if (grid.transform.childCount > i) {
					bWait = false;
					line = grid.transform.GetChild(i).gameObject;
				} else {
					bWait = true;
					line = ResourcesManager.GetInstance().Load("UI/GameAtlas/TroopLine") as GameObject;
					line = NGUITools.AddChild(grid.gameObject, line);
				}
				FillLineEx(line, i);
				if (bWait) {
					yield return new WaitForSeconds(.2f);
				}
				grid.GetComponent<UIGrid>().repositionNow = true;
			}
			while (i < grid.transform.childCount) {
				Destroy(grid.transform.GetChild(i).gameObject);
				++i;
			}
			grid.GetComponent<UIGrid>().repositionNow = true;
		}

		private void OnClick(GameObject go)
		{
			if ("Type" == go.name) {
				filterType.SetActive(true);
			} else if (go.name.StartsWith("TYPE_")) {
				filterType.SetActive(false);
				// The choice object's name must match a TROOP_TYPE member name exactly, or
				// Enum.Parse throws.
				typeSelect = (BaseDef.TROOP_TYPE)Enum.Parse(typeof(BaseDef.TROOP_TYPE), go.name);
				if (TroopType == BaseDef.TROOPLIST_PAGE.MY_TROOPLIST) {
					UpdateTroopList(typeSelect, XDSelect);
				} else {
					UpdateTroopListALL(typeSelect, XDSelect);
				}
				// The Type button's label takes the chosen option's label text.
				btnType.transform.Find("Label").GetComponent<UILabel>().text = go.transform.Find("Label").GetComponent<UILabel>().text;
			} else if ("Grade" == go.name) {
				filterGrade.SetActive(true);
			} else if (go.name.StartsWith("Grade_")) {
				filterGrade.SetActive(false);
				// Drops the six-character "Grade_" prefix, so "Grade_3" selects grade 3; the rest
				// must parse as a byte.
				XDSelect = byte.Parse(go.name.Substring(6));
				if (TroopType == BaseDef.TROOPLIST_PAGE.MY_TROOPLIST) {
					UpdateTroopList(typeSelect, XDSelect);
				} else {
					UpdateTroopListALL(typeSelect, XDSelect);
				}
				btnGrade.transform.Find("Label").GetComponent<UILabel>().text = go.transform.Find("Label").GetComponent<UILabel>().text;
			} else if ("Collider" == go.name) {
				filterType.SetActive(false);
				filterGrade.SetActive(false);
			}
		}

		protected abstract void OnTroopClick(GameObject go);

		/// <summary>
		/// Must be called before InitPage to affect the first fill.
		/// </summary>
		public void SetNotice(bool bflag)
		{
			bNotice = bflag;
		}

		/// <summary>
		/// Builds one TroopSelf per atlas entry, with a new Guid and base stats from ArmyData,
		/// using the entry's Index as army ID. Entries without army data are logged and skipped.
		/// The type and grade filters drop entries unless they are TYPE_ALL or 0.
		/// </summary>
		private List<TroopSelf> GetAllTroopList(BaseDef.TROOP_TYPE type, byte XD)
		{
			troopListALL.Clear();
			foreach (TagAtlas TagValue in Singleton<GameAtlasManeger>.GetInstance().GetAtlasTroopList())
			{
				ushort wArmyID = (ushort)(TagValue.Index);
				TroopSelf tagTroop = new TroopSelf(Guid.NewGuid());
				ArmyData data = Singleton<ArmyDataReader>.GetInstance().GetArmyData(wArmyID);
				if (data == null) {
					Debug.LogError("recruit_c里配置的部队ID为" + wArmyID + "的部队没有在Armylist中找到！");
					continue;
				}
				tagTroop.armyData = data;
				tagTroop.tagTPty.XD = data.XD;
				tagTroop.tagTPty.wArmyID = wArmyID;
				tagTroop.tagTPty.wType = data.wType;
				tagTroop.tagTFPty.dwAtk = data.dwBaseAtk;
				tagTroop.tagTFPty.dwDef = data.dwBaseDef;
				tagTroop.tagTFPty.dwMaxHp = data.dwBaseHp;
				if (type != BaseDef.TROOP_TYPE.TYPE_ALL && tagTroop.tagTPty.wType != (ushort)type) {
					continue;
				}
				if (XD != 0 && tagTroop.tagTPty.XD != XD) {
					continue;
				}
				troopListALL.Add(tagTroop);
			}
			// Returns the field itself, not a copy.
			return troopListALL;
		}

		/// <summary>
		/// Only ALL_TROOP switches to three slots per line; other values change the mode but leave
		/// maxLineCount as it is.
		/// </summary>
		public void SetListPageType(BaseDef.TROOPLIST_PAGE Type)
		{
			TroopType = Type;
			if (Type == BaseDef.TROOPLIST_PAGE.ALL_TROOP) {
				maxLineCount = 3;
			}
		}
	}
}
