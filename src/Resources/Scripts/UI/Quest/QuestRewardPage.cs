/*
 * Shows the reward popup for a finished quest. InitPage binds widgets, wires Confirm and starts
 * the completion sound and UI effect, and UpdateView fills in the quest name, gold, yuanbao and
 * first reward goods. UpdateView must run before Confirm is pressed, because OnClick reads the
 * stored quest. Confirm closes the popup, triggers guide detection for the quest's chapter and
 * plays the main UI's new-icon animation.
 */
using UnityEngine;

namespace CalriVex
{
	/// <summary>
	/// 任务奖励界面
	/// </summary>
	public class QuestRewardPage : UIPage
	{
		public UILabel questName;
		public GameObject item;
		
		/// <summary>
		/// Quest set by UpdateView and read on Confirm for its chapter ID.
		/// </summary>
		private CQuest pQuest;

		UIEffectController uiec;

		public QuestRewardPage():base()
		{
			uiec = new UIEffectController();
		}

		public override void InitPage()
		{
			data.InitDM(gameObject);
			
			gameObject.transform.localPosition = new Vector3(0, 0, -2);
			questName = data.GetUIElem<UILabel>("QuestName");
			item = data.GetUIObject("Item");
			
			UIEventListener listener = UIEventListener.Get(data.GetUIObject("Confirm"));
			listener.onClick = OnClick;

			AudioContorller.GetInstance().Play("Audio/Effect/wanchengrenwu");

			uiec.Play("UIEffect/QuestRewardPage", data.GetUIObject("Effect").transform, null);
		}

		public override void DestroyPage ()
		{
			Destroy(gameObject);
		}

		public void UpdateView(CQuest pQuest)
		{
			this.pQuest = pQuest;

			questName.text = StringUtil.GetInstance().GetString(StringUtil.TYPEDID.QUESTNAME, (uint)pQuest.nID);
			item.transform.Find("I0").Find("Label").GetComponent<UILabel>().text = pQuest.nGoldCoin.ToString();
			item.transform.Find("I1").Find("Label").GetComponent<UILabel>().text = pQuest.nYuanBao.ToString();
			
			if (pQuest.listGoods.Count > 0)
			{
                Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(pQuest.listGoods[0].nGoodsID);
                if (goods != null)
                {
				    item.transform.Find("I2").Find("Sprite").GetComponent<UISprite>().spriteName = goods.strImage; 
				    item.transform.Find("I2").Find("Label").GetComponent<UILabel>().text = "x" + pQuest.listGoods[0].nCount.ToString(); 
                }
                else
                {
                    Debug.Log("任务啊,奖励啊,麻烦啊");
                }
			}
		}
		
		void OnClick (GameObject go)
		{
			if (go.name == "Confirm")
			{
				DestroyPage();

                Singleton<Guide>.GetInstance().Detect(pQuest.nChapterID, BaseDef.GUIDE_TYPE.GT_NORMAL, null);
                if (Game.GetInstance().mainUI != null)
                {
                    Game.GetInstance().mainUI.PlayNewIconOpen();
                }
			}
		}

		/// <summary>
		/// Ticks uiec every frame, so the effect started in InitPage plays out over time.
		/// </summary>
		void Update()
		{
			uiec.UpdateTime();
		}
	}
}
