/*
 * Hidden sub-page of DisintegrateMechinePage for picking equipment to disintegrate.
 * UpdateGoodsList gathers packaged equipment whose level attribute is below 1, sorts it by
 * quality, stores it in the owner's goodsList, and resets the owner's dicSelectState to one false
 * entry per index. Refresh turns that list into grid rows named by their index; FillSingleLine
 * draws each row and OnGoodsClick toggles its selection through the owner. All selection state
 * lives on disMpage, which must be set before any of these calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{

	public class DisGoodsSelectPage : UIPage
	{
		/// <summary>
		/// Owner page; it holds goodsList and the selection dictionaries that this page reads and
		/// changes.
		/// </summary>
		public DisintegrateMechinePage disMpage;
		private UIGrid grid;
		public override void InitPage ()
		{
			this.data.InitDM (base.gameObject);
			this.grid = this.data.GetUIElem<UIGrid> ("Grid");
			UIEventListener.Get (this.data.GetUIObject ("Back")).onClick = new UIEventListener.VoidDelegate (this.OnClick);
			UIEventListener.Get (this.data.GetUIObject ("Confirm")).onClick = new UIEventListener.VoidDelegate (this.OnClick);
			// Starts hidden; the owner shows it when one of its slots is clicked.
			base.gameObject.SetActive (false);
		}
		
		public override void DestroyPage ()
		{
			UnityEngine.Object.Destroy (base.gameObject);
		}

		public void UpdateGoodsList()
		{
			List<tagGoods> list = new List<tagGoods> ();
			foreach (tagGoods current in Game.GetInstance ().mainShape.m_mapPackage.Values) {
				if (current.goods.IsEquipt ()) {
					// Only equipment whose GAP_LEVEL value truncates to below 1 is offered.
					int lValue = (int)current.goods.GetAttrEx (BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1;
					if (lValue < 1) {
						list.Add (current);
					}
				}
			}
			// Sorts by quality, lowest first. The owner's QuickFill therefore picks the
			// lowest-quality items first.
			list.Sort (new Comparison<tagGoods> (Func4Sort));
			this.disMpage.goodsList = list;
			this.disMpage.dicSelectState.Clear ();
			int i = 0;
			int count = list.Count;
			while (i < count) {
				// Keys 0 to count-1 line up with list indices and with row names.
				this.disMpage.dicSelectState.Add(i, false);
				i++;
			}
		}

		/// <summary>
		/// Returns 1, -1 or 0 when goods1's quality is higher, lower or equal. Equal items keep no
		/// guaranteed order, because List.Sort is not stable.
		/// </summary>
		private int Func4Sort (tagGoods goods1, tagGoods goods0)
		{
			int result = 0;
			int lValue = (int)goods1.goods.GetAttrEx (BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
			int lValue2 = (int)goods0.goods.GetAttrEx (BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
			if (lValue > lValue2) {
				result = 1;
			} else {
				if (lValue2 > lValue) {
					result = -1;
				}
			}
			return result;
		}

		public void Refresh ()
		{
			List<tagGoods> goodsList = this.disMpage.goodsList;
			int i = 0;
			int count = goodsList.Count;
			while (i < count) {
				GameObject gameObject = null;
				// Existing grid children are reused before new rows are instantiated from the
				// prefab.
				if (i < this.grid.transform.childCount) {
					gameObject = this.grid.transform.GetChild (i).gameObject;
				} else {
					gameObject = (ResourcesManager.GetInstance ().Load ("UI/GoodsPackage/ItemLine") as GameObject);
					gameObject = NGUITools.AddChild (this.grid.gameObject, gameObject);
				}
				// The name carries the list index that FillSingleLine and OnGoodsClick parse back.
				gameObject.name = i.ToString ();
				this.FillSingleLine (gameObject, goodsList [i]);
				UIEventListener.Get (gameObject).onClick = new UIEventListener.VoidDelegate (this.OnGoodsClick);
				i++;
			}
			int num = goodsList.Count;
			// Removes rows beyond the list length. Destroy takes effect later, so childCount stays
			// the same while this loop runs.
			while (num < this.grid.transform.childCount) {
				UnityEngine.Object.Destroy (this.grid.transform.GetChild (num).gameObject);
				num++;
			}
			this.grid.repositionNow = true;
		}

		private void FillSingleLine (GameObject line, tagGoods goods)
		{
			// Turns off row parts this list does not use, since the same ItemLine prefab serves
			// other pages.
			line.transform.Find ("Disintegrate").gameObject.SetActive (false);
			line.transform.Find ("Equip1").gameObject.SetActive (false);
			line.transform.Find ("Level").gameObject.SetActive (false);
			line.transform.Find ("Strengthen").gameObject.SetActive (false);
			// The owner's IsSelected reports true for an index it does not know.
			bool flag = this.disMpage.IsSelected (int.Parse (line.name));
			line.transform.Find ("Selected").gameObject.SetActive (flag);
			if (flag) {
				line.transform.Find ("Selected").GetComponent<UITexture> ().UpdateVisibility (true);
			}
			line.transform.Find ("Icon/Background").GetComponent<UISprite> ().spriteName = goods.goods.strImage;
			int lValue = (int)goods.goods.GetAttrEx (BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
			string goodsNameColor = Singleton<GoodsReader>.GetInstance ().GetGoodsNameColor (lValue);
			line.transform.Find ("Name").GetComponent<UILabel> ().text = goodsNameColor + goods.goods.strName;
			Transform transform = line.transform.Find ("Grade");
			// Shows one grade mark per quality point, up to five; quality 3 shows G0 to G2.
			for (int i = 0; i < 5; i++) {
				if (i < lValue) {
					transform.Find ("G" + i).gameObject.SetActive (true);
				} else {
					transform.Find ("G" + i).gameObject.SetActive (false);
				}
			}
			int num = 0;
			Transform transform2 = line.transform.Find ("Attri");
			foreach (KeyValuePair<uint, Goods.tagGoodsAttriTExtro> current in goods.goods.mapExtroAttr) {
				if (this.IsNeedShowAttri (current)) {
					string text = Singleton<GoodsReader>.GetInstance ().FindAttrExtro (current.Key);
					float lValue2 = current.Value.lValue1;
					// A value with a fraction is shown as a percentage with one decimal, so 0.125
					// becomes "+12.5%". A whole value is shown as is, for example "+30".
					if ((int)lValue2 != lValue2) {
						transform2.Find ("A" + num).GetComponent<UILabel> ().text =text + " [54ff00]+" + (lValue2 * 100f).ToString ("F1") + "%";
					} else {
						transform2.Find ("A" + num).GetComponent<UILabel> ().text =text + " [54ff00]+" + lValue2;
					}
					num++;
					// Only four slots, A0 to A3, exist; the loop stops after filling the fourth.
					if (num >= 4) {
						Debug.LogError ("说好的4个呢");
						break;
					}
				}
			}
			// Clears any slot left unused by this item so old text from a reused row does not
			// remain.
			for (int j = num; j < 4; j++) {
				transform2.Find ("A" + j).GetComponent<UILabel> ().text = string.Empty;
			}
		}
		/// <summary>
		/// Selecting a new item is refused with a tip once the owner reports no free slot;
		/// deselecting is always allowed. The owner's state is toggled first, then the row's marker
		/// is flipped to match.
		/// </summary>
		private void OnGoodsClick (GameObject go)
		{
			int num = int.Parse(go.name);
			if (!this.disMpage.IsSelected (num) && !this.disMpage.CanChooseMore ()) {
				Game.GetInstance ().ShowTips (StringUtil.GetInstance ().GetString (11u, 50u), null, 0, true, 0.8f);
			} else {
				this.disMpage.ChangeSelectedState (num);
				GameObject gameObject = go.transform.Find ("Selected").gameObject;
				gameObject.SetActive (!gameObject.activeSelf);
				bool activeSelf = gameObject.activeSelf;
				if (activeSelf) {
					gameObject.GetComponent<UITexture> ().UpdateVisibility (true);
				}
			}
		}
		
		/// <summary>
		/// Back and Confirm both just hide this page and redraw the owner's slots; neither undoes
		/// selections.
		/// </summary>
		private void OnClick (GameObject go)
		{
			base.gameObject.SetActive (false);
			this.disMpage.Refresh ();
		}
		/// <summary>
		/// Only extra attributes with keys 7 to 22 or 31 to 34, inclusive, are listed.
		/// </summary>
		private bool IsNeedShowAttri (KeyValuePair<uint, Goods.tagGoodsAttriTExtro> item)
		{
			return (item.Key >= 7u && item.Key <= 22u) || (item.Key >= 31u && item.Key <= 34u);
		}


	}
}
