/*
 * Shows the first-charge rewards with three buttons. Back closes the page and shows the main UI
 * again. Chagre opens the VIP page with this page as its parent and hides this page. Get requests
 * the reward.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
	public class FirstChargePage : UIPage
	{
		public override void InitPage()
		{
			data.InitDM (this.gameObject);
            this.FillRewardData();
			UIEventListener.Get(data.GetUIObject("Chagre")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Get")).onClick = OnClick;
		}
		
		public override void DestroyPage()
		{
			GameObject.Destroy(this.gameObject);
		}
		
		public void FillRewardData()
		{
			// Entry i fills slot Texture_1/I{i}; an entry whose goods are not found is skipped,
			// and its slot stays as laid out.
			List<RewardData> tempList = Singleton<FCReader>.GetInstance().GetFirstChargeRewardList();
            for (int i = 0; i < tempList.Count; i++)
            {
                Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(tempList[i].goodsID);
                if (null == goods)
                {
                    continue;
                }

                // The slot needs a sprite as its first child, and that sprite needs a count label
                // as its own first child.
                GameObject item = base.gameObject.transform.Find("Texture_1/I" + i).gameObject;
                UISprite goodsSprite = item.transform.GetChild(0).GetComponent<UISprite>();
                UILabel goodsCount = goodsSprite.gameObject.transform.GetChild(0).GetComponent<UILabel>();
                goodsSprite.spriteName = goods.strImage;
                goodsCount.text = CloverUtils.FormatShow(tempList[i].count);
                // The count label's object name is set to the goods ID.
                goodsCount.gameObject.name = tempList[i].goodsID.ToString();
                UIEventListener.Get(goodsSprite.gameObject).onClick = CloverUtils.OnClick4Item;
            }
		}
		
		private void OnClick(GameObject go)
		{
			if(go.name == "Back")
			{
				this.DestroyPage();
				Game.GetInstance().mainUI.gameObject.SetActive(true);
			}
			else if (go.name == "Chagre")
			{
				VIPPage vipPage = UIFactory.Creator<VIPPage>("UI/Vip/","VipPage", true, true, false) as VIPPage;
				vipPage.parent = this.gameObject;
				this.gameObject.SetActive(false);
			}
			else if (go.name == "Get")
			{
                // The request is sent only when firstChargeState is 1; any other value shows a tip
                // instead.
                if (Game.GetInstance().mainShape.firstChargeState != 1)
                {
                    Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 17), null, 0, true, 0.8f);
                    return;
                }
                NetManager.getInstance().GetFirstChargeReward();
			}
		}
	}
}
