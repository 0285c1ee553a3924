/*
 * Shows the victory screen after a dungeon battle: the star conditions met, the money, experience
 * and dropped-goods rewards, and the commander and up to six fighting troops. DecodeFormData reads
 * the server result into the reward slots and cStar. DelyUpdate hides the page and schedules
 * SetResult 1.3 seconds later. SetResult turns cStar into a bit flag, lights the matching
 * conditions and star effects, and fills the troop panel. UpdateCmdLvl, UpdateCmdExp and
 * TroopLevelup refresh parts of that panel afterwards, and Close routes to the level-up page or
 * the dungeon page.
 */
using System;
using System.Collections.Generic;
using USocket.Messages;
using UnityEngine;

namespace CalriVex
{
	public class BattleResultPage : UIPage
	{
		private GameObject fx3;
		private UISprite title;
		private GameObject items;
		private GameObject rewards;
		private GameObject troops;
		public Transform effect;
		public UISprite[] F;
		public UISprite[] G;
		public UISprite[] X;
		public UISprite Z;
		public UIButton close;
		private ushort dialID;
		private UIEffectController uiec = new UIEffectController();
		private MainPlayer mp;
		private float fTimer = 0f;
		/// <summary>
		/// Fighting troops captured in InitPage; both the T1 to T6 slots and the fx3 effect indexes
		/// follow this list's order.
		/// </summary>
		private List<TroopSelf> troopList;
		/// <summary>
		/// Star count read by DecodeFormData; SetResult uses it only while Battlefield.nResultFlag
		/// is still zero.
		/// </summary>
		private byte cStar = 0;

		public override void InitPage()
		{
			data.InitDM(base.gameObject);
			title = data.GetUIElem<UISprite>("Title");
			items = data.GetUIObject("Items");
			rewards = data.GetUIObject("Reward");
			troops = data.GetUIObject("Troop");
			fx3 = data.GetUIObject("fx3");
			close = data.GetUIElem<UIButton>("Close");
			UIEventListener.Get(close.gameObject).onClick = new UIEventListener.VoidDelegate(OnClick);
			mp = Game.GetInstance().mainShape;
			troopList = Game.GetInstance().mainShape.GetFilterTroopList(BaseDef.TROOP_BASEFILTER.FILTER_FIGHT, BaseDef.TROOP_TYPE.TYPE_ALL, 0);
		}

		public override void DestroyPage()
		{
		}

		private void OnClick(GameObject go)
		{
			// Read before the page is destroyed; Destroy takes effect at the end of the frame, so
			// the rest of this method still runs.
			DungeonData dungeonData = Battlefield.GetInstance().currentDungeonData;
			if ("Close" == go.name)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				Battlefield.GetInstance().pktype = Battlefield.PK_TYPE.PK_NULL;
				// For a dungeon tagged for the guide, an existing level-up page is shown with
				// bNeedReturn set and no dungeon page is opened; without that page the region
				// changes to 2.
				if (Singleton<GuideDataReader>.GetInstance().IsTagDungeonNeedGuide(dungeonData))
				{
					GameObject guideLevelUpPage = CloverUtils.GetUIObjUnderCameraByName("LevelUpPage");
					if (guideLevelUpPage != null)
					{
						guideLevelUpPage.SetActive(true);
						guideLevelUpPage.GetComponent<LevelUpPage>().bNeedReturn = true;
						AudioContorller.GetInstance().Play("Audio/FunctionAudio/lvUp");
						return;
					}
					Game.GetInstance().ChangeRgn(2);
					return;
				}
				GameObject levelUpPage = CloverUtils.GetUIObjUnderCameraByName("LevelUpPage");
				if (levelUpPage != null)
				{
					levelUpPage.SetActive(true);
					levelUpPage.GetComponent<LevelUpPage>().bNeedReturn = false;
					AudioContorller.GetInstance().Play("Audio/FunctionAudio/lvUp");
				}
				// A pending quest reward is opened once and its flag cleared.
				if (Game.GetInstance().wait4OpenQuestReward)
				{
					Game.GetInstance().wait4OpenQuestReward = false;
					Game.GetInstance().OpenQuestReward01();
				}
				DungeonPage dungeonPage = UIFactory.Creator<DungeonPage>("UI/Dungeon/", "DungeonPage", true, true, false);
				// Entered from GameAtlasPage, the dungeon page returns to the dungeon just played;
				// otherwise it opens the chapter of the dungeon given by nextID.
				if ("GameAtlasPage" == Singleton<DungeonDataReader>.GetInstance().dungeonParent)
				{
					dungeonPage.SetChapterID(dungeonData.chapterID, dungeonData.normal);
					dungeonPage.Go2TargetDungeon(dungeonData.ID);
					return;
				}
				DungeonData nextDungeon = Singleton<DungeonDataReader>.GetInstance().GetDungeonData(dungeonData.nextID);
				dungeonPage.SetChapterID(nextDungeon.chapterID, nextDungeon.normal);
			}
		}

