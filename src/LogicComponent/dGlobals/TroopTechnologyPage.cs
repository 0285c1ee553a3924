/*
 * Shows the player's technology entries (mainShape.tecList) as skill lines in gridS and fragment
 * goods as four-slot rows in gridI, and lets the player feed goods into the selected line.
 * InitPage binds the UI and builds both grids. Clicking a line makes it selectBuff; clicking a
 * good adds it to selectList and redraws that line with the projected experience or the projected
 * level. Confirm checks prerequisites and sends UpTec with selectList, while Cancel, QuickEat and
 * switching lines discard selectList and rebuild the goods grid so the shown counts reset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
	public class TroopTechnologyPage : UIPage
	{
		UIGrid gridI;
		UIGrid gridS;
		private List<TechnologyData> listTec;
		private List<tagGoods> goodsList;
		/// <summary>
		/// Set together with selectBuff only when a line is filled while nothing is selected yet.
		/// </summary>
		private uint selectBuffID;
		/// <summary>
		/// The selected skill line; its name is its dwBuffID in decimal, parsed back with
		/// uint.Parse wherever the data is needed.
		/// </summary>
		private GameObject selectBuff;
		/// <summary>
		/// Holds one entry per unit fed, so feeding a stack of 3 in quick mode adds the same
		/// tagGoods three times.
		/// </summary>
		private List<tagGoods> selectList = new List<tagGoods>();
		/// <summary>
		/// When true, clicking a good feeds its whole remaining stack instead of one unit.
		/// </summary>
		private bool bQuickEat = false;
		
		/// <summary>
		/// Page reactivated and refreshed on Back; when null, the main UI is shown instead.
		/// </summary>
		public GameObject parent = null;
		private UILabel oneKey;
		
		public override void InitPage ()
		{
			data.InitDM(gameObject);
			data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);
			listTec = Game.GetInstance().mainShape.tecList;
			gridS = data.GetUIElem<UIGrid>("GridS");
			gridI = data.GetUIElem<UIGrid>("GridI");
			oneKey = data.GetUIElem<UILabel>("Label001");
			UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("QuickEat")).onClick = OnClick;
			UpdateSkillView();
			UpdateItemView();
		}
		
		/// <summary>
		/// Keeps only fragments with a positive count and a positive GAP_SKILLID value, which
		/// GetSelectExpUp uses as experience per unit. The list is sorted by ascending quality, and
		/// i-- rechecks the element that RemoveAt shifted into slot i.
		/// </summary>
		void UpdateGoods ()
		{
			goodsList = new List<tagGoods>(Game.GetInstance().mainShape.FindGoods(BaseDef.GOODS_TYPE.GT_FRAGMENT).Values);
			for (int i = 0; i < goodsList.Count; i++) {
				if (goodsList[i].nNum <= 0 || goodsList[i].goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_SKILLID).lValue1 <= 0) {
					goodsList.RemoveAt (i);
					i--;
				}
			}
			goodsList.Sort(SortByQUALITY);
		}
		
		int SortByQUALITY(tagGoods var0, tagGoods var1)
		{
			// A negative result puts var0 first, so lower quality sorts earlier.
			return (int)(var0.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1 - var1.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1);
		}
		
		/// <summary>
		/// Reuses existing lines in order, instantiates the prefab for the rest and destroys lines
		/// beyond listTec.Count; each line is named by its dwBuffID.
		/// </summary>
		public void UpdateSkillView ()
		{
			for (int i = 0; i < listTec.Count; i++) {
				if (i < gridS.transform.childCount) {
					GameObject go = gridS.transform.GetChild(i).gameObject;
					TechnologyData td = listTec[i];
					go.name = td.dwBuffID.ToString();
					FillSkillLine(go, td);
					continue;
				}
				GameObject pre = (ResourcesManager.GetInstance().Load("UI/TroopPackage/TroopSkillLine") as GameObject);
				GameObject obj = NGUITools.AddChild(gridS.gameObject, pre);
				obj.name = "TroopSkillLine";
				dM4Text.InitText(obj);
				TechnologyData ld = listTec[i];
				obj.name = ld.dwBuffID.ToString();
				FillSkillLine(obj, ld);
			}
			for (int i = listTec.Count; i < gridS.transform.childCount; i++) {
				Object.Destroy(gridS.transform.GetChild(i).gameObject);
			}
		}
		
		/// <summary>
		/// expOffset is added only to the displayed current experience, so a projection can be
		/// shown without changing td. A dwExp of 0 is shown as "Max".
		/// </summary>
		private void FillSkillLine (GameObject line, TechnologyData td, float expOffset = 0f)
		{
			BuffData buff = Singleton<BuffReader>.GetInstance().GetBuff(td.dwBuffID);
			BuffData nextBuff = Singleton<BuffReader>.GetInstance().GetBuff(td.dwNextBuffID);
			// The first entry of listEffectType is shifted by 19 and cast to TROOP_TYPE, and the
			// enum name becomes the sprite name; the list must contain at least one element.
			line.transform.Find("Item/Icon/Type").GetComponent<UISprite>().spriteName = ((BaseDef.TROOP_TYPE)((int)td.listEffectType[0] + 19)).ToString();
			if (buff != null) {
				line.transform.Find("Item/Icon").GetComponent<UISprite>().spriteName = buff.buffIcon;
				line.transform.Find("Name").GetComponent<UILabel>().text = buff.buffDesc;
				line.transform.Find("Level_Before").GetComponent<UILabel>().text = "LV." + td.wLevel.ToString() + EffectType2Name((BaseDef.TROOP_FIGHTATTR_TYPE)((int)buff.effectType));
				line.transform.Find("Level_Before/Numb").GetComponent<UILabel>().text = "+" + buff.value;
				if (td != null && td.dwExp != 0) {
					// With dwCurExp 40, expOffset 25 and dwExp 100, this shows "65/100" and sets
					// the slider to 0.65.
					line.transform.Find("Exp/Numb").GetComponent<UILabel>().text = ((float)td.dwCurExp+expOffset).ToString() + "/" + td.dwExp;
					line.transform.Find("Exp").GetComponent<UISlider>().value = ((float)td.dwCurExp+expOffset)/(float)td.dwExp;
				} else {
					line.transform.Find("Exp/Numb").GetComponent<UILabel>().text = "Max";
					line.transform.Find("Exp").GetComponent<UISlider>().value = 1f;
				}
				if (null == selectBuff) {
					selectBuffID = buff.id;
					selectBuff = line;
					selectBuff.transform.Find("Selected").gameObject.SetActive(true);
				}
			}
			// Shows the next level's buff; without a next buff, the current level is repeated.
			if (buff != null && nextBuff != null) {
				line.transform.Find("Level_After").GetComponent<UILabel>().text = "LV." + (td.wLevel + 1).ToString() + EffectType2Name((BaseDef.TROOP_FIGHTATTR_TYPE)((int)nextBuff.effectType));
				line.transform.Find("Level_After/Numb").GetComponent<UILabel>().text = "+" + nextBuff.value;
			} else if (buff != null) {
				line.transform.Find("Level_After").GetComponent<UILabel>().text = "LV." + td.wLevel.ToString() + EffectType2Name((BaseDef.TROOP_FIGHTATTR_TYPE)((int)buff.effectType));
				line.transform.Find("Level_After/Numb").GetComponent<UILabel>().text = "+" + buff.value;
			}
			// Plain assignment replaces any earlier handler, so refilling a line does not stack
			// duplicate handlers.
			UIEventListener.Get(line).onClick = OnBuffClick;
			UIEventListener.Get(line.transform.Find("Confirm").gameObject).onClick = OnClick;
			UIEventListener.Get(line.transform.Find("Cancel").gameObject).onClick = OnClick;
		}
		
		/// <summary>
		/// MonoBehaviour.Invoke finds UpdateItemView by name half a second later, so renaming that
		/// method silently breaks this call.
		/// </summary>
		public void DelyUpdateFrag ()
		{
			Invoke("UpdateItemView", 0.5f);
		}
		
		private void UpdateItemView()
		{
			UpdateGoods ();
			if (goodsList.Count <= 0) {
				for (int i = 0; i < gridI.transform.childCount; i++) {
					Object.Destroy(gridI.transform.GetChild(i).gameObject);
				}
				return;
			}
			
			// Ceiling division into rows of four: 9 goods give 1 + 8/4 = 3 rows, and the last row
			// shows slot 8 and hides three slots.
			int lineCount = 1 + (goodsList.Count - 1) / 4;
			for (int i = 0; i < lineCount; i++) {
				if (i < gridI.transform.childCount) {
					for (int j = 0; j < 4; j++) {
						// Each row prefab must have at least four children, one per slot.
						Transform tf = gridI.transform.GetChild(i).GetChild(j);
						if (i*4 + j < goodsList.Count) {
							
							tf.gameObject.SetActive(true);
							tagGoods goods = goodsList[i*4 + j];
							// The slot name is its index into goodsList, and OnGoodsClick parses
							// it back, so the grid must be rebuilt whenever goodsList changes.
							tf.name = (i*4+j).ToString();
							tf.Find("Background").GetComponent<UISprite>().spriteName = goods.goods.strImage;
							tf.Find("Num").GetComponent<UILabel>().text = "x" + goods.nNum;
							int quality = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
							UISprite quaSprite = tf.Find("Quality").GetComponent<UISprite>();
							// Quality below 2 hides the frame; otherwise the sprite name is
							// quality + 3, for example quality 2 gives "5".
							if(quality >= 2)
							{
								quaSprite.gameObject.SetActive(true);
								quaSprite.spriteName = (quality + 3).ToString();
							}else
							{
								quaSprite.gameObject.SetActive(false);
							}
							UIEventListener.Get(tf.gameObject).onClick = OnGoodsClick;
						} else {
							// Hidden slots lose their click handler, so stale indices cannot be
							// clicked.
							UIEventListener.Get(tf.gameObject).onClick = null;
							tf.gameObject.SetActive(false);
						}
					}
					continue;
				}
				// Rows beyond the existing children are instantiated and filled with the same
				// per-slot rules as reused rows.
				GameObject pre = (ResourcesManager.GetInstance().Load("UI/TroopPackage/TroopItemLine") as GameObject);
				GameObject obj = NGUITools.AddChild(gridI.gameObject, pre);
				for (int j = 0; j < 4; j++) {
						Transform tf = obj.transform.GetChild(j);
					if (i*4 + j < goodsList.Count) {
						tf.gameObject.SetActive(true);
						tagGoods goods = goodsList[i*4 + j];
						tf.name = (i*4+j).ToString();
						tf.Find("Background").GetComponent<UISprite>().spriteName = goods.goods.strImage;
						tf.Find("Num").GetComponent<UILabel>().text = "x" + goods.nNum;
						int quality = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
						UISprite quaSprite = tf.Find("Quality").GetComponent<UISprite>();
						if(quality >= 2)
						{
							quaSprite.gameObject.SetActive(true);
							quaSprite.spriteName = (quality + 3).ToString();
						}else
						{
							quaSprite.gameObject.SetActive(false);
						}
						UIEventListener.Get(tf.gameObject).onClick = OnGoodsClick;
					} else {
						UIEventListener.Get(tf.gameObject).onClick = null;
						tf.gameObject.SetActive(false);
					}
				}
			}
			for (int i = lineCount; i < gridI.transform.childCount; i++) {
				Object.Destroy(gridI.transform.GetChild(i).gameObject);
			}
		}
		
		/// <summary>
		/// The remaining count is read from the slot label rather than from goodsList, so the label
		/// tracks what is left until UpdateItemView resets it.
		/// </summary>
		void OnGoodsClick (GameObject go)
		{
			if (null == selectBuff) {
				return;
			}
			
			TechnologyData selecTD = GetTecData(uint.Parse (selectBuff.name));
			int i = int.Parse(go.name);
			// A dwExp of 0 marks the last level, which accepts no goods.
			if (selecTD.dwExp != 0 && i != -1) {
				UILabel numLabel = go.transform.Find("Num").GetComponent<UILabel>();
				string num = numLabel.text;
				num = num.Replace("x", "");
				int n = int.Parse(num);
				if (n > 0) {
					if(!bQuickEat)
					{
						n--;
						numLabel.text = "x" + n;
						selectList.Add(goodsList[i]);	
					}else
					{
						numLabel.text = "x" + 0;
						for(int j = 0; j < n; j++)
						{
							selectList.Add(goodsList[i]);
						}
					}
					
					float expUp = GetSelectExpUp ();
					// Once the projected experience reaches dwExp, the line shows the level
					// reached; for example, 80/100 plus 30 shows the next level with 10 carried
					// over. If GetNextTecData returns null, the line is left unchanged.
					if (selecTD.dwCurExp + (uint)expUp >= selecTD.dwExp) {
						TechnologyData nextTD = GetNextTecData(selecTD, expUp);
						if (nextTD != null) {
							FillSkillLine(selectBuff, nextTD);
							return;
						}
					} else if (null != selectBuff) {
						FillSkillLine(selectBuff, selecTD, expUp);
					}
				}
			}
		}
		
		/// <summary>
		/// Walks the dwNextBuffID chain while leftover experience stays non-negative. Each step
		/// writes dwCurExp and wLevel directly onto the object returned by TroopDataReader. For
		/// example, 80/100 plus 250 leaves 230 at the next level; if that level needs 100, 130
		/// carries into the following level, and if that one needs 200, the walk stops and returns
		/// that level showing 130/200.
		/// </summary>
		TechnologyData GetNextTecData (TechnologyData curTD, float upExp)
		{
			int i = (int)((long)curTD.dwCurExp + (int)upExp - curTD.dwExp);
			TechnologyData result = null;
			uint nextBuffID = curTD.dwNextBuffID;
			ushort lvl = curTD.wLevel;
			while (i >= 0) {
				lvl ++;
				result = Singleton<TroopDataReader>.GetInstance().GetTecData(nextBuffID);
				if(result != null){
					result.dwCurExp = (uint)i;
					result.wLevel = lvl;
				}
				// Stops at missing data or at a level whose dwExp is 0, returning it as is.
				if (result == null || result.dwExp == 0) {
					return result;
				}
				i -= (int)result.dwExp;
				if (i >= 0) {
					nextBuffID = result.dwNextBuffID;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Sums the per-unit GAP_SKILLID value over every entry, so duplicates added in quick mode
		/// each count.
		/// </summary>
		private float GetSelectExpUp ()
		{
			float result = 0f;
			for (int i = 0; i < selectList.Count; i++) {
				result += selectList[i].goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_SKILLID).lValue1;
			}
			return result;
		}
		
		void OnClick (GameObject go)
		{
			if ("Back" == go.name) {
				if (parent != null) {
					parent.SetActive(true);
					TroopPackagePage troopPackagePage = parent.GetComponent<TroopPackagePage>();
					if(troopPackagePage != null)
					{
						troopPackagePage.UpdateTroopList();
					}
					
				}
				else if (Game.GetInstance().mainUI) 
				{
					Game.GetInstance().mainUI.gameObject.SetActive(true);
				}
				DestroyPage();
				bQuickEat = false;
				return;
			}
			if ("Confirm" == go.name) {
				// Confirm and Cancel sit inside each line, so only the buttons of the selected
				// line act.
				if (null != selectBuff && go.transform.parent.name == selectBuff.name) {
					if (selectList.Count > 0) {
						uint uBuffID = uint.Parse(selectBuff.name);
						
						bool bUpEnable = true;
						TechnologyExtro te = Singleton<TroopDataReader>.GetInstance().GetTecExtro(uBuffID);
						if(te != null)
						{
							// Each key indexes listTec and each value is the required wLevel; a
							// missing index or a lower level blocks the upgrade.
							foreach(KeyValuePair<uint,ushort> kp in te.dicPreBuff)
							{	
								if(kp.Key >= listTec.Count || listTec[(int)kp.Key].wLevel < kp.Value)
								{
									bUpEnable = false;
									break;
								}	
							}
						}
						
						if (bUpEnable) {
							NetManager.getInstance().UpTec(uBuffID, selectList);
							// On PT_RK one OnUse call is made per selectList entry, so a stack fed
							// three times reports three uses.
							if(PlatformType.PT_RK == Platform.GetInstance().pType) {
								for(int j = 0, k = selectList.Count; j < k; ++j) {
									TDGAItem.OnUse(selectList[j].goods.strName, 1);
								}
							}
							selectList.Clear();
							return;
						}
						
						// te cannot be null here, because bUpEnable only becomes false inside the
						// te != null branch.
						string revertMsg = "";
						foreach(KeyValuePair<uint,ushort> kp in te.dicPreBuff)
						{	
							if(kp.Key >= listTec.Count || listTec[(int)kp.Key].wLevel < kp.Value) {
								// For an index missing from listTec, bdd is null and that
								// prerequisite adds no text; otherwise the name comes from the
								// buff at the segment's dwEnd.
								BuffData bdd = kp.Key >= listTec.Count ? null : Singleton<BuffReader>.GetInstance().GetBuff(Singleton<TroopDataReader>.GetInstance().GetSegByID(listTec[(int)kp.Key].dwBuffID).dwEnd);
								if(bdd != null){
									string desc = StringUtil.GetInstance().GetString(14, 3805);
									desc = string.Format(desc, EffectType2Name ((BaseDef.TROOP_FIGHTATTR_TYPE)((int)bdd.effectType)), kp.Value);
									revertMsg += desc;	
								}
							}	
						}
						Game.GetInstance().ShowTips(revertMsg);
						return;
					}
					// Confirm with nothing fed only shows a tip.
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(14, 3801));
					return;
				}
			}
			// Restores the line's unprojected display, drops pending goods and rebuilds the goods
			// grid so the slot counts reset.
			if ("Cancel" == go.name) {
				if (null != selectBuff && go.transform.parent.name == selectBuff.name) {
					TechnologyData selecTD = GetTecData(uint.Parse (selectBuff.name));
					FillSkillLine(selectBuff, selecTD);
				}
				selectList.Clear();
				UpdateItemView();
				return;
			}
			// Switching modes discards any pending selection, so units fed under the old mode are
			// not sent.
			if ("QuickEat" == go.name) {
				bQuickEat = !bQuickEat;
				oneKey.text = bQuickEat? StringUtil.GetInstance().GetString(14, 3803) : StringUtil.GetInstance().GetString(14, 3804);
				if (null != selectBuff) {
					TechnologyData selecTD = GetTecData(uint.Parse (selectBuff.name));
					FillSkillLine(selectBuff, selecTD);
				}
				selectList.Clear();
				UpdateItemView();
				return;	
			}
		}
		
		/// <summary>
		/// Clicking the selected line does nothing. Otherwise the previous line's projection and
		/// mask are reset and pending goods are discarded before the new line is selected.
		/// </summary>
		void OnBuffClick (GameObject go)
		{
			if (go.name == (selectBuff.name)) {
				return;
			}
			
			if (null != selectBuff) {
				TechnologyData selecTD = GetTecData(uint.Parse (selectBuff.name));
				FillSkillLine(selectBuff, selecTD);
				selectBuff.transform.Find("Selected").gameObject.SetActive(false);
			}
			selectList.Clear ();
			UpdateItemView();
			
			selectBuff = go;
			GameObject mask = selectBuff.transform.Find("Selected").gameObject;
			mask.SetActive(true);
			mask.GetComponent<UITexture>().UpdateVisibility(true);
		}
		
		public override void DestroyPage ()
		{
			Destroy(gameObject);
		}
		
		/// <summary>
		/// Looks up string table 14 using the enum's numeric value as the string ID.
		/// </summary>
		private string EffectType2Name (BaseDef.TROOP_FIGHTATTR_TYPE type)
		{
			return StringUtil.GetInstance().GetString(14, (uint)type);
		}
		
		/// <summary>
		/// Linear search by dwBuffID that returns null when no entry matches.
		/// </summary>
		private TechnologyData GetTecData (uint id)
		{
			for (int i = 0; i < listTec.Count; i++) {
				if (listTec[i].dwBuffID == id) {
					return listTec[i];
				}
			}
			return null;
		}
	}
}
