/*
 * Runs a screen that lists every entry in the RecruitReader adjutant table as a UIGrid row, and
 * shows a detail panel and a 3D model for the entry held in stSelectAdjutant. InitPage binds
 * widgets and click handlers, then RefreshData builds or reuses rows and calls FillAdjutantDataEx,
 * which fills either the unlock conditions (not owned) or attributes, gift counters and follow
 * state (owned), then calls UpdateHModel. OnClick sends gift, follow and get requests through
 * NetManager and sets isUpdaeModel to decide whether the next refresh keeps or rebuilds the model.
 * GetEffect, FollowEffect, IntimateTips and Levelup play feedback when called from outside. Update
 * restarts idle animation, rotates the model on drag, forwards taps to HAction and plays an idle
 * voice on a timer.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalriVex
{
	/// <summary>
	/// A UIPage whose widgets are looked up by name through data in InitPage, so most fields below
	/// stay null until InitPage has run.
	/// </summary>
	public class H_Page : UIPage
	{
		public GameObject toBeStrongObj;
		public CommanderPage commanderPage;
		public MainUIPage mainPage;

		/// <summary>
		/// Local position, rotation and scale applied to each model that UpdateHModel creates.
		/// </summary>
		Vector3 initPos = new Vector3(-0.04f, -0.67f, 2.0f);
		Vector3 initEuler = new Vector3(0, 180, 0);
		Vector3 initScale = new Vector3(0.7f, 0.7f, 0.7f);

		UILabel labelNowFlower;
		UILabel labelNowDiamond;
		UIGrid grid;
		UILabel labelFlower;
		UILabel labelDiamond;
		UILabel labelIntroduce;
		UILabel labelSkillName;
		UILabel labelSkillDes;
		UISprite spriteSkillIcon;
		GameObject followGetBtn;
		GameObject conditions;
		UILabel followGetLabel;
		public UILabel attribute0;
		public UILabel attribute1;
		public UILabel attribute2;
		public UISprite JunShi;
		public UISprite XueShi;
		public UISprite HouQin;
		
		GameObject diamondsObj;
		GameObject flowerObj;
		GameObject hRules;

		/// <summary>
		/// The adjutant shown in the detail panel; RefreshData sets it to the first sorted entry
		/// while it is null, and most methods return early while it is still null.
		/// </summary>
		tagAdjutant stSelectAdjutant = null;

		GameObject hModel;
		GameObject mindInfo;
		Camera mainCamera;
		Animation anim;
		/// <summary>
		/// Filled in a fixed order by the constructor: 0 to 2 are body-region reactions, 3 Get, 4
		/// Levelup, 5 and 6 Thank clips picked through giftType, 7 Follow, 8 Idle, so code indexing
		/// this list depends on that order.
		/// </summary>
		List<AudioClip> clipList;
		/// <summary>
		/// Index into clipList played by IntimateTips; OnClick sets it to 5 for a diamond gift and
		/// 6 for a flower gift.
		/// </summary>
		byte giftType;
		/// <summary>
		/// Gates HAction so a body-region reaction cannot restart while one plays; HAction clears
		/// it and Update sets it again once the animation stops.
		/// </summary>
		bool flag;
		/// <summary>
		/// When false, UpdateHModel returns at once, so refreshes after a gift or follow request
		/// keep the current model and its animation.
		/// </summary>
		bool isUpdaeModel;
		Vector3 lastMousePos;
		bool isFollow;
		GameObject oldgo;
		bool isRotate;
		/// <summary>
		/// Horizontal band, as fractions of screen width, where a press starts model rotation.
		/// </summary>
		float rBoundary;
		float lBoundary;
		ParticleSystem heart;
		GameObject fxLevelup;
		/// <summary>
		/// Seconds counted while a model exists; drives the periodic idle voice in Update.
		/// </summary>
		float fTimer;

		/// <summary>
		/// Loads the voice clips in the index order that clipList users depend on, and sets flag
		/// and isUpdaeModel true so the first selection builds a model and accepts taps.
		/// </summary>
		public H_Page()
		{
			clipList = new List<AudioClip>();
			clipList.Add(ResourcesManager.GetInstance().Load("Audio/HAudio/0") as AudioClip);
			clipList.Add(ResourcesManager.GetInstance().Load("Audio/HAudio/1") as AudioClip);
			clipList.Add(ResourcesManager.GetInstance().Load("Audio/HAudio/2") as AudioClip);
			clipList.Add(ResourcesManager.GetInstance().Load("Audio/HAudio/Get") as AudioClip);
			clipList.Add(ResourcesManager.GetInstance().Load("Audio/HAudio/Levelup") as AudioClip);
			clipList.Add(ResourcesManager.GetInstance().Load("Audio/HAudio/Thank0") as AudioClip);
			clipList.Add(ResourcesManager.GetInstance().Load("Audio/HAudio/Thank1") as AudioClip);
			clipList.Add(ResourcesManager.GetInstance().Load("Audio/HAudio/Follow") as AudioClip);
			clipList.Add(ResourcesManager.GetInstance().Load("Audio/HAudio/Idle") as AudioClip);
			
			flag = true;
			isUpdaeModel = true;
			fTimer = 0;
		}

		/// <summary>
		/// Sprite names for the mood bar foreground, chosen by the mood thresholds in UpdateHModel.
		/// </summary>
		string unhappy = "46";
		string peace = "45";
		string happy = "44";
		/// <summary>
		/// Widget lookups must come before RefreshData, which reads the labels, grid, conditions
		/// and buttons; RefreshData already calls FillAdjutantDataEx, so the second call repeats
		/// the panel fill for the same selection. heart and fxLevelup are used only by the effect
		/// methods.
		/// </summary>
		public override void InitPage()
		{
			data.InitDM(gameObject);

			//背景图片自适应
			data.GetUIElem<UITexture>("Texture").MakeFullScreenPixel(1280);
			UIEventListener.Get(data.GetUIObject("Back")).onClick = OnClick;
			
			isRotate = false;
			// With a 1280 pixel wide screen, a press between x 358.4 and 908.8 starts rotation.
			lBoundary = 0.28f;
			rBoundary = 0.71f;

			attribute0 = data.GetUIElem<UILabel>("Attribute0");
			attribute1 = data.GetUIElem<UILabel>("Attribute1");
			attribute2 = data.GetUIElem<UILabel>("Attribute2");

			HouQin = data.GetUIElem<UISprite>("HouQin");
			JunShi = data.GetUIElem<UISprite>("JunShi");
			XueShi = data.GetUIElem<UISprite>("XueShi");

			hRules = data.GetUIObject("HRules");

			labelNowFlower = data.GetUIElem<UILabel>("FlowersLabel");
			labelNowDiamond = data.GetUIElem<UILabel>("DiamondsLabel");
			grid = data.GetUIElem<UIGrid>("Grid");
			labelIntroduce = data.GetUIElem<UILabel>("IntroductionText");
			labelSkillName = data.GetUIElem<UILabel>("SkillName");
			labelSkillDes = data.GetUIElem<UILabel>("SkillText");
			spriteSkillIcon = data.GetUIElem<UISprite>("SkillIcon");

			conditions = data.GetUIObject("Conditions");

			diamondsObj = data.GetUIObject("SendDiamonds");
			labelDiamond = diamondsObj.transform.Find("Label").GetComponent<UILabel>();
			//设定点击事件
			UIEventListener.Get(diamondsObj).onClick = OnClick;
			flowerObj = data.GetUIObject("SendFlowers");
			labelFlower = flowerObj.transform.Find("Label").GetComponent<UILabel>();
			//设定点击事件
			UIEventListener.Get(flowerObj).onClick = OnClick;

			UIEventListener.Get(data.GetUIObject("MindClick")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("MindInfoCollider")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("HInfo")).onClick = OnClick;
			UIEventListener.Get(data.GetUIObject("Collider4HRules")).onClick = OnClick;

			mindInfo = data.GetUIObject("MindInfoPage");
			mindInfo.SetActive(false);

			followGetBtn = data.GetUIObject("FollowGet");
			followGetLabel = data.GetUIElem<UILabel>("FollowGetLabel");

			RefreshData();

			FillAdjutantDataEx();

			heart = data.GetUIElem<ParticleSystem>("renwuaixin_01");
			fxLevelup = data.GetUIObject("shengji");

		}

		/// <summary>
		/// Skips the refresh until a selection exists; IntimateTips calls this after a gift to show
		/// updated counts.
		/// </summary>
		protected override void UpdateView4Dely()
		{
			if (stSelectAdjutant == null)
				return;
			RefreshData();
		}

		void ShowButton(bool bShow)
		{
			data.GetUIObject("SendDiamonds").SetActive(bShow);
			data.GetUIObject("SendFlowers").SetActive(bShow);
		}

		/// <summary>
		/// Destroys the model as well as the page, since the model is not a child of this page,
		/// then unloads each loaded voice clip and empties the list.
		/// </summary>
		public override void DestroyPage()
		{
			//删除美女副官
			Destroy(hModel);
			Destroy(gameObject);

			for (int i = 0; i < clipList.Count; i++)
			{
				Resources.UnloadAsset(clipList[i]);
			}
			clipList.Clear();

			// Re-enables mainCamera when it is set.
			if (null != mainCamera)
			{
				mainCamera.gameObject.SetActive(true);
			}
		}

		void RefreshMoney()
		{
			// Reads the goods counts from the player's package; the second count goes through
			// CloverUtils.FormatShow for display.
			labelNowFlower.text = "X" + Game.GetInstance().mainShape.FindGoodsINResPkg(50004);
			uint money = Game.GetInstance().mainShape.FindGoodsINResPkg(50003);
			//大于万的处理
			labelNowDiamond.text = CloverUtils.FormatShow(money);
		}

		/// <summary>
		/// Fills one grid row from the player's owned goods when FilterEquip finds them, otherwise
		/// from the config table. isFollow is set first because FillAdjutantData reads it to choose
		/// between the experience bar and the not-owned text.
		/// </summary>
		void RefreshAdjutant(GameObject line, tagAdjutant stAdj)
		{
			tagGoods stGoods = Game.GetInstance().mainShape.FilterEquip(stAdj.uID);
			if (stGoods == null)
			{
				isFollow = false;

				// Not owned: the Notice marker shows only when RecruitReader.CanGetAdjutant
				// accepts this entry.
				FillAdjutantData(line, Singleton<RecruitReader>.GetInstance().dicAdjutant[stAdj.uID]);

				//公示
				if (Singleton<RecruitReader>.GetInstance().CanGetAdjutant(stAdj))
				{
					//公示招募美女副官
					line.transform.Find("Notice").gameObject.SetActive(true);
				}
				else
				{
					line.transform.Find("Notice").gameObject.SetActive(false);
				}
			}
			else
			{
				isFollow = true;

				FillAdjutantData(line, stGoods.goods);
				// Owned: the head overlay shows sprite 39 when the GAP_FOLLOW value is 1 and
				// sprite 38 for any other value.
				int follow = (int)stGoods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_FOLLOW).lValue1;
				if (follow == 1)
				{
					line.transform.Find("Head/Sprite").GetComponent<UISprite>().spriteName = "39";
				}
				else
				{
					line.transform.Find("Head/Sprite").GetComponent<UISprite>().spriteName = "38";
				}
				line.transform.Find("Head/Sprite").GetComponent<UISprite>().gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Refreshes money and only the selected row, found by name because RefreshData names each
		/// row after its uID.
		/// </summary>
		public void RefreshSelect()
		{
			//如果当前没有美女副官被选中保有可能出错
			if (stSelectAdjutant == null)
				return;

			RefreshMoney();
			
			GameObject line = grid.transform.Find(stSelectAdjutant.uID.ToString()).gameObject;
			if (line == null)
				return;
			
			RefreshAdjutant(line, stSelectAdjutant);
			
		}
		//按身份获得情况排序
		int SortAdjutant(tagAdjutant aGirl1, tagAdjutant aGirl0)
		{
			tagGoods goods4Girl1 = Game.GetInstance().mainShape.FilterEquip(aGirl1.uID);
			tagGoods goods4Girl0 = Game.GetInstance().mainShape.FilterEquip(aGirl0.uID);

			int r = 0;

			if(goods4Girl1 != null)
			{
				if (goods4Girl0 == null)
					r = -1;
			}
			else
			{
				if (goods4Girl0 != null)
					r = 1;
			}

			if (r == 0)
				r = aGirl1.uID > aGirl0.uID ? -1 : 1;
			return r;
		}

		/// <summary>
		/// Rebuilds the list: copies every table entry, sorts them with SortAdjutant, then reuses
		/// grid children by index and creates rows from the Adjutant prefab only when there are
		/// more entries than children.
		/// </summary>
		public void RefreshData()
		{
			RefreshMoney();

			Dictionary<uint, tagAdjutant> dicAdjutant = Singleton<RecruitReader>.GetInstance().dicAdjutant;

			List<tagAdjutant> stAdjList = new List<tagAdjutant>();
			foreach (KeyValuePair<uint, tagAdjutant> kvp in dicAdjutant)
				stAdjList.Add(kvp.Value);

			stAdjList.Sort(SortAdjutant);

			for (int i = 0, _i = stAdjList.Count; i < _i; i++ )
			{
				GameObject line = null;
				
				if (i < grid.transform.childCount)
				{
					line = grid.transform.GetChild(i).gameObject;
				}
				else
				{
					line = ResourcesManager.GetInstance().Load("UI/HGame/Adjutant") as GameObject;
					line = NGUITools.AddChild(grid.transform.gameObject, line);
				}
				
				// Renaming each row to its uID is what OnAdjutantClick parses and RefreshSelect
				// and UpdateHModel look up, so a reused row takes on the identity of whatever
				// entry now sorts into its slot.
				line.name = stAdjList[i].uID.ToString();
				//设定点击事件
				UIEventListener.Get(line.gameObject).onClick = OnAdjutantClick;
				
				RefreshAdjutant(line, stAdjList[i]);
				
				// Only the first entry is picked, and only when nothing is selected yet, so an
				// existing selection survives a refresh.
				if(stSelectAdjutant == null)
					stSelectAdjutant = stAdjList[i];
			}
			
			// Asks the UIGrid to lay out its children again, which places newly added rows.
			grid.GetComponent<UIGrid>().repositionNow = true;
			
			FillAdjutantDataEx();
		}

		//点击美女副官
		void OnAdjutantClick(GameObject go)
		{
			uint needGetID = uint.Parse(go.name);

			if (oldgo != null)
			{
				oldgo.transform.FindChild("Selected").transform.gameObject.SetActive(false);
			}

			go.transform.FindChild("Selected").transform.gameObject.SetActive(true);
			go.transform.Find("Selected").GetComponent<UITexture>().UpdateVisibility(true);
			oldgo = go;
			//为了刷新会频繁进入这里，所以当请求同一个副官的时候直接返回
			if (stSelectAdjutant != null && stSelectAdjutant.uID == needGetID)
				return;
			//如果美女副官存在
			if (Singleton<RecruitReader>.GetInstance().dicAdjutant.ContainsKey(needGetID))
			{
				stSelectAdjutant = Singleton<RecruitReader>.GetInstance().dicAdjutant[needGetID];
				// A new selection must rebuild the model, so isUpdaeModel is forced true before
				// the panel fill.
				isUpdaeModel = true;
				FillAdjutantDataEx();
			}
		}

		/// <summary>
		/// Fills a row's head, name, level and bar from goods data; depends on isFollow having been
		/// set by RefreshAdjutant. For an owned entry the bar shows GAP_INTIMATE against the
		/// AdjutantLevelReader value for its level: 50 of 100 gives slider 0.5 + 0.028 = 0.528 and
		/// label "50/100".
		/// </summary>
		void FillAdjutantData(GameObject line, Goods stGoods)
		{
			UISprite head = line.transform.Find("Head").GetComponent<UISprite>();
			head.spriteName = stGoods.strImage;

			UILabel name = line.transform.Find("Name/Label").GetComponent<UILabel>();
			name.text = stGoods.strName;

			UISlider slider = line.transform.Find("EXP").GetComponent<UISlider>();

			UILabel lvLabel = line.transform.Find("Name/Level").GetComponent<UILabel>();

			if (isFollow)
			{
				//跟随者
				float intiNumber = (float)stGoods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_INTIMATE).lValue1;
				uint maxiNumber = (uint)(Singleton<AdjutantLevelReader>.GetInstance().GetValue(stGoods.dwIndex,
					(uint)stGoods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1));
				slider.value = intiNumber / maxiNumber + 0.028f;
				slider.transform.Find("Label").GetComponent<UILabel>().text = intiNumber+"/"+ maxiNumber;

				lvLabel.text = "LV："+((uint)stGoods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1).ToString();
			}
			else
			{
				//未获得的
				slider.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 717);
				// Unowned rows show a fixed string, an empty bar and no level.
				slider.value = 0;
				lvLabel.text = "";
			}
		}


		/// <summary>
		/// Looks up config goods by uID; when none exists the row is left as it was.
		/// </summary>
		void FillAdjutantData(GameObject line, tagAdjutant stAdjutant)
		{
			Goods goods = Singleton<GoodsReader>.GetInstance().FindGoods(stAdjutant.uID);
			if (goods == null)
				return;
			FillAdjutantData(line, goods);
		}

		//填充具体的数据
		void FillAdjutantDataEx()
		{
			if (stSelectAdjutant == null)
				return;

			Goods goodsCfg = Singleton<GoodsReader>.GetInstance().FindGoods(stSelectAdjutant.uID);
		
			if (goodsCfg == null)
				return;

			int skillID = 0;

			labelIntroduce.text = goodsCfg.strDec;
			
			tagGoods goods = Game.GetInstance().mainShape.FilterEquip(stSelectAdjutant.uID);

			for (int i = 0; i < conditions.transform.childCount;i++)
			{
				conditions.transform.GetChild(i).gameObject.SetActive(false);
			}
			
			XueShi.gameObject.SetActive(false);

			JunShi.gameObject.SetActive(false);

			HouQin.gameObject.SetActive(false);

			if (goods == null)
			{
				flowerObj.SetActive(false);

				diamondsObj.SetActive(false);
				
				conditions.SetActive(true);
				//前提条件是否满足
				bool met = true;
				
				MainPlayer hero = Game.GetInstance().mainShape;

				// Each shown requirement takes the next Conditions child in turn, so the rows
				// appear in the order level, rank, VIP, box, dungeon with no gaps; a requirement
				// with value 0 uses no row.
				int conditionsIndex = 0;
				
				if (stSelectAdjutant.uPlayerLevel != 0)
				{

					GameObject lv = conditions.transform.GetChild(conditionsIndex++).gameObject;

					//指挥官等级
					if (hero.tagPPty.wLevel >= stSelectAdjutant.uPlayerLevel)
					{
						//已经满足了
						lv.transform.GetComponent<UISprite>().spriteName = "42";
					}
					else
					{
						lv.transform.GetComponent<UISprite>().spriteName = "41";
						met = false;
					}

					lv.transform.GetChild(0).GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 423) + stSelectAdjutant.uPlayerLevel;
					
					lv.SetActive(true);
				}
				if (stSelectAdjutant.uMilitaryRank != 0)
				{
					GameObject militaryRank = conditions.transform.GetChild(conditionsIndex++).gameObject;
					//军衔等级
					if (hero.tagPPty.wMilitaryRank >= stSelectAdjutant.uMilitaryRank)
					{
						militaryRank.transform.GetComponent<UISprite>().spriteName = "42";
					}
					else
					{
						militaryRank.transform.GetComponent<UISprite>().spriteName = "41";
						met = false;
					}

					militaryRank.transform.GetChild(0).GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 424) + StringUtil.GetInstance().GetString(3, stSelectAdjutant.uMilitaryRank);
					
					militaryRank.SetActive(true);
				}

				if (stSelectAdjutant.uVipLvl != 0)
				{
					GameObject vipLevel = conditions.transform.GetChild(conditionsIndex++).gameObject;

					//VIP等级
					if (hero.tagPPty.wVIP >= stSelectAdjutant.uVipLvl)
					{
						vipLevel.transform.GetComponent<UISprite>().spriteName = "42";
					}
					else
					{
						vipLevel.transform.GetComponent<UISprite>().spriteName = "41";
						met = false;
					}

					vipLevel.transform.GetChild(0).GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14,425) + stSelectAdjutant.uVipLvl;
					
					vipLevel.SetActive(true);
				}

				// Box requirement: a value of 0 checks that firstChargeState is at least 2; any
				// other value checks that the QuestManager VIP entry for that level has bBuy of at
				// least 2.
				if (stSelectAdjutant.uBoxLvl >= 0)
				{
					GameObject castle = conditions.transform.GetChild(conditionsIndex++).gameObject;

					//获取条件
					castle.transform.GetChild(0).GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 427);

					//VIP宝箱
					if(stSelectAdjutant.uBoxLvl == 0)
					{
						castle.transform.GetChild(0).GetComponent<UILabel>().text += StringUtil.GetInstance().GetString(14, 428);

						if (Game.GetInstance().mainShape.firstChargeState < 2)
						{
							castle.transform.GetComponent<UISprite>().spriteName = "41";
							met = false;
						}
						else
						{
							castle.transform.GetComponent<UISprite>().spriteName = "42";
						}
					}
					else
					{
						string buyString = string.Format(StringUtil.GetInstance().GetString(14, 429),stSelectAdjutant.uBoxLvl);
						castle.transform.GetChild(0).GetComponent<UILabel>().text += buyString;

						if (Singleton<QuestManager>.GetInstance().FindVip((ushort)stSelectAdjutant.uBoxLvl).bBuy < 2)
						{
							castle.transform.GetComponent<UISprite>().spriteName = "41";
							met = false;
						}
						else
						{
							castle.transform.GetComponent<UISprite>().spriteName = "42";
						}
					}

					castle.SetActive(true);
				}

				// The dungeon row takes a slot even when no DungeonData is found, but is then left
				// hidden and does not affect met.
				if (stSelectAdjutant.nChapterID != 0)
				{
					GameObject dungeon = conditions.transform.GetChild(conditionsIndex++).gameObject;
					//攻略副本
					DungeonData cdt = Singleton<DungeonDataReader>.GetInstance().GetDungeonData(stSelectAdjutant.nChapterID);
					string chapterName = cdt != null ? Singleton<ChapterDataReader>.GetInstance().GetChapterData(cdt.chapterID).name : "";
					string dungeonName = "";
					if (cdt != null && cdt.normal)
					{
						dungeonName = StringUtil.GetInstance().GetString(14, 417);
					}
					else
					{
						dungeonName = StringUtil.GetInstance().GetString(14, 418);
					}
					
					if (cdt != null)
					{
						if(Singleton<DungeonDataReader>.GetInstance().IsCompleteDungeon(stSelectAdjutant.nChapterID))
						{
							dungeon.transform.GetComponent<UISprite>().spriteName = "42";
						}
						else
						{
							dungeon.transform.GetComponent<UISprite>().spriteName = "41";
							met = false;
						}

						dungeon.transform.GetChild(0).GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 426) + dungeonName + chapterName;

						dungeon.SetActive(true);
					}

				}

				XueShi.gameObject.SetActive(false);

				JunShi.gameObject.SetActive(false);

				HouQin.gameObject.SetActive(false);

				// Sets up the shared follow/get button for the not-owned case; its click handler
				// is assigned only when all requirements hold.
				followGetBtn.transform.Find("Background").GetComponent<UISprite>().spriteName = "37";
				followGetBtn.transform.Find("Label").GetComponent<UILabel>().text = StringUtil.GetInstance().GetString(14, 430);

				if (met)
				{
					UIEventListener.Get(followGetBtn).onClick = OnClick;
					followGetBtn.transform.Find("Background").GetComponent<UISprite>().color = Color.white;
				}
				else
				{
					followGetBtn.transform.Find("Background").GetComponent<UISprite>().color = Color.grey;
				}

				followGetLabel.text = StringUtil.GetInstance().GetString(14, 431);
				// The button's name is what OnClick dispatches on, so renaming it to Get or Follow
				// switches its action.
				followGetBtn.name = "Get";

				
				skillID = (int)goodsCfg.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_SKILLID).lValue1;
			}
			else
			{
				flowerObj.SetActive(true);

				diamondsObj.SetActive(true);

				// Each attribute is base plus growth times level, read from lValue1 and lValue2:
				// base 10, growth 2 at level 3 gives 16. attribute0 gets military, attribute1
				// knowledge and attribute2 logistics.
				float levelNum = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_LEVEL).lValue1;

				//军事
				Goods.tagGoodsAttriTExtro extraA = goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_ADDMILITARY);
				int currentA = (int)(extraA.lValue1 + (extraA.lValue2) * levelNum);

				//后勤
				Goods.tagGoodsAttriTExtro extraL = goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_ADDLOGISTICS);
				int currentL = (int)(extraL.lValue1 + (extraL.lValue2) * levelNum);

				//学识
				Goods.tagGoodsAttriTExtro extraK = goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_ADDKNOWLEDGE);
				int currentK = (int)(extraK.lValue1 + (extraK.lValue2) * levelNum);
				
				conditions.SetActive(false);

				attribute0.text = currentA.ToString();
				attribute1.text = currentK.ToString();
				attribute2.text = currentL.ToString();

				XueShi.gameObject.SetActive(true);

				JunShi.gameObject.SetActive(true);

				HouQin.gameObject.SetActive(true);

				int follow = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_FOLLOW).lValue1;
				//如果不是跟随状态
				if (follow != 1)
				{
					UIEventListener.Get(followGetBtn).onClick = OnClick;
				}

				string followString = StringUtil.GetInstance().GetString(14, 432);
				string defaultString = StringUtil.GetInstance().GetString(14, 433);

				// The bracketed hex prefix is an NGUI colour tag for the label text.
				followGetBtn.transform.Find("Label").GetComponent<UILabel>().text = "[4a2119]" + (follow == 1 ? followString : defaultString);
				followGetBtn.transform.Find("Background").GetComponent<UISprite>().spriteName = "20";
				followGetBtn.transform.Find("Background").GetComponent<UISprite>().color = Color.white;
				ShowButton(true);
				int usedF = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_REUSE).lValue1;
				// Flower gifts are capped at 5; with 2 used the label reads "3/5".
				labelFlower.text = (5 - usedF) + "/" + 5;
				
				int usedD = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_REUSE).lValue2;
				ushort maxDiamond = Singleton<QuestManager>.GetInstance().GetMaxDiamondTimes();
				// The diamond cap comes from QuestManager.GetMaxDiamondTimes; with a cap of 3 and
				// 1 used the label starts "2/3".
				labelDiamond.text = (maxDiamond - usedD) + "/" + maxDiamond +StringUtil.GetInstance().GetString(14,434);
				
				followGetLabel.text = StringUtil.GetInstance().GetString(14, 435);
				followGetBtn.name = "Follow";
				
				skillID = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_SKILLID).lValue1;
			}
			
			// The skill ID comes from config goods when not owned and from owned goods when owned;
			// an unknown ID leaves the previous skill texts in place.
			SkillData skillData = SkillReader.GetInstance().GetSkillData(skillID);
			if (skillData != null)
			{
				labelSkillName.text = skillData.name;
				labelSkillDes.text = skillData.desc;
				spriteSkillIcon.spriteName = skillData.icon;
			}
			
			UpdateHModel(goodsCfg.strImage);
		}

		/// <summary>
		/// Plays the hand animation with the Get voice.
		/// </summary>
		public void GetEffect()
		{
			anim.Play("Idle_Hand");

			AudioContorller.GetInstance().Play(clipList[3]);
		}

		/// <summary>
		/// Plays the upgrade animation, shows the follow tip and plays the Follow voice.
		/// </summary>
		public void FollowEffect()
		{
			anim.Play("Idle_Upgrade");

			string followString = StringUtil.GetInstance().GetString(11, 10);
			Game.GetInstance().ShowTips(followString, null, 0, true, 0.8f);

			AudioContorller.GetInstance().Play(clipList[7]);
		}

		/// <summary>
		/// Shows the heart particles and a tip with offset formatted into one of two strings chosen
		/// by isPower, plays the thank voice picked by giftType, and rebinds both gift buttons that
		/// OnClick cleared when the gift was sent.
		/// </summary>
		public void IntimateTips(uint offset, bool isPower)
		{
			heart.gameObject.SetActive(true);
			heart.Play();

			string str = "";
			if (isPower)
			{
				str = StringUtil.GetInstance().GetString(11, 5);
			}
			else
			{
				str = StringUtil.GetInstance().GetString(11, 3);
			}
			str = string.Format(str, offset);
			Game.GetInstance().ShowTips(str, null, 0, true, 0.8f);

			AudioContorller.GetInstance().Play(clipList[giftType]);

			UIEventListener.Get(diamondsObj).onClick = OnClick;
			UIEventListener.Get(flowerObj).onClick = OnClick;

			//请求更新rebuse值
			UpdateView4Dely();
		}

		/// <summary>
		/// Shows the level-up effect and hides it again 1.5 seconds later through EffectEnd.
		/// </summary>
		public void Levelup()
		{
			fxLevelup.SetActive(true);
			fxLevelup.animation.Play();
			fxLevelup.transform.Find("lizi2").particleSystem.Play();
			Invoke("EffectEnd", 1.5f);

			AudioContorller.GetInstance().Play(clipList[4]);
		}

		void EffectEnd()
		{
			fxLevelup.SetActive(false);
		}



		/// <summary>
		/// Replaces the model for the selected adjutant unless isUpdaeModel is false. Unowned
		/// entries get the InvisibleLady placeholder and no model, which leaves anim null so Update
		/// skips animation and input.
		/// </summary>
		void UpdateHModel(string modelID)
		{
			if (!isUpdaeModel)
				return;
			
			Destroy(hModel);
			hModel = null;
			anim = null;

			GameObject invisibleLady = data.GetUIObject("InvisibleLady");
			invisibleLady.SetActive(false);

			UISlider mind = data.GetUIElem<UISlider>("Mind");

			tagGoods stGoods = Game.GetInstance().mainShape.FilterEquip(stSelectAdjutant.uID);
			if (stGoods == null)
			{
				//不显示心情，显示隐身美女
				mind.gameObject.SetActive(false);
				
				invisibleLady.SetActive(true);
				return;
			}

			//显示心情
			if(CloverUtils.IsOpen("LingDi"))
			{
				mind.gameObject.SetActive(true);

				float intiNumber = (float)stGoods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_INTIMATE).lValue2;
				UISprite foreground = mind.transform.Find("Foreground").GetComponent<UISprite>();
				UILabel label = mind.transform.Find("Label").GetComponent<UILabel>();
				mind.value = intiNumber / 100;

				if (intiNumber < 50)
				{
					foreground.spriteName = unhappy;
					label.text = StringUtil.GetInstance().GetString(14, 436);
				}
				else if (intiNumber >= 50 && intiNumber < 70)
				{
					foreground.spriteName = peace;
					label.text = StringUtil.GetInstance().GetString(14, 437);
				}
				else
				{
					foreground.spriteName = happy;
					label.text = StringUtil.GetInstance().GetString(14, 438);
				}

			}
			else
			{
				mind.gameObject.SetActive(false);
			}

			//实例化美女副官
			hModel = Instantiate(ResourcesManager.GetInstance().Load("Model/Beyonetta/" + modelID + "_G")) as GameObject;
			hModel.transform.localPosition = initPos;
			hModel.transform.localEulerAngles = initEuler;
			hModel.transform.localScale = initScale;

			//公示招募美女副官
			grid.transform.Find(stSelectAdjutant.uID + "/Notice").gameObject.SetActive(false);

			anim = hModel.GetComponent<Animation>();
			// Copies every clip from a shared animation resource onto the model, so the clip names
			// played elsewhere must exist there.
			Animation srcAnim = ResourcesManager.GetInstance().Load("Motion/C_Beauty aides_GG", typeof(Animation)) as Animation;
			foreach (AnimationState a in srcAnim)
			{
				anim.AddClip(a.clip, a.name);
			}
			
			// Integer Random.Range excludes the upper bound, so willPlay is 1, 2 or 3 and each
			// picks one idle animation.
			int willPlay = Random.Range(1, 4);
			if (willPlay == 1)
			{
				anim.Play("Idle");
			}
			else if (willPlay == 2)
			{
				anim.Play("Idle_Hand");
			}
			else if (willPlay == 3)
			{
				anim.Play("Idle_Talk");
			}

		
		}

		/// <summary>
		/// Dispatches by the clicked object's name; followGetBtn answers to Get or Follow depending
		/// on the name FillAdjutantDataEx last gave it.
		/// </summary>
		void OnClick(GameObject go)
		{
		
			//设定点击事件			
			if ("Back" == go.name)
			{
				// Back tears the page down, re-applies the beyonetta model from Death4Beyonetta,
				// then shows the first available previous screen in the order commanderPage,
				// mainPage, main UI.
				DestroyPage();

				//设定舰娘模型穿戴装备
				Goods beyonettaClosed = Game.GetInstance().mainShape.Death4Beyonetta();
				if (beyonettaClosed != null)
				{
					Game.GetInstance().mainShape.beyonetta.ChangeModel(beyonettaClosed.dwIndex);
				}

				if (commanderPage != null)
				{
					commanderPage.gameObject.SetActive(true);
					commanderPage.model.SetActive(true);

					commanderPage.UpdateView();
					commanderPage.UpdatePlayerAttr();
				}
				else if (mainPage != null)
				{
					//显示主页
					mainPage.gameObject.SetActive(true);
				}
				else
				{
					//显示主页
					Game.GetInstance().mainUI.gameObject.SetActive(true);
				}

				//刷新公示
				if (Game.GetInstance().mainUI)
				{
					Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ADJUTANT_MARK);
					Game.GetInstance().mainUI.ShowNotice(BaseDef.MAIN_UI_REMARK.ACHIEVEMENT_MARK);
				}

				if (null != toBeStrongObj)
				{
					toBeStrongObj.SetActive(true);
				}

				return;
			}
			else if ("SendDiamonds" == go.name)
			{
				//如果当前美女副官为被选中则返回
				if (stSelectAdjutant != null)
				{
					// The diamond gift requires at least 20 of goods 50003, the same amount passed
					// to PurchasDiamond, and unused diamond gifts left under the QuestManager cap.
					if (Game.GetInstance().mainShape.FindGoodsINResPkg(50003) >= 20)
					{
						tagGoods stGoods = Game.GetInstance().mainShape.FilterEquip(stSelectAdjutant.uID);
						int usedD = (int)stGoods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_REUSE).lValue2;

						if (Singleton<QuestManager>.GetInstance().GetMaxDiamondTimes() - usedD <= 0)
						{
							//提示赠送次数已用完
							Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 8), null, 0, true, 0.8f);
							return;
						}
						//如果20钻石可用的情况下
						//发送消息，包内钻石数量需要变少，前端美女副官的好感要变多
						NetManager.getInstance().SendIntimateMsg(stGoods.goods.dwIndex, 2);

						// The handler is cleared so the gift cannot be sent twice; IntimateTips
						// restores it.
						UIEventListener.Get(diamondsObj).onClick = null;

						//播放难过或者明天在来的动画
						giftType = 5;
						
						anim.Play("Idle_Flowers");

						// Keeps the current model through the refresh that follows the server
						// reply, so the gift animation is not cut off.
						isUpdaeModel = false;

						CloverUtils.PurchasDiamond(BaseDef.PurchaseWay.Ajustant_SendDia, 20, 1, "");
					}				
					else
					{
						CloverUtils.OpenMsgBox(StringUtil.GetInstance().GetString(11, 7), gameObject.name, CloverUtils.Go2Charge, null);
					}

				}
			}
			else if ("SendFlowers" == go.name)
			{
				if (stSelectAdjutant != null)
				{
					// The flower gift needs at least one of goods 50004 and fewer than 5 gifts
					// already used on this adjutant.
					if (Game.GetInstance().mainShape.FindGoodsINResPkg(50004) >= 1)
					{
						tagGoods stGoods = Game.GetInstance().mainShape.FilterEquip(stSelectAdjutant.uID);
						int usedF = (int)stGoods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_REUSE).lValue1;
						if ( 5 - usedF <= 0)
						{
							//提示已经赠送了5次
							Game.GetInstance().ShowTips(StringUtil.GetInstance().GetString(11, 8), null, 0, true, 0.8f);
							return;
						}

						NetManager.getInstance().SendIntimateMsg(stGoods.goods.dwIndex, 1);

						//播放难过或者明天在来的动画
						anim.Play("Idle_Flowers");

						UIEventListener.Get(flowerObj).onClick = null;

						giftType = 6;

						isUpdaeModel = false;
					}
					else
					{
						string str = StringUtil.GetInstance().GetString(11, 6);
						Game.GetInstance().ShowTips(str,null,0,true,0.8f);
					}

				}
			}
			else if ("Follow" == go.name)
			{
				// Sends the follow request for the owned goods; the model is kept through the
				// following refresh.
				if(stSelectAdjutant != null)
				{
					tagGoods stGoods = Game.GetInstance().mainShape.FilterEquip(stSelectAdjutant.uID);

					NetManager.getInstance().SendFollowMsg(stGoods.goods.dwIndex);

					isUpdaeModel = false;
				}
			}
			else if ("Get" == go.name)
			{
				// Requests the adjutant and forces a rebuild so the next refresh replaces the
				// placeholder with the model.
				if (stSelectAdjutant != null)
				{
					NetManager.getInstance().SendGetAdjutantMsg(stSelectAdjutant.uID);
					isUpdaeModel = true;
				}
			}
			else if ("MindClick" == go.name)
			{
				UpdateMindInfoPage();
			}
			else if ("MindInfoCollider" == go.name)
			{
				mindInfo.SetActive(false);
			}
			else if ("HInfo" == go.name)
			{
				hRules.SetActive(true);
			}
			else if ("Collider4HRules" == go.name)
			{
				hRules.SetActive(false);
			}
		}

		/// <summary>
		/// Copies the mood value and the mood label text set by UpdateHModel into the info popup;
		/// returns with a log message when the adjutant is not owned.
		/// </summary>
		void UpdateMindInfoPage()
		{
			tagGoods goods = Game.GetInstance().mainShape.FilterEquip(stSelectAdjutant.uID);
			if (goods == null)
			{
				Debug.Log("还没有这个美女副官呢！");
				return;

			}
			int value = (int)goods.goods.GetAttrEx(BaseDef.GOODS_ADDON_PROPERTIES.GAP_INTIMATE).lValue2;

			mindInfo.transform.Find("Mind1234/Number").GetComponent<UILabel>().text = value.ToString();
			mindInfo.transform.Find("Type/Number").GetComponent<UILabel>().text = data.GetUIObject("Mind").transform.Find("Label").GetComponent<UILabel>().text;
			mindInfo.SetActive(true);
		}

		/// <summary>
		/// Once an animation finishes, Idle is replayed and flag is set again so taps can start a
		/// new reaction. Input is read only while a model exists.
		/// </summary>
		void Update()
		{
			base.Update();

			if (null != anim && !anim.isPlaying)
			{
				flag = true;
				anim.Play("Idle");
			}
			//限制点击的范围，
			if (hModel != null)
			{
				int screenWidth = Screen.width;

				if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
				{

					//一根手指的情况
					if (Input.touchCount == 1)
					{
						// A touch whose starting x falls inside the band enables rotation; each
						// moved frame then turns the model by the negative horizontal delta in
						// degrees, and any other phase is sent to HAction as a tap.
						if (Input.GetTouch(0).rawPosition.x / screenWidth > lBoundary && Input.GetTouch(0).rawPosition.x / screenWidth < rBoundary)
						{
							isRotate = true;
						}

						if (Input.GetTouch(0).phase == TouchPhase.Moved && isRotate)
						{
							hModel.transform.Rotate(Vector3.up, -Input.GetTouch(0).deltaPosition.x);

						}
						else
						{

							Vector3 pos = Input.GetTouch(0).position;
							HAction(pos);
						}

						if (Input.touchCount == 0)
							isRotate = false;
					}
		
				}
				else
				{
					
					// Mouse press is always sent to HAction, and also starts rotation when inside
					// the band; holding the button turns the model by the frame's horizontal mouse
					// movement until release.
					if (Input.GetMouseButtonDown(0))
					{
						lastMousePos = Input.mousePosition;
						Vector3 pos = Input.mousePosition;
						HAction(pos);

						if (lastMousePos.x / screenWidth > lBoundary && lastMousePos.x / screenWidth < rBoundary)
						{
							isRotate = true;
						}

					}
					else if (Input.GetMouseButton(0) && isRotate)
					{
						Vector3 dis = Input.mousePosition - lastMousePos;
						hModel.transform.Rotate(Vector3.up, -dis.x);
						lastMousePos = Input.mousePosition;
		
					}

					if (Input.GetMouseButtonUp(0))
					{
						isRotate = false;
					}
				}
				// Plays the Idle voice roughly every 60 seconds, counting only while a model
				// exists.
				if (fTimer > 60)
				{
					fTimer = 0;
					AudioContorller.GetInstance().Play(clipList[8]);
				}
				fTimer += Time.deltaTime;


			}
		}

		/// <summary>
		/// Returns true when the distance between the two new points is greater than between the
		/// two old points: old (0,0),(3,4) gives 5 and new (0,0),(6,8) gives 10, so true.
		/// </summary>
		bool IsEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
		{
			float l_SLen = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
			float l_D = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));

			if (l_SLen < l_D)
				return true;
			else
				return false;

		}

		/// <summary>
		/// Casts a ray from the UI camera against the 2DUI layer up to distance 37; hitting a
		/// collider named Head, Chest or Leg cross-fades its animation and plays clip 0, 1 or 2,
		/// and clears flag so no other reaction starts until the animation ends.
		/// </summary>
		void HAction(Vector3 touchPosition)
		{
			Ray ray = Game.GetInstance().GetUICamera().ScreenPointToRay(touchPosition);
			LayerMask mask = 1 << LayerMask.NameToLayer("2DUI");
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit, 37, mask) && flag)
			{
				if ("Head" == hit.transform.name)
				{
					flag = false;

					anim.CrossFade("Idle_Head");

					AudioContorller.GetInstance().Play(clipList[0]);
				}
				else if ("Chest" == hit.transform.name)
				{
					flag = false;

					anim.CrossFade("Idle_Thorax");

					AudioContorller.GetInstance().Play(clipList[1]);

				}
				else if ("Leg" == hit.transform.name)
				{
					flag = false;

					anim.CrossFade("Idle_Leg");

					AudioContorller.GetInstance().Play(clipList[2]);

				}
			}
		}
	}
}