		private void SetResult()
		{
			// PK_SPECIAL fights get no result screen; the page is removed instead.
			if (Battlefield.GetInstance().pktype == Battlefield.PK_TYPE.PK_SPECIAL)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			AudioContorller.GetInstance().Play("Audio/Battlefield/Win");
			base.gameObject.SetActive(true);
			title.spriteName = "3-1";
			int starCount = 0;
			// A non-zero flag already set elsewhere wins over cStar; cStar 0 or above 5 leaves the
			// flag at zero, so no condition lights up.
			if (Battlefield.GetInstance().nResultFlag == 0)
			{
				switch (cStar)
				{
				case 1:
					Battlefield.GetInstance().nResultFlag = 1;
					break;
				case 2:
					Battlefield.GetInstance().nResultFlag = 3;
					break;
				case 3:
					Battlefield.GetInstance().nResultFlag = 11;
					break;
				case 4:
					Battlefield.GetInstance().nResultFlag = 27;
					break;
				case 5:
					Battlefield.GetInstance().nResultFlag = 31;
					break;
				}
			}
			// Bit i marks condition I{i} as met (green, icon 1) or not (gray, icon 2); e.g. cStar
			// 3 gives 11, binary 01011, so I0, I1 and I3 are met and starCount ends at 3.
			for (int i = 0; i < 5; i++)
			{
				if ((Battlefield.GetInstance().nResultFlag & (int)Mathf.Pow(2f, (float)i)) != 0)
				{
					items.transform.Find("I" + i).GetComponent<UILabel>().color = CloverUtils.Green01;
					items.transform.Find("I" + i + "/Icon").GetComponent<UISprite>().spriteName = "1";
					starCount++;
				}
				else
				{
					items.transform.Find("I" + i).GetComponent<UILabel>().color = Color.gray;
					items.transform.Find("I" + i + "/Icon").GetComponent<UISprite>().spriteName = "2";
				}
			}
			data.GetUIObject("fx1");
			GameObject fx2 = data.GetUIObject("fx2");
			// Keys fx2/fx201 to fx2/fx205 are always all present: the first starCount are true and
			// the rest false.
			Dictionary<string, bool> effects = new Dictionary<string, bool>();
			for (int i = 0; i < starCount; i++)
			{
				effects.Add("fx2/fx20" + (i + 1), true);
				fx2.transform.GetChild(i).GetComponent<UISprite>().enabled = true;
			}
			for (int i = starCount; i < 5; i++)
			{
				effects.Add("fx2/fx20" + (i + 1), false);
			}
			uiec.Play("UIEffect/BattleResultPage", data.GetUIObject("Effect").transform, effects);
			troops.transform.Find("T0/Head").GetComponent<UISprite>().spriteName = Singleton<MilitaryrankReader>.GetInstance().GetPlayerHeadIcon(mp.tagPPty.wMilitaryRank, mp.tagPPty.btSex);
			troops.transform.Find("T0/Level").GetComponent<UILabel>().text = mp.tagPPty.wLevel.ToString();
			// Float division, so an nUpExp of zero gives infinity or NaN rather than an exception.
			troops.transform.Find("T0/Exp").GetComponent<UISlider>().value = ((float)mp.tagPPty.dwExp + 0f) / (float)mp.nUpExp;
			troops.transform.Find("T0/Exp/Label").GetComponent<UILabel>().text = mp.tagPPty.dwExp + "/" + mp.nUpExp;
			int troopIndex = 0;
			// Slots T1 to T6 take troops in list order; unused slots are hidden and troops after
			// the sixth are not shown.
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

		public void UpdateCmdLvl()
		{
			troops.transform.Find("T0/Level").GetComponent<UILabel>().text = mp.tagPPty.wLevel.ToString();
		}

		/// <summary>
		/// Rewrites only the experience text; the T0/Exp slider value is not recalculated.
		/// </summary>
		public void UpdateCmdExp()
		{
			troops.transform.Find("T0/Exp/Label").GetComponent<UILabel>().text = mp.tagPPty.dwExp + "/" + mp.nUpExp;
		}

		/// <summary>
		/// Reads a star byte, a reward count, that many goodsID (uint) and count (ushort) pairs,
		/// then the dial ID; the reads must keep this order to match the message.
		/// </summary>
		public void DecodeFormData(UMessage msg)
		{
			rewards.transform.Find("R0/Number").GetComponent<UILabel>().text = Battlefield.GetInstance().currentDungeonData.money.ToString();
			rewards.transform.Find("R1/Number").GetComponent<UILabel>().text = Battlefield.GetInstance().currentDungeonData.commanderExp.ToString();
			rewards.transform.Find("R2/Number").GetComponent<UILabel>().text = Battlefield.GetInstance().currentDungeonData.troopExp.ToString();
			cStar = msg.ReadByte();
			Battlefield.GetInstance().cStar = cStar;
			ushort rewardCount = msg.ReaduShort();
			// R0 to R2 hold the dungeon's money, commander exp and troop exp, so dropped goods
			// start at R3; a count of 2 fills R3 and R4.
			for (int slot = 3; slot < rewardCount + 3; slot++)
			{
				uint goodsID = msg.ReadUInt();
				ushort count = msg.ReaduShort();
				Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(goodsID);
				rewards.transform.Find("R" + slot + "/Icon").GetComponent<UISprite>().spriteName = goods.strImage;
				rewards.transform.Find("R" + slot + "/Number").GetComponent<UILabel>().text = "x" + count;
			}
			dialID = msg.ReaduShort();
			// A non-zero dial ID adds a lottery to the main player and shows a tip; zero does
			// nothing.
			if (dialID != 0)
			{
				Game.GetInstance().mainShape.AddLottery(dialID);
				Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11u, 87u), null, 0, true, 0.8f);
			}
		}

		private void Update()
		{
			uiec.UpdateTime();
		}

		/// <summary>
		/// SetResult is called by name after 1.3 seconds, so DecodeFormData has to run before the
		/// delay ends, and renaming SetResult breaks this Invoke.
		/// </summary>
		public void DelyUpdate()
		{
			base.gameObject.SetActive(false);
			base.Invoke("SetResult", 1.3f);
		}

		/// <summary>
		/// Lights fx30{n}, where n is the troop's position in troopList counting from 1; e.g. the
		/// first troop lights fx301. A guid not in the list does nothing.
		/// </summary>
		public void TroopLevelup(Guid guid)
		{
			for (int i = 0; i < troopList.Count; i++)
			{
				if (troopList[i].guid == guid)
				{
					fx3.transform.Find("fx30" + (i + 1)).gameObject.SetActive(true);
					return;
				}
			}
		}
	}
}
