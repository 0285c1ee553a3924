/*
 * Disintegration screen with five slots, filled either with goods (type 1) or with troops (type
 * 2). Setting nowType after InitPage creates the matching selection sub-page, clears the slot
 * icons, and binds Confirm2Dis to the network send and RefreshData to the sub-page's reload.
 * Sub-pages toggle dicSelectState, which maps list index to chosen, and UpdateDicIcon mirrors each
 * toggle into dicGuid, which maps slot to the chosen Guid or Guid.Empty. Refresh draws the slots
 * from dicGuid. After a confirm, waitRefresh blocks input until the delayed WaitCallFunc, started
 * through SelfRefresh, reloads data and empties the slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{

	public class DisintegrateMechinePage : UIPage
	{
		private delegate void OnConfirm (Guid tagGuid, byte type);
		private delegate void SubRefresh ();
		/// <summary>
		/// 1 means goods and 2 means troops; any other value leaves the sub-page and the delegates
		/// unset.
		/// </summary>
		private byte type;
		private GameObject itemRoot;
		private GameObject disDetail;
		private TroopSelect4DisPage troopSelect;
		private DisGoodsSelectPage goodsSelect;
		public List<tagGoods> goodsList;
		/// <summary>
		/// Shared with the sub-pages, which write to it by list index.
		/// </summary>
		public Dictionary<int, bool> dicSelectState = new Dictionary<int, bool> ();
		/// <summary>
		/// Slot index 0 to 4 mapped to the chosen entry's Guid, or Guid.Empty for a free slot.
		/// </summary>
		private Dictionary<int, Guid> dicGuid = new Dictionary<int, Guid> ();
		/// <summary>
		/// Set by DoConfirm when at least one message was sent, and cleared by WaitCallFunc.
		/// </summary>
		private bool waitRefresh;
		private DisintegrateMechinePage.OnConfirm Confirm2Dis;
		private DisintegrateMechinePage.SubRefresh RefreshData;
		public override void InitPage ()
		{
			this.data.InitDM (base.gameObject);
			base.gameObject.transform.localPosition = new Vector3 (0f, 0f, -2f);
			UIEventListener.Get (this.data.GetUIObject ("Back")).onClick = new UIEventListener.VoidDelegate (this.OnClick);
			UIEventListener.Get (this.data.GetUIObject ("Confirm")).onClick = new UIEventListener.VoidDelegate (this.OnClick);
			UIEventListener.Get (this.data.GetUIObject ("QuickFill")).onClick = new UIEventListener.VoidDelegate (this.OnClick);
			UIEventListener.Get (this.data.GetUIObject ("Detail")).onClick = new UIEventListener.VoidDelegate (this.OnClick);
			UIEventListener.Get (this.data.GetUIObject ("CollideDetail")).onClick = new UIEventListener.VoidDelegate (this.OnClick);
			this.disDetail = this.data.GetUIObject ("DisDetail");
			this.itemRoot = this.data.GetUIObject ("ItemList");
			int i = 0;
			int childCount = this.itemRoot.transform.childCount;
			while (i < childCount) {
				// Every slot opens the current sub-page on click.
				UIEventListener.Get (this.itemRoot.transform.GetChild (i).gameObject).onClick = new UIEventListener.VoidDelegate (this.OnItemClick);
				i++;
			}
			this.InitDicGuid ();
		}
		
		/// <summary>
		/// Destroys the sub-pages explicitly as well as this page.
		/// </summary>
		public override void DestroyPage ()
		{
			if (null != this.goodsSelect) {
				this.goodsSelect.DestroyPage ();
			}
			if (null != this.troopSelect) {
				this.troopSelect.DestroyPage ();
			}
			UnityEngine.Object.Destroy (base.gameObject);
		}
		
		/// <summary>
		/// Calls made within the one-second delay collapse into one run. Invoke looks WaitCallFunc
		/// up by name, so renaming that method breaks this.
		/// </summary>
		public void SelfRefresh ()
		{
			if (!base.IsInvoking ("WaitCallFunc")) {
				base.Invoke ("WaitCallFunc", 1f);
			}
		}
		
		/// <summary>
		/// RefreshData runs first so the sub-page's lists and selection states are rebuilt before
		/// the slots are emptied and redrawn.
		/// </summary>
		private void WaitCallFunc ()
		{
			this.RefreshData ();
			this.InitDicGuid();
			this.Refresh ();
			this.waitRefresh = false;
		}

		/// <summary>
		/// Creates exactly five empty slots; this count caps CanChooseMore and QuickFill.
		/// </summary>
		private void InitDicGuid ()
		{
			this.dicGuid.Clear ();
			for (int i = 0; i < 5; i++) {
				this.dicGuid.Add(i, Guid.Empty);
			}
		}

		/// <summary>
		/// Each sub-page is created only once and reused when the type is set again. goodsList is
		/// replaced before UpdateGoodsList fills it.
		/// </summary>
		private void CreatSubPage ()
		{
			if (1 == this.type) {
				if (null != this.goodsSelect) {
					return;
				}
				this.goodsList = new List<tagGoods> ();
				this.goodsSelect = UIFactory.Creator<DisGoodsSelectPage> ("UI/GoodsPackage/", "DisGoodsSelectPage", true, true, false);
				this.goodsSelect.gameObject.transform.parent = base.gameObject.transform;
				this.goodsSelect.gameObject.transform.localPosition = new Vector3 (0f, 0f, -2f);
				this.goodsSelect.disMpage = this;
				this.goodsSelect.UpdateGoodsList ();
			} else {
				if (2 == this.type) {
					if (null == this.troopSelect) {
						this.troopSelect = UIFactory.Creator<TroopSelect4DisPage> ("UI/TroopPackage/", "TroopSelect4InheritPage", true, true, false);
						this.troopSelect.gameObject.transform.parent = base.gameObject.transform;
						this.troopSelect.gameObject.transform.localPosition = new Vector3 (0f, 0f, -2f);
						this.troopSelect.disMpage = this;
						this.troopSelect.HideAllSelected ();
					}
				}
			}
		}

		private void SetIconSprites ()
		{
			int i = 0;
			int childCount = this.itemRoot.transform.childCount;
			while (i < childCount) {
				UISprite uISprite = null;
				if (1 == this.type) {
					this.itemRoot.transform.GetChild (i).Find ("troopIcon").gameObject.SetActive (false);
					this.itemRoot.transform.GetChild (i).Find ("goodsIcon").gameObject.SetActive (true);
					uISprite = this.itemRoot.transform.GetChild (i).Find ("goodsIcon").GetComponent<UISprite> ();
				} else {
					if (2 == this.type) {
						this.itemRoot.transform.GetChild (i).Find ("troopIcon").gameObject.SetActive (true);
						this.itemRoot.transform.GetChild (i).Find ("goodsIcon").gameObject.SetActive (false);
						uISprite = this.itemRoot.transform.GetChild (i).Find ("troopIcon").GetComponent<UISprite> ();
					}
				}
				if (null != uISprite) {
					uISprite.spriteName = "";
				}
				i++;
			}
		}

		public void ChangeSelectedState (int index)
		{
			if (this.dicSelectState.ContainsKey (index)) {
				this.dicSelectState [index] = !this.dicSelectState [index];
				this.UpdateDicIcon (index);
			} else {
				Debug.LogError ("目前没有索引为" + index + "的物品存在于状态字典");
			}
		}

		/// <summary>
		/// The local named empty holds the guid of the entry at index. When the entry becomes
		/// selected, it goes into the first free slot; when it is deselected, the first slot
		/// holding it is cleared. Example: slots [A, Empty, C, Empty, Empty] and selecting B gives
		/// [A, B, C, Empty, Empty]. When no slot is free, nothing is stored.
		/// </summary>
		private void UpdateDicIcon (int index)
		{
			Guid empty = Guid.Empty;
			if (1 == this.type) {
				empty = this.goodsList [index].guid;
			} else {
				if (2 == this.type) {
					empty = this.troopSelect.GetTagIndexTroop (index).guid;
				}
			}
			List<int> list = new List<int> (this.dicGuid.Keys);
			int i = 0;
			int count = list.Count;
			while (i < count) {
				if (this.dicSelectState [index]) {
					if (Guid.Empty == this.dicGuid [list [i]]) {
						this.dicGuid [list [i]] = empty;
						break;
					}
				} else {
					if (empty == this.dicGuid [list [i]]) {
						this.dicGuid [list [i]] = Guid.Empty;
						break;
					}
				}
				i++;
			}
		}

		/// <summary>
		/// Clears all slots and selections, then selects entries from index 0 upward until the list
		/// or the five slots run out. For troops, filling stops at the first index with no troop,
		/// and a tip appears only when index 0 has none.
		/// </summary>
		private void QuickFill ()
		{
			this.InitDicGuid ();
			List<int> list = new List<int> (this.dicSelectState.Keys);
			int i = 0;
			int count = list.Count;
			while (i < count) {
				this.dicSelectState [list [i]] = false;
				i++;
			}
			if (1 == this.type && null != this.goodsSelect) {
				int count2 = this.goodsList.Count;
				if (count2 == 0) {
					Game.GetInstance ().ShowTips (StringUtil.GetInstance ().GetString (11u, 51u), null, 0, true, 0.8f);
				}
				int j = 0;
				while (j < count2) {
					if (j >= this.dicGuid.Count) {
						break;
					}
					this.ChangeSelectedState (j);
					j++;
				}
			} else {
				if (2 == this.type && null != this.troopSelect) {
					int k = 0;
					int count3 = this.dicGuid.Count;
					while (k < count3) {
						TroopSelf tagIndexTroop = this.troopSelect.GetTagIndexTroop (k);
						if (tagIndexTroop == null) {
							if (k == 0) {
								Game.GetInstance ().ShowTips (StringUtil.GetInstance ().GetString (11u, 74u), null, 0, true, 0.8f);
							}
							break;
						} else {
							this.ChangeSelectedState (k);
							k++;
						}
					}
				}
			}
			this.Refresh ();
		}

		/// <summary>
		/// Reads dicGuid[i] for each slot child, so the list must have no more children than
		/// dicGuid's five keys. A slot whose lookup returns null shows an empty icon and name and
		/// the frame sprite "1".
		/// </summary>
		public void Refresh ()
		{
			int i = 0;
			int childCount = this.itemRoot.transform.childCount;
			while (i < childCount) {
				string text = "";
				string text2 = "";
				string text3 = "1";
				UISprite uISprite = null;
				UISprite uISprite2 = null;
				UILabel uILabel = null;
				if (1 == this.type) {
					uISprite2 = this.itemRoot.transform.GetChild (i).Find ("goodsIcon").GetComponent<UISprite> ();
					tagGoods tagGoods = Game.GetInstance ().mainShape.FindGoods (this.dicGuid [i]);
					if (tagGoods != null) {
						// The quality value, or the troop's XD value for troops, is used directly
						// as the frame sprite name.
						text3 = ((int)tagGoods.goods.GetAttrEx (BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1).ToString ();
						text = tagGoods.goods.strImage;
						text2 = tagGoods.goods.strName;
					}
				}
				if (2 == this.type) {
					uISprite2 = this.itemRoot.transform.GetChild (i).Find ("troopIcon").GetComponent<UISprite> ();
					TroopSelf troop = Game.GetInstance ().mainShape.GetTroop (this.dicGuid [i]);
					if (troop != null) {
						text3 = troop.armyData.XD.ToString ();
						text = troop.armyData.strICon;
						text2 = troop.armyData.strName;
					}
				}
				uILabel = this.itemRoot.transform.GetChild (i).Find ("Name").GetComponent<UILabel> ();
				uISprite = this.itemRoot.transform.GetChild (i).Find ("Sprite").GetComponent<UISprite> ();
				if (null != uISprite2 && null != uILabel && null != uISprite) {
					uILabel.text = text2;
					uISprite2.spriteName = text;
					uISprite.spriteName = text3;
				}
				i++;
			}
		}

		/// <summary>
		/// Counts true entries against the slot count: four selected returns true, five returns
		/// false.
		/// </summary>
		public bool CanChooseMore ()
		{
			int num = 0;
			List<bool> list = new List<bool> (this.dicSelectState.Values);
			foreach (bool current in list) {
				if (current) {
					num++;
				}
			}
			return num < this.dicGuid.Count;
		}

		/// <summary>
		/// An index missing from the dictionary counts as selected.
		/// </summary>
		public bool IsSelected (int index)
		{
			bool result;
			if (!this.dicSelectState.ContainsKey (index)) {
				result = true;
			} else {
				if (this.dicSelectState [index]) {
					result = true;
				} else {
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Stops at the first slot holding goods of quality above 3 or a troop with XD above 4, and
		/// writes 301 or 215 as the warning's string index in table 14.
		/// </summary>
		private bool IsNotice (ref uint textIndex)
		{
			List<Guid> list = new List<Guid> (this.dicGuid.Values);
			foreach (Guid current in list) {
				if (1 == this.type) {
					tagGoods tagGoods = Game.GetInstance ().mainShape.FindGoods (current);
					if (tagGoods != null) {
						int lValue = (int)tagGoods.goods.GetAttrEx (BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
						if (lValue > 3) {
							textIndex = 301u;
							return true;
						}
					}
				} else {
					if (2 == this.type) {
						TroopSelf troop = Game.GetInstance ().mainShape.GetTroop (current);
						if (troop != null) {
							int xD = troop.armyData.XD;
							if (xD > 4) {
								textIndex = 215u;
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sends one message per filled slot, with a second argument of 1, and records each in the
		/// statistics. When every slot is empty, it shows a tip and leaves waitRefresh false.
		/// </summary>
		private void DoConfirm ()
		{
			bool flag = false;
			List<Guid> list = new List<Guid> (this.dicGuid.Values);
			int i = 0;
			int count = list.Count;
			while (i < count) {
				if (list [i] != Guid.Empty) {
					flag = true;
					this.TalkingDataItemDisappearStatistics (list [i]);
					this.Confirm2Dis (list [i], 1);
				}
				i++;
			}
			this.waitRefresh = flag;
			if (!flag) {
				Game.GetInstance ().ShowTips (StringUtil.GetInstance ().GetString (11u, 75u), null, 0, true, 0.8f);
			}
		}
		/// <summary>
		/// Only on PT_RK does this report one use of the entry's name through TDGAItem.OnUse.
		/// </summary>
		private void TalkingDataItemDisappearStatistics (Guid tagGuid)
		{
			if (PlatformType.PT_RK == Platform.GetInstance ().pType) {
				if (1 == this.type) {
					tagGoods tagGoods = Game.GetInstance ().mainShape.FindGoods (tagGuid);
					if (tagGoods != null) {
						TDGAItem.OnUse (tagGoods.goods.strName, 1);
					}
				} else {
					if (2 == this.type) {
						TroopSelf troop = Game.GetInstance ().mainShape.GetTroop (tagGuid);
						if (troop != null) {
							TDGAItem.OnUse (troop.armyData.strName, 1);
						}
					}
				}
			}
		}
		private void OnItemClick (GameObject go)
		{
			if (!this.waitRefresh) {
				if (1 == this.type && null != this.goodsSelect) {
					this.goodsSelect.gameObject.SetActive (true);
					this.goodsSelect.Refresh ();
				} else {
					if (2 == this.type && null != this.troopSelect) {
						this.troopSelect.gameObject.SetActive (true);
						this.troopSelect.Refresh ();
					}
				}
			}
		}
		
		/// <summary>
		/// Buttons are told apart by object name. Confirm and QuickFill are ignored while
		/// waitRefresh is set. A warning found by IsNotice opens a message box that runs DoConfirm
		/// only when confirmed.
		/// </summary>
		private void OnClick (GameObject go)
		{
			if (("Back" == go.name)) {
				this.DestroyPage ();
			} else {
				if (("Confirm" == go.name)) {
					if (!this.waitRefresh) {
						uint num = 0u;
						if (this.IsNotice (ref num)) {
							CloverUtils.OpenMessageBox (StringUtil.GetInstance ().GetString (14u, num), BaseDef.MSGBOX_TYPE.NORMAL, new MessageBox.MessageBoxDo (this.DoConfirm), null);
						} else {
							this.DoConfirm ();
						}
					}
				} else {
					if (("QuickFill" == go.name)) {
						if (!this.waitRefresh) {
							this.QuickFill ();
						}
					} else {
						if (("Detail" == go.name)) {
							this.disDetail.SetActive (true);
						} else {
							if (("CollideDetail" == go.name)) {
								this.disDetail.SetActive (false);
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// The setter order matters: CreatSubPage must make goodsSelect or troopSelect before its
		/// reload method is bound to RefreshData.
		/// </summary>
		public byte nowType {
			get{
				return this.type;
			}
			set{
				this.type = value;
				this.CreatSubPage();
				this.SetIconSprites();
				if (1 == this.type) {
					this.Confirm2Dis = new DisintegrateMechinePage.OnConfirm (NetManager.getInstance ().SendDecompseGoodsMsg);
					this.RefreshData = new DisintegrateMechinePage.SubRefresh (this.goodsSelect.UpdateGoodsList);
				} else {
					if (2 == this.type) {
						this.Confirm2Dis = new DisintegrateMechinePage.OnConfirm (NetManager.getInstance ().SendTroopDecomposeMsg);
						this.RefreshData = new DisintegrateMechinePage.SubRefresh (this.troopSelect.RefreshTroop);
					}
				}
			}
		}
	}
}
