/*
 * Shows the defeat screen. SetReward plays the losing sound, hides the three goods labels and
 * writes either the PVP standing or a fixed failure text. Close returns to the PVP page or region
 * 2, depending on the fight type. Every other button changes to region 2 and leaves its own name
 * in Game.flagBattleFail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
	public class FailPage : UIPage
	{
		private UILabel[] goodsLabels;
		private UILabel failResult;

		public override void InitPage()
		{
			data.InitDM(base.gameObject);
			UIEventListener.Get(data.GetUIObject("Close")).onClick = new UIEventListener.VoidDelegate(OnClick);
			UIEventListener.Get(data.GetUIObject("Lady")).onClick = new UIEventListener.VoidDelegate(OnClick);
			UIEventListener.Get(data.GetUIObject("Military")).onClick = new UIEventListener.VoidDelegate(OnClick);
			UIEventListener.Get(data.GetUIObject("PjUp")).onClick = new UIEventListener.VoidDelegate(OnClick);
			UIEventListener.Get(data.GetUIObject("Hire")).onClick = new UIEventListener.VoidDelegate(OnClick);
			UIEventListener.Get(data.GetUIObject("Strength")).onClick = new UIEventListener.VoidDelegate(OnClick);
			failResult = data.GetUIElem<UILabel>("FailResult");
			goodsLabels = new UILabel[3];
			goodsLabels[0] = data.GetUIElem<UILabel>("G0");
			goodsLabels[1] = data.GetUIElem<UILabel>("G1");
			goodsLabels[2] = data.GetUIElem<UILabel>("G2");
		}

		public override void DestroyPage()
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}

		/// <summary>
		/// Only the PVP branch uses the offsets. Each format string gets the current value, an up,
		/// same or down word, and the offset, with an empty string for zero; e.g. a rank offset of
		/// -3 prints -3 beside the down word.
		/// </summary>
		public void SetReward(Dictionary<uint, uint> dicGoods = null, int rankOffset = 0, int fightMiliOffset = 0)
		{
			AudioContorller.GetInstance().Play("Audio/Battlefield/Lose");
			for (int i = 0; i < 3; i++)
			{
				goodsLabels[i].gameObject.SetActive(false);
			}
			if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_PVP)
			{
				string fightMiliText = StringUtil.GetInstance().GetString(14u, 507u);
				string rankText = StringUtil.GetInstance().GetString(14u, 504u);
				int selfFightMili = Singleton<PVPDataReader>.GetInstance().selfFightMili;
				ushort selfRank = Singleton<PVPDataReader>.GetInstance().selfRank;
				string upText = StringUtil.GetInstance().GetString(14u, 513u);
				string sameText = StringUtil.GetInstance().GetString(14u, 521u);
				string downText = StringUtil.GetInstance().GetString(14u, 514u);
				if (fightMiliOffset > 0)
				{
					fightMiliText = string.Format(fightMiliText, selfFightMili, upText, fightMiliOffset);
				}
				else if (fightMiliOffset == 0)
				{
					fightMiliText = string.Format(fightMiliText, selfFightMili, sameText, "");
				}
				else
				{
					fightMiliText = string.Format(fightMiliText, selfFightMili, downText, fightMiliOffset);
				}
				if (rankOffset > 0)
				{
					rankText = string.Format(rankText, selfRank, upText, rankOffset);
				}
				else if (rankOffset == 0)
				{
					rankText = string.Format(rankText, selfRank, sameText, "");
				}
				else
				{
					rankText = string.Format(rankText, selfRank, downText, rankOffset);
				}
				// The fight-military text comes first and the rank text follows, with no
				// separator.
				failResult.text = fightMiliText + rankText;
				return;
			}
			failResult.text = StringUtil.GetInstance().GetString(14u, 1400u);
		}

		private void FillSingleGoods(uint goodsID, uint count, ref int index)
		{
			Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(goodsID);
			UISprite icon = goodsLabels[index].transform.Find("Icon").GetComponent<UISprite>();
			icon.spriteName = goods.strImage;
			goodsLabels[index].gameObject.SetActive(true);
			goodsLabels[index].text = "X" + count;
			index = index + 1;
		}

		private void OnClick(GameObject go)
		{
			if ("Close" == go.name)
			{
				if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_PVP)
				{
					UIFactory.Creator<PVPPage>("UI/PVP/", "PVPPage", true, true, false);
				}
				else if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_NORMAL && !Battlefield.GetInstance().currentDungeonData.normal)
				{
					Game.GetInstance().flagBattleFail = "Fuben1";
					Game.GetInstance().ChangeRgn(2);
				}
				else
				{
					Game.GetInstance().ChangeRgn(2);
					if (Game.GetInstance().mainUI != null)
					{
						Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
					}
				}
				// The fight type is cleared on every Close path before the page is destroyed.
				Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_NULL;
				DestroyPage();
				return;
			}
			// Lady, Military, PjUp, Hire and Strength all reach here; the button's name is stored
			// after the region change is requested.
			UnityEngine.Object.Destroy(base.gameObject);
			Game.GetInstance().ChangeRgn(2);
			Game.GetInstance().flagBattleFail = go.name;
		}
	}
}
