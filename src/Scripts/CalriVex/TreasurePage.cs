/*
 * Drives a treasure-hunt panel inside an activity page, using QuestManager's stTreasure. It shows
 * resource counts, remaining attempts, map patch progress, a reward estimate and a multiplier
 * gauge, and sends start and combine requests to the server. It is not a component, so Init must
 * run first with the panel root, since it caches every label and the sound clip. Refresh redraws
 * from current data, and TreasureGot adds the sound and gold-rain effect on top.
 */
using UnityEngine;

namespace CalriVex
{
	public class TreasurePage
	{
		public GameObject uiPage;

		private UIDataManager textManager = new UIDataManager();

		private GameObject mapPatch_Notice;
		private GameObject boxEffect;
		private GameObject goldRain;
		private GameObject got;

		private UISlider multiSlider;
		private UILabel cost;
		private UILabel times;
		private UILabel mapPatchNum;
		private UILabel diamond;
		private UILabel money;
		private UILabel baseGet;

		private AudioClip manyGold;

		public void Init(GameObject treasurePage)
		{
			uiPage = treasurePage;
			textManager.InitText(uiPage);

			cost = uiPage.transform.Find("Cost").GetComponent<UILabel>();
			mapPatchNum = uiPage.transform.Find("MapPatch/Num").GetComponent<UILabel>();
			diamond = uiPage.transform.Find("Diamond").GetComponent<UILabel>();
			money = uiPage.transform.Find("Money").GetComponent<UILabel>();
			times = uiPage.transform.Find("Times").GetComponent<UILabel>();
			baseGet = uiPage.transform.Find("BaseGet").GetComponent<UILabel>();
			multiSlider = uiPage.transform.Find("Multi").GetComponent<UISlider>();
			mapPatch_Notice = uiPage.transform.Find("MapPatch/fx003").gameObject;
			got = uiPage.transform.Find("MapPatch/Got").gameObject;
			goldRain = uiPage.transform.Find("Effect/GetMoney").gameObject;
			goldRain.SetActive(false);

			LoadAudioClip();

			UIEventListener.Get(uiPage.transform.Find("Start").gameObject).onClick = OnClick;
			UIEventListener.Get(uiPage.transform.Find("MapPatch").gameObject).onClick = OnClick;

			RefreshResource();
		}

		private void LoadAudioClip()
		{
			manyGold = ResourcesManager.GetInstance().Load("Audio/Effect/TreasureOpenBox") as AudioClip;
		}

		public void TreasureGot()
		{
			Refresh();
			AudioContorller.GetInstance().Play(manyGold);
			goldRain.SetActive(true);
			// Resetting the sprite animation replays the gold rain from its first frame each time.
			goldRain.GetComponent<UISpriteAnimation>().Reset();
		}

