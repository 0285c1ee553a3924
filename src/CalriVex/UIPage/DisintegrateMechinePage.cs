using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{

	public class DisintegrateMechinePage : UIPage
	{
		private delegate void OnConfirm (Guid tagGuid, byte type);
		private delegate void SubRefresh ();
		private byte type;
		private GameObject itemRoot;
		private GameObject disDetail;
		private TroopSelect4DisPage troopSelect;
		private DisGoodsSelectPage goodsSelect;
		public List<tagGoods> goodsList;
		public Dictionary<int, bool> dicSelectState = new Dictionary<int, bool> ();
		private Dictionary<int, Guid> dicGuid = new Dictionary<int, Guid> ();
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
				UIEventListener.Get (this.itemRoot.transform.GetChild (i).gameObject).onClick = new UIEventListener.VoidDelegate (this.OnItemClick);
				i++;
			}
			this.InitDicGuid ();
		}
		
		public override void DestroyPage ()
		{
			bool flag = null != this.goodsSelect;
			if (flag) {
				this.goodsSelect.DestroyPage ();
			}
			bool flag2 = null != this.troopSelect;
			if (flag2) {
				this.troopSelect.DestroyPage ();
			}
			UnityEngine.Object.Destroy (base.gameObject);
		}
		
		public void SelfRefresh ()
		{
			bool flag = base.IsInvoking ("WaitCallFunc");
			if (!flag) {
				base.Invoke ("WaitCallFunc", 1f);
			}
		}
		
		private void WaitCallFunc ()
		{
			this.RefreshData ();
			this.InitDicGuid();
			this.Refresh ();
			this.waitRefresh = false;
		}

		private void InitDicGuid ()
		{
			this.dicGuid.Clear ();
			for (int i = 0; i < 5; i++) {
				this.dicGuid.Add(i, Guid.Empty);
			}
		}

		private void CreatSubPage ()
		{
			bool flag = 1 == (int)this.type;
			if (flag) {
				bool flag2 = null != this.goodsSelect;
				if (flag2) {
					return;
				}
				this.goodsList = new List<tagGoods> ();
				this.goodsSelect = UIFactory.Creator<DisGoodsSelectPage> ("UI/GoodsPackage/", "DisGoodsSelectPage", true, true, false);
				this.goodsSelect.gameObject.transform.parent = base.gameObject.transform;
				this.goodsSelect.gameObject.transform.localPosition = new Vector3 (0f, 0f, -2f);
				this.goodsSelect.disMpage = this;
				this.goodsSelect.UpdateGoodsList ();
			} else {
				bool flag3 = 2 == (int)this.type;
				if (flag3) {
					bool flag4 = null != this.troopSelect;
					if (!flag4) {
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
				bool flag = 1 == (int)this.type;
				if (flag) {
					this.itemRoot.transform.GetChild (i).Find ("troopIcon").gameObject.SetActive (false);
					this.itemRoot.transform.GetChild (i).Find ("goodsIcon").gameObject.SetActive (true);
					uISprite = this.itemRoot.transform.GetChild (i).Find ("goodsIcon").GetComponent<UISprite> ();
				} else {
					bool flag2 = 2 == (int)this.type;
					if (flag2) {
						this.itemRoot.transform.GetChild (i).Find ("troopIcon").gameObject.SetActive (true);
						this.itemRoot.transform.GetChild (i).Find ("goodsIcon").gameObject.SetActive (false);
						uISprite = this.itemRoot.transform.GetChild (i).Find ("troopIcon").GetComponent<UISprite> ();
					}
				}
				bool flag3 = null != uISprite;
				if (flag3) {
					uISprite.spriteName = "";
				}
				i++;
			}
		}

		public void ChangeSelectedState (int index)
		{
			bool flag = this.dicSelectState.ContainsKey (index);
			if (flag) {
				this.dicSelectState [index] = !this.dicSelectState [index];
				this.UpdateDicIcon (index);
			} else {
				Debug.LogError ("目前没有索引为" + index + "的物品存在于状态字典");
			}
		}

		private void UpdateDicIcon (int index)
		{
			Guid empty = Guid.Empty;
			bool flag = 1 == (int)this.type;
			if (flag) {
				empty = this.goodsList [index].guid;
			} else {
				bool flag2 = 2 == (int)this.type;
				if (flag2) {
					empty = this.troopSelect.GetTagIndexTroop (index).guid;
				}
			}
			List<int> list = new List<int> (this.dicGuid.Keys);
			int i = 0;
			int count = list.Count;
			while (i < count) {
				bool flag3 = this.dicSelectState [index];
				if (flag3) {
					bool flag4 = Guid.Empty == this.dicGuid [list [i]];
					if (flag4) {
						this.dicGuid [list [i]] = empty;
						break;
					}
				} else {
					bool flag5 = empty == this.dicGuid [list [i]];
					if (flag5) {
						this.dicGuid [list [i]] = Guid.Empty;
						break;
					}
				}
				i++;
			}
		}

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
			bool flag = 1 == (int)this.type && null != this.goodsSelect;
			if (flag) {
				int count2 = this.goodsList.Count;
				bool flag2 = count2 == 0;
				if (flag2) {
					Game.GetInstance ().ShowTips (StringUtil.GetInstance ().GetString (11u, 51u), null, 0, true, 0.8f);
				}
				int j = 0;
				while (j < count2) {
					bool flag3 = j >= this.dicGuid.Count;
					if (flag3) {
						break;
					}
					this.ChangeSelectedState (j);
					j++;
				}
			} else {
				bool flag4 = 2 == (int)this.type && null != this.troopSelect;
				if (flag4) {
					int k = 0;
					int count3 = this.dicGuid.Count;
					while (k < count3) {
						TroopSelf tagIndexTroop = this.troopSelect.GetTagIndexTroop (k);
						bool flag5 = tagIndexTroop == null;
						if (flag5) {
							bool flag6 = k != 0;
							if (!flag6) {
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
				bool flag = 1 == (int)this.type;
				if (flag) {
					uISprite2 = this.itemRoot.transform.GetChild (i).Find ("goodsIcon").GetComponent<UISprite> ();
					tagGoods tagGoods = Game.GetInstance ().mainShape.FindGoods (this.dicGuid [i]);
					bool flag2 = tagGoods != null;
					if (flag2) {
						text3 = ((int)tagGoods.goods.GetAttrEx (BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1).ToString ();
						text = tagGoods.goods.strImage;
						text2 = tagGoods.goods.strName;
					}
				}
				bool flag3 = 2 == (int)this.type;
				if (flag3) {
					uISprite2 = this.itemRoot.transform.GetChild (i).Find ("troopIcon").GetComponent<UISprite> ();
					TroopSelf troop = Game.GetInstance ().mainShape.GetTroop (this.dicGuid [i]);
					bool flag4 = troop != null;
					if (flag4) {
						text3 = troop.armyData.XD.ToString ();
						text = troop.armyData.strICon;
						text2 = troop.armyData.strName;
					}
				}
				uILabel = this.itemRoot.transform.GetChild (i).Find ("Name").GetComponent<UILabel> ();
				uISprite = this.itemRoot.transform.GetChild (i).Find ("Sprite").GetComponent<UISprite> ();
				bool flag5 = null != uISprite2 && null != uILabel && null != uISprite;
				if (flag5) {
					uILabel.text = text2;
					uISprite2.spriteName = text;
					uISprite.spriteName = text3;
				}
				i++;
			}
		}

		public bool CanChooseMore ()
		{
			int num = 0;
			List<bool> list = new List<bool> (this.dicSelectState.Values);
			foreach (bool current in list) {
				bool flag = current;
				if (flag) {
					num++;
				}
			}
			bool result;
			bool flag2 = num < this.dicGuid.Count;
			result = flag2;
			return result;
		}

		public bool IsSelected (int index)
		{
			bool result;
			bool flag = !this.dicSelectState.ContainsKey (index);
			if (flag) {
				result = true;
			} else {
				bool flag2 = this.dicSelectState [index];
				if (flag2) {
					result = true;
				} else {
					result = false;
				}
			}
			return result;
		}

		private bool IsNotice (ref uint textIndex)
		{
			List<Guid> list = new List<Guid> (this.dicGuid.Values);
			foreach (Guid current in list) {
				bool flag = 1 == (int)this.type;
				if (flag) {
					tagGoods tagGoods = Game.GetInstance ().mainShape.FindGoods (current);
					bool flag2 = tagGoods == null;
					if (!flag2) {
						int lValue = (int)tagGoods.goods.GetAttrEx (BaseDef.GOODS_ADDON_PROPERTIES.GAP_QUALITY).lValue1;
						bool flag3 = lValue <= 3;
						if (!flag3) {
							textIndex = 301u;
							return true;
						}
					}
				} else {
					bool flag4 = 2 == (int)this.type;
					if (flag4) {
						TroopSelf troop = Game.GetInstance ().mainShape.GetTroop (current);
						bool flag5 = troop != null;
						if (flag5) {
							int xD = troop.armyData.XD;
							bool flag6 = xD > 4;
							if (flag6) {
								textIndex = 215u;
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		private void DoConfirm ()
		{
			bool flag = false;
			List<Guid> list = new List<Guid> (this.dicGuid.Values);
			int i = 0;
			int count = list.Count;
			while (i < count) {
				bool flag2 = !(list [i] == Guid.Empty);
				if (flag2) {
					flag = true;
					this.TalkingDataItemDisappearStatistics (list [i]);
					this.Confirm2Dis (list [i], 1);
				}
				i++;
			}
			this.waitRefresh = flag;
			bool flag3 = !flag;
			if (flag3) {
				Game.GetInstance ().ShowTips (StringUtil.GetInstance ().GetString (11u, 75u), null, 0, true, 0.8f);
			}
		}
		private void TalkingDataItemDisappearStatistics (Guid tagGuid)
		{
			bool flag = PlatformType.PT_RK == Platform.GetInstance ().pType;
			if (flag) {
				bool flag2 = 1 == (int)this.type;
				if (flag2) {
					tagGoods tagGoods = Game.GetInstance ().mainShape.FindGoods (tagGuid);
					bool flag3 = tagGoods != null;
					if (flag3) {
						TDGAItem.OnUse (tagGoods.goods.strName, 1);
					}
				} else {
					bool flag4 = 2 == (int)this.type;
					if (flag4) {
						TroopSelf troop = Game.GetInstance ().mainShape.GetTroop (tagGuid);
						bool flag5 = troop != null;
						if (flag5) {
							TDGAItem.OnUse (troop.armyData.strName, 1);
						}
					}
				}
			}
		}
		private void OnItemClick (GameObject go)
		{
			bool flag = this.waitRefresh;
			if (!flag) {
				bool flag2 = 1 == (int)this.type && null != this.goodsSelect;
				if (flag2) {
					this.goodsSelect.gameObject.SetActive (true);
					this.goodsSelect.Refresh ();
				} else {
					bool flag3 = 2 == (int)this.type && null != this.troopSelect;
					if (flag3) {
						this.troopSelect.gameObject.SetActive (true);
						this.troopSelect.Refresh ();
					}
				}
			}
		}
		
		private void OnClick (GameObject go)
		{
			bool flag = ("Back" == go.name);
			if (flag) {
				this.DestroyPage ();
			} else {
				bool flag2 = ("Confirm" == go.name);
				if (flag2) {
					bool flag3 = this.waitRefresh;
					if (!flag3) {
						uint num = 0u;
						bool flag4 = this.IsNotice (ref num);
						if (flag4) {
							CloverUtils.OpenMessageBox (StringUtil.GetInstance ().GetString (14u, num), BaseDef.MSGBOX_TYPE.NORMAL, new MessageBox.MessageBoxDo (this.DoConfirm), null);
						} else {
							this.DoConfirm ();
						}
					}
				} else {
					bool flag5 = ("QuickFill" == go.name);
					if (flag5) {
						bool flag6 = this.waitRefresh;
						if (!flag6) {
							this.QuickFill ();
						}
					} else {
						bool flag7 = ("Detail" == go.name);
						if (flag7) {
							this.disDetail.SetActive (true);
						} else {
							bool flag8 = ("CollideDetail" == go.name);
							if (flag8) {
								this.disDetail.SetActive (false);
							}
						}
					}
				}
			}
		}
		
		public byte nowType {
			get{
				return this.type;
			}
			set{
				this.type = value;
				this.CreatSubPage();
				this.SetIconSprites();
				bool flag = 1 == (int)this.type;
				if (flag) {
					this.Confirm2Dis = new DisintegrateMechinePage.OnConfirm (NetManager.getInstance ().SendDecompseGoodsMsg);
					this.RefreshData = new DisintegrateMechinePage.SubRefresh (this.goodsSelect.UpdateGoodsList);
				} else {
					bool flag2 = 2 == (int)this.type;
					if (flag2) {
						this.Confirm2Dis = new DisintegrateMechinePage.OnConfirm (NetManager.getInstance ().SendTroopDecomposeMsg);
						this.RefreshData = new DisintegrateMechinePage.SubRefresh (this.troopSelect.RefreshTroop);
					}
				}
			}
		}
	}
}
