/*
 * Shows the win screen for a gate battle. InitPage fills the commander and troop panel at once and
 * plays the win sound. AddReward is then called once per dropped item and fills reward slots R0,
 * R1 and so on in call order. Close either hands control to GT4.ResultOP when the game is in that
 * state, or clears the fight type and changes region.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
	public class GateResultPage : UIPage
	{
		private GameObject rewards;
		private GameObject troops;
		/// <summary>
		/// Next free reward slot; each AddReward writes to it and then advances it, so a third call
		/// writes R2.
		/// </summary>
		private int nIndex = 0;

		public override void InitPage()
		{
			data.InitDM(base.gameObject);
			rewards = data.GetUIObject("Reward");
			troops = data.GetUIObject("Troop");
			UIEventListener.Get(data.GetUIObject("Close")).onClick = new UIEventListener.VoidDelegate(OnClick);
			UpdateView();
			AudioContorller.GetInstance().Play("Audio/Battlefield/Win");
		}

		public override void DestroyPage()
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}

		private void OnClick(GameObject go)
		{
			if ("Close" == go.name)
			{
				// In the GT4 state the fight type is left for ResultOP; other states reset it here
				// and switch with ChangeRgn(2, 3).
				if (Game.GetInstance().GetGameState() == GameState.GT4)
				{
					Singleton<GT4>.GetInstance().ResultOP();
				}
				else
				{
					Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_NULL;
					Game.GetInstance().ChangeRgn(2, 3);
				}
				DestroyPage();
			}
		}

		public void AddReward(BaseDef.tagDropGoods dropGoods)
		{
			Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(dropGoods.nGoodsID);
			rewards.transform.Find("R" + nIndex + "/Icon").GetComponent<UISprite>().spriteName = goods.strImage;
			rewards.transform.Find("R" + nIndex + "/Number").GetComponent<UILabel>().text = "x" + dropGoods.nCount;
			nIndex++;
		}

		private void UpdateView()
		{
			MainPlayer player = Game.GetInstance().mainShape;
			troops.transform.Find("T0/Head").GetComponent<UISprite>().spriteName = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIcon(player.tagPPty.wMilitaryRank, player.tagPPty.btSex);
			troops.transform.Find("T0/Level").GetComponent<UILabel>().text = player.tagPPty.wLevel.ToString();
			troops.transform.Find("T0/Exp").GetComponent<UISlider>().value = ((float)player.tagPPty.dwExp + 0f) / (float)player.nUpExp;
			troops.transform.Find("T0/Exp/Label").GetComponent<UILabel>().text = player.tagPPty.dwExp + "/" + player.nUpExp;
			// The troop list is read when the view is built in InitPage; up to six troops fill T1
			// to T6 and the remaining slots are hidden.
			List<TroopSelf> troopList = player.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_FIGHT, BaseDef.TROOP_TYPE.TYPE_ALL, 0);
			int troopIndex = 0;
			for (int slot = 1; slot <= 6; slot++)
			{
				if (troopIndex < troopList.Count)
				{
					TroopSelf troop = troopList[troopIndex++];
					troops.transform.Find("T" + slot + "/Head").GetComponent<UISprite>().spriteName = troop.armyData.strICon;
					troops.transform.Find("T" + slot + "/Level").GetComponent<UILabel>().text = "Lv." + troop.tagTPty.wLevel;
					troops.transform.Find("T" + slot + "/Exp").GetComponent<UISlider>().value = ((float)troop.tagTPty.dwExp + 0f) / (float)troop.tagTPty.dwUpExp;
				}
				else
				{
					troops.transform.Find("T" + slot + "/Head").GetComponent<UISprite>().gameObject.SetActive(false);
					troops.transform.Find("T" + slot + "/Level").GetComponent<UILabel>().gameObject.SetActive(false);
					troops.transform.Find("T" + slot + "/Exp").GetComponent<UISlider>().gameObject.SetActive(false);
				}
			}
		}
	}
}