		public void Refresh()
		{
			RefreshResource();
			tagTreasure data = Singleton<QuestManager>.GetInstance().stTreasure;
			mapPatch_Notice.SetActive(false);
			got.SetActive(false);
			// NGUI colour tags: below the target the count shows red, and at or above it green and
			// capped at the target; a target of 5 gives "[ff0000]3[ffffff]/5" with 3 patches and
			// "[00ff00]5[ffffff]/5" with 7.
			mapPatchNum.text = (data.mapPatch < Singleton<GlobalConfig>.GetInstance().baseComNum ? "[ff0000]" + data.mapPatch : "[00ff00]" + Singleton<GlobalConfig>.GetInstance().baseComNum) + "[ffffff]/" + Singleton<GlobalConfig>.GetInstance().baseComNum;
			// When mapGetState is not 0 the count shows as 0 and the Got marker replaces the
			// notice.
			if (data.mapGetState == 0) {
				if (data.mapPatch >= Singleton<GlobalConfig>.GetInstance().baseComNum) {
					mapPatch_Notice.SetActive(true);
				}
			} else {
				data.mapPatch = 0;
				mapPatchNum.text = "[ff0000]0[ffffff]/" + Singleton<GlobalConfig>.GetInstance().baseComNum;
				got.SetActive(true);
			}
			// Remaining attempts are the VIP-based allowance minus attempts used; the Start
			// background uses sprite "100" while any remain and "101" otherwise.
			int timesLeft = Singleton<QuestManager>.GetInstance().GetXBTimes(Game.GetInstance().mainShape.tagPPty.wVIP)- data.times;
			times.text = timesLeft.ToString();
			if (timesLeft > 0) {
				uiPage.transform.Find("Start/Background").GetComponent<UISprite>().spriteName = "100";
			} else {
				uiPage.transform.Find("Start/Background").GetComponent<UISprite>().spriteName = "101";
			}
			// Reward is (baseOutGold + level × 50) × multiNum: base 1000 at level 20 with
			// multiplier 2 gives (1000 + 1000) × 2 = 4000.
			uint reward = (uint)(((uint)data.baseOutGold + (uint)Game.GetInstance().mainShape.tagPPty.wLevel * 50) * (uint)data.multiNum);
			baseGet.text = CloverUtils.FormatShow(reward);
			cost.text = "X [fff000]" + data.diaCost;
			int lightsOn = Singleton<QuestManager>.GetInstance().GetOnLightsNum(data.multiNum);
			Transform lights = uiPage.transform.Find("Lights");
			// The first lightsOn children take the lit sprite and the rest the other one.
			for (int i = 0; i < lights.childCount; ++i) {
				if (i < lightsOn) {
					lights.GetChild(i).GetComponent<UISprite>().spriteName = "11";
				} else {
					lights.GetChild(i).GetComponent<UISprite>().spriteName = "151";
				}
			}
			int totalRound = 0;
			int round = 0;
			totalRound = Singleton<QuestManager>.GetInstance().GetSameMultiTimes(data.multiNum, data.times, ref round);
			// Each lit light fills a third of the slider, plus the progress through rounds at this
			// multiplier: 2 lights with round 1 of 4 give (1 + 0.25) / 3 ≈ 0.42.
			multiSlider.value = ((float)lightsOn - 1 + (float)round / (float)(totalRound)) * (1.0f / 3.0f);
			// Requires the panel to sit two levels below an ActivityPage.
			uiPage.transform.parent.parent.GetComponent<ActivityPage>().RefreshMark();
		}

		private void RefreshResource()
		{
			// Reads goods 50000 and 50003 from the resource package for the two labels.
			uint money = Game.GetInstance().mainShape.FindGoodsINResPkg(50000);
			uint diamond = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
			this.money.text = CloverUtils.FormatShow(money);
			this.diamond.text = CloverUtils.FormatShow(diamond);
		}

		private void OnClick(GameObject go)
		{
			if ("Start" == go.name) {
				tagTreasure data = Singleton<QuestManager>.GetInstance().stTreasure;
				// Checks in order: enough of goods 50003 for diaCost, then attempts used against
				// the VIP's xbTimes, and only then starts.
				if (Game.GetInstance().mainShape.FindGoodsINResPkg(50003) < data.diaCost) {
					CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11u, 7u), "ActivityPage", CloverUtils.Go2Charge);
				} else if (data.times >= Singleton<QuestManager>.GetInstance().FindVip(Game.GetInstance().mainShape.tagPPty.wVIP).xbTimes) {
					//今天寻宝钻石用完
					UIEventListener.Get(uiPage.transform.Find("Start").gameObject).onClick = null;
					uiPage.transform.Find("Start/Background").GetComponent<UISprite>().spriteName = "101";
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 125u));
				} else {
					// After the start request, the purchase is recorded with diaCost and the
					// reward parsed from baseGet's text after its first character, only if goods
					// 50000 is found.
					NetManager.getInstance().StartExchangGold();
					Goods therDia = Singleton<GoodsReader>.GetInstance().FindGoods(50000u);
					if (therDia != null) {
						CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.BuyGoods, data.diaCost, ushort.Parse(baseGet.text.Substring(1)), therDia.strName);
					}
				}
			} else if ("MapPatch" == go.name) {
				tagTreasure data = Singleton<QuestManager>.GetInstance().stTreasure;

				// Combining is requested only when mapGetState is 0 and the patch count reaches
				// baseComNum; otherwise a tip is shown.
				if (data.mapGetState != 0) {
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 126u));
				} else if (data.mapPatch < Singleton<GlobalConfig>.GetInstance().baseComNum) {
					Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 127u));
				} else {
					NetManager.getInstance().CombineMapPatch();
				}
			}
		}
	}
}
