/*
 * Shows the PVP victory screen. InitPage finds the three goods labels and plays the win sound.
 * SetReward writes the defeated enemy's name, the fight-military and rank changes, and the goods.
 * Close clears the fight type, destroys the page and opens the PVP page again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriVex
{
	public class PVPResultPage : UIPage
	{
		private UILabel[] goodsLabels;

		public override void InitPage()
		{
			data.InitDM(base.gameObject);
			goodsLabels = new UILabel[3];
			goodsLabels[0] = data.GetUIElem<UILabel>("G0");
			goodsLabels[1] = data.GetUIElem<UILabel>("G1");
			goodsLabels[2] = data.GetUIElem<UILabel>("G2");
			UIEventListener.Get(data.GetUIObject("Close")).onClick = new UIEventListener.VoidDelegate(OnClick);
			AudioContorller.GetInstance().Play("Audio/Battlefield/Win");
		}

		public override void DestroyPage()
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}

		public void SetReward(Dictionary<uint, uint> dicGoods, int rankOffset, int fightMiliOffset)
		{
			string description = StringUtil.GetInstance().GetString(14u, 503u);
			description = string.Format(description, Singleton<PVPDataReader>.GetInstance().enemyData.name);
			data.GetUIElem<UILabel>("Dec").text = description;
			UILabel rankLabel = data.GetUIElem<UILabel>("Rank");
			string fightMiliText = StringUtil.GetInstance().GetString(14u, 507u);
			string rankText = StringUtil.GetInstance().GetString(14u, 504u);
			int selfFightMili = Singleton<PVPDataReader>.GetInstance().selfFightMili;
			ushort selfRank = Singleton<PVPDataReader>.GetInstance().selfRank;
			string upText = StringUtil.GetInstance().GetString(14u, 513u);
			string sameText = StringUtil.GetInstance().GetString(14u, 521u);
			string downText = StringUtil.GetInstance().GetString(14u, 514u);
			// Each text gets the current value, an up, same or down word, and the offset, with an
			// empty string when the offset is zero.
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
			rankLabel.text = fightMiliText + rankText;
			for (int i = 0; i < 3; i++)
			{
				goodsLabels[i].gameObject.SetActive(false);
			}
			// G0 always shows the fight-military offset as plain text; goods fill G1 and G2 in the
			// dictionary's enumeration order.
			goodsLabels[0].gameObject.SetActive(true);
			goodsLabels[0].text = fightMiliOffset.ToString();
			int index = 1;
			foreach (KeyValuePair<uint, uint> goods in dicGoods)
			{
				FillSingleGoods(goods.Key, goods.Value, ref index);
			}
		}

		private void FillSingleGoods(uint goodsID, uint count, ref int index)
		{
			// Only labels 0 to 2 exist, so entries after the second good are skipped; with three
			// goods the third is dropped.
			if (index > 2)
			{
				return;
			}
			Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(goodsID);
			UISprite icon = goodsLabels[index].gameObject.transform.Find("Icon").GetComponent<UISprite>();
			icon.spriteName = goods.strImage;
			goodsLabels[index].gameObject.SetActive(true);
			goodsLabels[index].transform.Find("Name").GetComponent<UILabel>().text = goods.strName;
			goodsLabels[index].text = "X" + count;
			index = index + 1;
		}

		private void OnClick(GameObject go)
		{
			if (go.name == "Close")
			{
				Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_NULL;
				DestroyPage();
				// PVPPage is created after this page's Destroy call; Unity removes this object at
				// the end of the frame.
				UIFactory.Creator<PVPPage>("UI/PVP/", "PVPPage", true, true, false);
			}
		}
	}
}
