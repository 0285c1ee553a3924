/*
 * Lets the player pick one of up to two training options for a troop at a border position and
 * sends the choice to the server. UpdateView must run first to store the troop, position and
 * option list. OnClick then reads the active toggle, checks the required goods and either sends
 * the request or shows a message. Both buttons hide the page and set isClick on BorderlandsPage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace CalriVex
{
	public class BorderTrainingPage : UIPage
	{
		private Transform[] trainings = new Transform[2];

		private Guid troopGuid;
		private byte cPos;
		private List<BorderlandsTrainingData.InOutData> trainingList;

		public override void InitPage()
		{
			data.InitDM(this.gameObject);
			this.gameObject.transform.localPosition = new Vector3(0, 0, -2);

			trainings[0] = data.GetUIObject("Train0").transform;
			trainings[1] = data.GetUIObject("Train1").transform;

			UIEventListener.Get(data.GetUIObject("Confirm")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Cancel")).onClick = OnClick;
		}

		public override void DestroyPage()
		{
			Destroy(this.gameObject);
		}

		public void UpdateView(Guid guid, byte pos)
		{
			troopGuid = guid;
			cPos = pos;
			trainingList = Singleton<BorderlandsReader>.GetInstance().GetTrainingList(cPos);
			// Only the first two options fit the two Train slots; further entries are ignored.
			for (int i = 0; i < trainingList.Count && i < 2; ++i) {
				BorderlandsTrainingData.InOutData data = trainingList[i];
				trainings[i].Find("Exp/Number").GetComponent<UILabel>().text = data.dwExp.ToString();
				Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(data.dwGoodsID);
				// A missing goods record leaves the slot's previous sprite.
				if (goods != null) {
					trainings[i].Find("Item").GetComponent<UISprite>().spriteName = goods.strImage;
				}
				trainings[i].Find("Item/Number").GetComponent<UILabel>().text = data.nNum.ToString();
			}
		}


		public void OnClick(GameObject go)
		{
			if ("Confirm" == go.name) {
				// The active toggle in group 1 names the option by its last character, a digit
				// counted from 1: a name ending in 2 gives ic = 2 and reads trainingList[1].
				string name = UIToggle.GetActiveToggle(1).name;
				byte ic = (byte.Parse(name[name.Length - 1] + ""));
				this.gameObject.SetActive(false);
				CloverUtils.GetUIObjByName("BorderlandsPage").GetComponent<BorderlandsPage>().isClick = true;
				// The request goes out only when the owned count of the option's goods reaches
				// nNum; ic is passed on as the 1-based choice.
				if ((long)(Game.GetInstance().mainShape.FindGoodsINResPkg(trainingList[ic - 1].dwGoodsID)) >= trainingList[ic - 1].nNum) {
					NetManager.getInstance().SendTraining(troopGuid, cPos, ic);
				} else {
					if (trainingList[ic - 1].dwGoodsID == 50003) {
						CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11u, 7u), "BorderlandsPage", CloverUtils.Go2Charge);
					} else {
						Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 207u));
					}
				}
			} else if ("Cancel" == go.name) {
				this.gameObject.SetActive(false);
				CloverUtils.GetUIObjByName("BorderlandsPage").GetComponent<BorderlandsPage>().isClick = true;
			}
		}
	}
}
